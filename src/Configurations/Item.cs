using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using TownOfImpostors.Classes;
using Hazel;
using UnityEngine.UI;
using TownOfImpostors.Models;
using static TownOfImpostors.Shared.Reponse;
using TownOfImpostors.Contexts;
using static TownOfImpostors.Writers.BaseInitializer;
using static TownOfImpostors.Exporters.IgnoreDelimiterBehavior;

namespace TownOfImpostors.Configurations
{
    /// <summary>
    /// Lobby settings buttons and the meeting-independent state they need. Every button made here
    /// goes into advisor so DestroyLobbyButtons can remove them all together.
    /// </summary>
    [HarmonyPatch]
    public static class Item
    {
        /// <summary>
        /// All lobby buttons created by this class. Cleared only by DestroyLobbyButtons.
        /// </summary>
        public static List<GameObject> advisor = new List<GameObject>();
        /// <summary>
        /// Set each lobby tick to whether any option differs from its default. The reset button
        /// does nothing while this is false.
        /// </summary>
        public static bool m_Algo = false;
        /// <summary>
        /// Sprite of the reset button. It stays null unless the host created the button, and while
        /// null the lobby tick skips the changed-settings check.
        /// </summary>
        public static SpriteRenderer importer;

        /// <summary>
        /// One shortcut button per entry in m_ProducerInitializer, laid out four to a row. Needs a
        /// PingTracker and a "MenuButton" object in the scene.
        /// </summary>
        public static void CreateSettingsShortcuts()
        {
            PingTracker pingTracker = UnityEngine.Object.FindObjectOfType<PingTracker>();
            TextRenderer tesxtRenderer = pingTracker.GetComponent<TextRenderer>();
            MeshRenderer meshRenderer = pingTracker.GetComponent<MeshRenderer>();
            Transform menu = GameObject.Find("MenuButton").transform;

            for (int i = 0; i < WorkerClass.m_ProducerInitializer.Length; i++)
            {
                // Copied into a local declared inside the loop so each click handler keeps its own
                // page. A closure over the loop counter would see its final value instead.
                int clientOrder = WorkerClass.m_ProducerInitializer[i].clientOrder;
                GameObject button = new GameObject(WorkerClass.m_ProducerInitializer[i].m_ClassOrder.ToString());
                button.transform.SetParent(menu, false);
                ButtonBehavior buttonBehavior = button.AddComponent<ButtonBehavior>();
                BoxCollider2D boxCollider = button.AddComponent<BoxCollider2D>();
                AspectPosition aspectPosition = button.AddComponent<AspectPosition>();
                GameObject generalText = new GameObject(WorkerClass.m_ProducerInitializer[i].m_ClassOrder.ToString() +"_text");
                generalText.transform.SetParent(button.transform, false);
                generalText.layer = 5;
                generalText.transform.position += new Vector3(0f, 0.1f, 0f);
                TextRenderer haveText = generalText.AddComponent<TextRenderer>();
                MeshRenderer meshForText = generalText.GetComponent<MeshRenderer>();

                haveText.Centered = true;

                // The material and font are borrowed from the ping tracker so the labels render
                // like the game's own text.
                meshForText.material = meshRenderer.material;
                haveText.FontData = tesxtRenderer.FontData;
                haveText.Text = WorkerClass.m_ProducerInitializer[i].m_ClassOrder.ToString();
                haveText.Color = WorkerClass.m_ProducerInitializer[i].creatorOrder;
                haveText.scale = 0.5f;
                haveText.scaleToFit = true;
                haveText.maxWidth = 0.6f;

                // Re-parents the button from MenuButton to MenuButton's parent, making it a
                // sibling of the menu button.
                button.transform.SetParent(button.transform.parent.parent, false);
                aspectPosition.Alignment = AspectPosition.FMKHPBKCONH.LeftBottom;
                // The grid is 0.7 wide by 0.25 tall per cell, and i/4 is integer division. For
                // example, i = 5 gives column 1, row 1, so the distance is (1.05, 1.65).
                aspectPosition.DistanceFromEdge = new Vector3(0.35f + (i%4) * 0.7f, 1.9f - 0.25f * (i/4), 0f);
                aspectPosition.AdjustPosition();
                boxCollider.isTrigger = true;
                boxCollider.size = new Vector2(0.7f, 0.25f);

                // Layer 5 is Unity's built-in UI layer.
                button.layer = 5;

                buttonBehavior.OnClick = new Button.ButtonClickedEvent();
                void onClickAction()
                {
                    JumpToPage(clientOrder);
                }
                buttonBehavior.OnClick.AddListener((Action)onClickAction);
                buttonBehavior.OnEnable();

                button.gameObject.SetActive(true);

                advisor.Add(button);
            }
        }
        /// <summary>
        /// Steps one page back, wrapping from the first page to the last.
        /// </summary>
        public static void CreatePrevSettingsButton()
        {
            Transform menu = GameObject.Find("MenuButton").transform;

            GameObject button = new GameObject("PrevButton");
            button.transform.SetParent(menu);
            SpriteRenderer renderer = button.AddComponent<SpriteRenderer>();
            ButtonBehavior buttonBehavior = button.AddComponent<ButtonBehavior>();
            BoxCollider2D boxCollider = button.AddComponent<BoxCollider2D>();
            AspectPosition aspectPosition = button.AddComponent<AspectPosition>();
            button.transform.SetParent(button.transform.parent.parent, false);
            aspectPosition.Alignment = AspectPosition.FMKHPBKCONH.LeftBottom;
            // Prev, next and reset share y 0.65 and sit 0.65 apart: reset at 0.35, prev at 1.0,
            // next at 1.65.
            aspectPosition.DistanceFromEdge = new Vector3(1f, 0.65f, 0f);
            aspectPosition.AdjustPosition();
            boxCollider.isTrigger = true;
            boxCollider.size = new Vector2(0.7f, 0.7f);

            button.layer = 5;

            renderer.sprite = ParserTokenModel._Template[prev];

            buttonBehavior.OnClick = new Button.ButtonClickedEvent();
            void onClickAction()
            {
                HandleCustomOptionsButtonToggle(false);
            }
            buttonBehavior.OnClick.AddListener((Action)onClickAction);
            buttonBehavior.OnEnable();

            button.gameObject.SetActive(true);

            advisor.Add(button);
        }
        /// <summary>
        /// Steps one page forward, wrapping from the last page to the first.
        /// </summary>
        public static void CreateNextSettingsButton()
        {
            Transform menu = GameObject.Find("MenuButton").transform;

            GameObject button = new GameObject("NextButton");
            button.transform.SetParent(menu, false);
            SpriteRenderer renderer = button.AddComponent<SpriteRenderer>();
            ButtonBehavior buttonBehavior = button.AddComponent<ButtonBehavior>();
            BoxCollider2D boxCollider = button.AddComponent<BoxCollider2D>();
            AspectPosition aspectPosition = button.AddComponent<AspectPosition>();
            button.transform.SetParent(button.transform.parent.parent, false);
            aspectPosition.Alignment = AspectPosition.FMKHPBKCONH.LeftBottom;
            aspectPosition.DistanceFromEdge = new Vector3(1.65f, 0.65f, 0f);
            aspectPosition.AdjustPosition();
            boxCollider.isTrigger = true;
            boxCollider.size = new Vector2(0.7f, 0.7f);

            button.layer = 5;

            renderer.sprite = ParserTokenModel._Template[next];
            
            buttonBehavior.OnClick = new Button.ButtonClickedEvent();
            void onClickAction()
            {
                HandleCustomOptionsButtonToggle(true);
            }
            buttonBehavior.OnClick.AddListener((Action)onClickAction);
            buttonBehavior.OnEnable();

            button.gameObject.SetActive(true);

            advisor.Add(button);
        }
        /// <summary>
        /// Only the host gets this button (see the lobby Start patch).
        /// </summary>
        public static void CreateResetSettingsButton()
        {
            Transform menu = GameObject.Find("MenuButton").transform;
            GameObject button = new GameObject("ResetButton");
            button.transform.SetParent(menu);
            importer = button.AddComponent<SpriteRenderer>();
            ButtonBehavior buttonBehavior = button.AddComponent<ButtonBehavior>();
            BoxCollider2D boxCollider = button.AddComponent<BoxCollider2D>();
            AspectPosition aspectPosition = button.AddComponent<AspectPosition>();
            button.transform.SetParent(button.transform.parent.parent, false);
            aspectPosition.Alignment = AspectPosition.FMKHPBKCONH.LeftBottom;
            aspectPosition.DistanceFromEdge = new Vector3(0.35f, 0.65f, 0f);
            aspectPosition.AdjustPosition();
            boxCollider.isTrigger = true;
            boxCollider.size = new Vector2(0.7f, 0.7f);

            button.layer = 5;

            importer.sprite = ParserTokenModel._Template[DenyTable];

            buttonBehavior.OnClick = new Button.ButtonClickedEvent();
            void onClickAction()
            {
                // m_Algo is refreshed every lobby tick, so clicks while nothing has changed are
                // ignored.
                if (m_Algo)
                {
                    ResetCustomOptionsToDefault();
                }
            }
            buttonBehavior.OnClick.AddListener((Action)onClickAction);
            buttonBehavior.OnEnable();

            button.gameObject.SetActive(true);

            advisor.Add(button);
        }

        /// <summary>
        /// Destroys every button in advisor and empties the list, so the next lobby start can
        /// create a fresh set.
        /// </summary>
        public static void DestroyLobbyButtons()
        {
            for (int i = 0; i < advisor.Count; i++)
            {
                UnityEngine.Object.DestroyImmediate(advisor[i]);
            }

            advisor.Clear();
        }

        /// <summary>
        /// Pages run from 0 to _CallbackInitializer inclusive and wrap at both ends. With a maximum
        /// of 3, going forward from 3 gives 0, and going back from 0 gives 3.
        /// </summary>
        public static void HandleCustomOptionsButtonToggle(bool forward)
        {
            if (forward)
            {
                WorkerClass.recordInitializer = (WorkerClass.recordInitializer + 1 > WorkerClass._CallbackInitializer) ? 0 : WorkerClass.recordInitializer + 1;
            }
            else
            {
                WorkerClass.recordInitializer = (WorkerClass.recordInitializer - 1 < 0) ? WorkerClass._CallbackInitializer : WorkerClass.recordInitializer - 1;
            }
        }

        /// <summary>
        /// Puts every option back to its dispatcherOrder value, then resends the game options
        /// through the local player.
        /// </summary>
        public static void ResetCustomOptionsToDefault()
        {
            for (int i = 0; i < WorkerClass.factoryInitializer.Length; i++)
            {
                WorkerClass.factoryInitializer[i].m_ExporterOrder = WorkerClass.factoryInitializer[i].dispatcherOrder;
            }

            PlayerControl localPlayer = PlayerControl.LocalPlayer;
            // Outside a session there is no local player, so only the local values change.
            if (localPlayer != null)
            {
                localPlayer.RpcSyncSettings(PlayerControl.GameOptions);
            }
        }
        /// <summary>
        /// The page is not clamped. Shortcut buttons pass their own clientOrder.
        /// </summary>
        public static void JumpToPage(int page)
        {
            WorkerClass.recordInitializer = page;
        }

        [HarmonyPatch(typeof(LobbyBehaviour), nameof(LobbyBehaviour.Start))]
        public static class OrderInitializerClass
        {
            /// <summary>
            /// Creates the buttons first and computes the page count afterwards. The reset button
            /// exists only for the host, so importer stays null for other players.
            /// </summary>
            public static void Postfix()
            {
                CreateNextSettingsButton();
                CreatePrevSettingsButton();
                if (AmongUsClient.Instance != null && AmongUsClient.Instance.AmHost) CreateResetSettingsButton();
                CreateSettingsShortcuts();
                WorkerClass.SetMaxHudPage();
            }
        }

        [HarmonyPatch(typeof(LobbyBehaviour), nameof(LobbyBehaviour.FixedUpdate))]
        public static class ProccesorTokenDef
        {
            public static void Postfix()
            {
                // Each tick starts dimmed and disabled, and is lit only if some option differs
                // from its default. If none does, the early return keeps it at half alpha.
                if (importer != null)
                {
                    m_Algo = false;
                    importer.color = new Color(1f, 1f, 1f, 0.5f);
                    bool changedSetting = false;
                    for (int i = 0; i < WorkerClass.factoryInitializer.Length; i++)
                    {
                        if (WorkerClass.factoryInitializer[i].m_ExporterOrder != WorkerClass.factoryInitializer[i].dispatcherOrder)
                        {
                            changedSetting = true;
                            break;
                        }
                    }
                    if (!changedSetting) return;

                    importer.color = new Color(1f, 1f, 1f, 1f);
                    m_Algo = true;
                }
            }
        }
    }
}
