/*
 * Builds the lobby's settings navigation when a lobby starts: next and previous page buttons, a
 * reset button for the host only, and one shortcut per options page. All are anchored to the
 * screen's bottom-left corner. Clicks only change OptionTables.currentPage or reset option values.
 * The page count is computed after the buttons exist, and the wrapping in
 * HandleCustomOptionsButtonToggle relies on it. On every lobby fixed update, the reset button is
 * dimmed unless some option differs from its default.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using TownOfImpostors.Classes;
using Hazel;
using UnityEngine.UI;
using TownOfImpostors.Models;
using static TownOfImpostors.Shared.SpriteName;
using static TownOfImpostors.Writers.CustomOptionId;
using static TownOfImpostors.Exporters.RoleId;

namespace TownOfImpostors.Configurations
{
    /// <summary>
    /// Lobby settings buttons and the meeting-independent state they need. Every button made here
    /// goes into lobbyButtons so DestroyLobbyButtons can remove them all together.
    /// </summary>
    [HarmonyPatch]
    public static class LobbySettingsButtons
    {
        /// <summary>
        /// Holds every button this class creates; DestroyLobbyButtons is the only place that
        /// empties it.
        /// </summary>
        public static List<GameObject> lobbyButtons = new List<GameObject>();
        /// <summary>
        /// Written by the fixed-update patch and read by the reset button's click handler.
        /// </summary>
        public static bool m_SettingsChanged = false;
        /// <summary>
        /// Stays null for non-hosts, and the fixed-update patch uses that null to skip its work.
        /// </summary>
        public static SpriteRenderer resetButtonRenderer;

        /// <summary>
        /// One shortcut button per entry in m_Pages, laid out four to a row. Needs a
        /// PingTracker and a "MenuButton" object in the scene.
        /// </summary>
        public static void CreateSettingsShortcuts()
        {
            // The ping tracker is used only to borrow its font and text material for the shortcut
            // labels.
            PingTracker pingTracker = UnityEngine.Object.FindObjectOfType<PingTracker>();
            TextRenderer tesxtRenderer = pingTracker.GetComponent<TextRenderer>();
            MeshRenderer meshRenderer = pingTracker.GetComponent<MeshRenderer>();
            Transform menu = GameObject.Find("MenuButton").transform;

            for (int i = 0; i < OptionTables.m_Pages.Length; i++)
            {
                // Copied into a per-iteration local, so each click closure jumps to its own page
                // rather than to whatever the shared loop variable holds later.
                int page = OptionTables.m_Pages[i].pageNumber;
                GameObject button = new GameObject(OptionTables.m_Pages[i].m_PageId.ToString());
                button.transform.SetParent(menu, false);
                ButtonBehavior buttonBehavior = button.AddComponent<ButtonBehavior>();
                BoxCollider2D boxCollider = button.AddComponent<BoxCollider2D>();
                AspectPosition aspectPosition = button.AddComponent<AspectPosition>();
                GameObject generalText = new GameObject(OptionTables.m_Pages[i].m_PageId.ToString() +"_text");
                generalText.transform.SetParent(button.transform, false);
                generalText.layer = 5;
                generalText.transform.position += new Vector3(0f, 0.1f, 0f);
                TextRenderer haveText = generalText.AddComponent<TextRenderer>();
                MeshRenderer meshForText = generalText.GetComponent<MeshRenderer>();

                haveText.Centered = true;

                meshForText.material = meshRenderer.material;
                haveText.FontData = tesxtRenderer.FontData;
                haveText.Text = OptionTables.m_Pages[i].m_PageId.ToString();
                haveText.Color = OptionTables.m_Pages[i].color;
                haveText.scale = 0.5f;
                haveText.scaleToFit = true;
                haveText.maxWidth = 0.6f;

                // Moves the button from under MenuButton to MenuButton's parent, keeping its local
                // values instead of its world position.
                button.transform.SetParent(button.transform.parent.parent, false);
                aspectPosition.Alignment = AspectPosition.FMKHPBKCONH.LeftBottom;
                // Four columns 0.7 apart and rows 0.25 apart, using integer division; for i = 5
                // this gives column 1 and row 1, so x = 1.05 and y = 1.65.
                aspectPosition.DistanceFromEdge = new Vector3(0.35f + (i%4) * 0.7f, 1.9f - 0.25f * (i/4), 0f);
                aspectPosition.AdjustPosition();
                boxCollider.isTrigger = true;
                // The 0.7 by 0.25 hit box matches the column and row spacing, so neighbouring
                // shortcuts touch without overlapping.
                boxCollider.size = new Vector2(0.7f, 0.25f);

                button.layer = 5;

                buttonBehavior.OnClick = new Button.ButtonClickedEvent();
                void onClickAction()
                {
                    JumpToPage(page);
                }
                buttonBehavior.OnClick.AddListener((Action)onClickAction);
                buttonBehavior.OnEnable();

                button.gameObject.SetActive(true);

                lobbyButtons.Add(button);
            }
        }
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
            // Prev sits at x 1.0, between reset at 0.35 and next at 1.65, all at height 0.65,
            // below the lowest shortcut row.
            aspectPosition.DistanceFromEdge = new Vector3(1f, 0.65f, 0f);
            aspectPosition.AdjustPosition();
            boxCollider.isTrigger = true;
            boxCollider.size = new Vector2(0.7f, 0.7f);

            button.layer = 5;

            renderer.sprite = CustomSprites._Sprites[PrevSettings];

            buttonBehavior.OnClick = new Button.ButtonClickedEvent();
            void onClickAction()
            {
                HandleCustomOptionsButtonToggle(false);
            }
            buttonBehavior.OnClick.AddListener((Action)onClickAction);
            buttonBehavior.OnEnable();

            button.gameObject.SetActive(true);

            lobbyButtons.Add(button);
        }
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

            renderer.sprite = CustomSprites._Sprites[NextSettings];
            
            buttonBehavior.OnClick = new Button.ButtonClickedEvent();
            void onClickAction()
            {
                HandleCustomOptionsButtonToggle(true);
            }
            buttonBehavior.OnClick.AddListener((Action)onClickAction);
            buttonBehavior.OnEnable();

            button.gameObject.SetActive(true);

            lobbyButtons.Add(button);
        }
        public static void CreateResetSettingsButton()
        {
            Transform menu = GameObject.Find("MenuButton").transform;
            GameObject button = new GameObject("ResetButton");
            button.transform.SetParent(menu);
            resetButtonRenderer = button.AddComponent<SpriteRenderer>();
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

            resetButtonRenderer.sprite = CustomSprites._Sprites[ResetSettings];

            buttonBehavior.OnClick = new Button.ButtonClickedEvent();
            void onClickAction()
            {
                // m_SettingsChanged is refreshed every lobby tick, so clicks while nothing has changed are
                // ignored.
                if (m_SettingsChanged)
                {
                    ResetCustomOptionsToDefault();
                }
            }
            buttonBehavior.OnClick.AddListener((Action)onClickAction);
            buttonBehavior.OnEnable();

            button.gameObject.SetActive(true);

            lobbyButtons.Add(button);
        }

        /// <summary>
        /// Destroys every button in lobbyButtons and empties the list, so the next lobby start can
        /// create a fresh set.
        /// </summary>
        public static void DestroyLobbyButtons()
        {
            // DestroyImmediate removes each object at once rather than at the end of the frame.
            for (int i = 0; i < lobbyButtons.Count; i++)
            {
                UnityEngine.Object.DestroyImmediate(lobbyButtons[i]);
            }

            lobbyButtons.Clear();
        }

        /// <summary>
        /// Pages run from 0 to _MaxPage inclusive and wrap at both ends. With a maximum
        /// of 3, going forward from 3 gives 0, and going back from 0 gives 3.
        /// </summary>
        public static void HandleCustomOptionsButtonToggle(bool forward)
        {
            if (forward)
            {
                // Forward from _MaxPage wraps to 0.
                OptionTables.currentPage = (OptionTables.currentPage + 1 > OptionTables._MaxPage) ? 0 : OptionTables.currentPage + 1;
            }
            else
            {
                // Backward from 0 wraps to _MaxPage.
                OptionTables.currentPage = (OptionTables.currentPage - 1 < 0) ? OptionTables._MaxPage : OptionTables.currentPage - 1;
            }
        }

        /// <summary>
        /// Puts every option back to its defaultValue value, then resends the game options
        /// through the local player.
        /// </summary>
        public static void ResetCustomOptionsToDefault()
        {
            // Only m_Value is changed; each row's defaultValue stays as it is.
            for (int i = 0; i < OptionTables.optionRows.Length; i++)
            {
                OptionTables.optionRows[i].m_Value = OptionTables.optionRows[i].defaultValue;
            }

            PlayerControl localPlayer = PlayerControl.LocalPlayer;
            if (localPlayer != null)
            {
                // Skipped when there is no local player; the values are then reset locally without
                // being sent.
                localPlayer.RpcSyncSettings(PlayerControl.GameOptions);
            }
        }
        /// <summary>
        /// The page is not clamped. Shortcut buttons pass their own pageNumber.
        /// </summary>
        public static void JumpToPage(int page)
        {
            OptionTables.currentPage = page;
        }

        [HarmonyPatch(typeof(LobbyBehaviour), nameof(LobbyBehaviour.Start))]
        public static class LobbyBehaviourStartPatch
        {
            /// <summary>
            /// Creates the buttons first and computes the page count afterwards. The reset button
            /// exists only for the host, so resetButtonRenderer stays null for other players.
            /// </summary>
            public static void Postfix()
            {
                // Prev and next are created for every player; only the host gets the reset button.
                CreateNextSettingsButton();
                CreatePrevSettingsButton();
                if (AmongUsClient.Instance != null && AmongUsClient.Instance.AmHost) CreateResetSettingsButton();
                CreateSettingsShortcuts();
                // Runs after the shortcut buttons are built, and the page wrapping depends on its
                // result.
                OptionTables.SetMaxHudPage();
            }
        }

        [HarmonyPatch(typeof(LobbyBehaviour), nameof(LobbyBehaviour.FixedUpdate))]
        public static class LobbyBehaviourFixedUpdatePatch
        {
            public static void Postfix()
            {
                // Only the host has a reset renderer, so for everyone else m_SettingsChanged is
                // never set here.
                if (resetButtonRenderer != null)
                {
                    // Assumes nothing has changed and dims the button to half alpha; the loop
                    // below stops at the first row that differs from its default.
                    m_SettingsChanged = false;
                    resetButtonRenderer.color = new Color(1f, 1f, 1f, 0.5f);
                    bool changedSetting = false;
                    for (int i = 0; i < OptionTables.optionRows.Length; i++)
                    {
                        if (OptionTables.optionRows[i].m_Value != OptionTables.optionRows[i].defaultValue)
                        {
                            changedSetting = true;
                            break;
                        }
                    }
                    // When every row equals its default, the button stays dimmed and clicks do
                    // nothing.
                    if (!changedSetting) return;

                    resetButtonRenderer.color = new Color(1f, 1f, 1f, 1f);
                    m_SettingsChanged = true;
                }
            }
        }
    }
}
