using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using InnerNet;
using UnityEngine;
using UnityEngine.UI;
using TownOfImpostors.Classes;
using TownOfImpostors.Composer;
using TownOfImpostors.Consumers;
using TownOfImpostors.Models;
using TownOfImpostors.Tasks;
using TownOfImpostors.Writers;
using TownOfImpostors.Shared;

namespace TownOfImpostors.Exporters
{
    /// <summary>
    /// Chat patches that give impostors and lovers a private channel. Outgoing text gets a "!IMP"
    /// or "!LOV" prefix, and an incoming line from a group member is shown only if it carries the
    /// channel prefix that the local player belongs to.
    /// </summary>
    public static class Product
    {
        /// <summary>
        /// True sends outgoing chat to the impostor channel and false to the lover channel. The
        /// Update prefix forces it when the local player belongs to only one of the two groups.
        /// </summary>
        public static bool m_Ref = false;
        public static TextRenderer expression;
        public static GameObject _Indexer;
        public static SpriteRenderer _State;

        public static void SetupLoverToggleButton(ChatController __instance)
        {
            _Indexer = new GameObject("LoverToggleButton");
            // Parenting to the typing area makes the button move and hide with the chat input.
            // Layer 5 is Unity's built-in UI layer.
            _Indexer.transform.SetParent(__instance.TypingArea.transform, false);
            _Indexer.layer = 5;
            _Indexer.transform.position = new Vector3(0, 0, 0);
            // This overrides the world position set above, relative to the typing area.
            _Indexer.transform.localPosition = new Vector3(3.7f, 2.7f, 0);
            _State = _Indexer.AddComponent<SpriteRenderer>();
            // Until the sprite is loaded the button has none; the Update prefix sets it later.
            _State.sprite = ParserTokenModel._Template.GetValueOrDefault(Reponse.LoverToggleButton);

            var button = _Indexer.AddComponent<ButtonBehavior>();

            // Without a collider the ButtonBehavior receives no clicks. The hit area is a 0.7 by
            // 0.7 square.
            var collider = _Indexer.AddComponent<BoxCollider2D>();
            collider.isTrigger = true;
            collider.size = new Vector2(0.7f, 0.7f);

            button.OnClick = new Button.ButtonClickedEvent();
            // The explicit System.Action cast lets the interop layer turn the lambda into the
            // IL2CPP listener type.
            button.OnClick.AddListener((System.Action)(() => ToggleLoverChat()));
        }

        public static void ToggleLoverChat()
        {
            m_Ref = !m_Ref;
        }

        [HarmonyPatch(typeof(ChatController), nameof(ChatController.Awake))]
        public static class ProcessOrder
        {
            public static void Postfix(ChatController __instance)
            {
                // The ping text is cloned so the label shares its font and style. Its PingTracker
                // and AspectPosition are then removed so they no longer drive the clone's text and
                // placement.
                var impostorChatText = GameObject.Find("PingTracker").GetComponent<TextRenderer>();


                expression = UnityEngine.Object.Instantiate(impostorChatText, __instance.TypingArea.transform);
                expression.gameObject.name = "ChatToggleText";
                UnityEngine.Object.Destroy(expression.GetComponent<PingTracker>());
                UnityEngine.Object.Destroy(expression.GetComponent<AspectPosition>());

                expression.transform.localScale = new Vector3(1f, 1f, 1f);
                expression.transform.localPosition = new Vector3(-3f, 0.5f, 0);
                expression.Color = Color.red;
                expression.Text = "";
                // If the sprite is not loaded yet, the Update prefix builds the button later.
                if (ParserTokenModel._Template.ContainsKey(Reponse.LoverToggleButton))
                    SetupLoverToggleButton(__instance);
            }
        }

        [HarmonyPatch(typeof(ChatController), nameof(ChatController.Update))]
        public static class ExceptionMethodExporter
        {
            public static void Prefix(ChatController __instance)
            {
                // Unity's == reports a destroyed object as null, so this also rebuilds the button
                // after its parent chat has gone.
                if (_Indexer == null)
                    SetupLoverToggleButton(__instance);
                if (_State.sprite == null)
                    _State.sprite = ParserTokenModel._Template.GetValueOrDefault(Reponse.LoverToggleButton);
                if (PlayerControl.LocalPlayer.PlayerDataNotNull())
                {
                    // The branch order matters. Belonging to both groups shows the toggle,
                    // impostor only forces the impostor channel, and lover only forces the lover
                    // channel.
                    if (PlayerControl.LocalPlayer.IsImpostor() && WorkerClass.GetBoolFromReference(BaseInitializer.ImpostorComms) && AttrClass.IsLover(PlayerControl.LocalPlayer.PlayerId))
                    {
                        expression.enabled = true;
                        _Indexer.SetActive(true);
                    }
                    else if (PlayerControl.LocalPlayer.IsImpostor() && WorkerClass.GetBoolFromReference(BaseInitializer.ImpostorComms))
                    {
                        expression.enabled = true;
                        _Indexer.SetActive(false);
                        m_Ref = true;
                    }
                    else if (AttrClass.IsLover(PlayerControl.LocalPlayer.PlayerId))
                    {
                        expression.enabled = true;
                        _Indexer.SetActive(false);
                        m_Ref = false;
                    }
                    else
                    {
                        expression.enabled = false;
                        _Indexer.SetActive(false);
                    }
                }
                // This runs after the role branches, so meetings, the exile screen and death
                // always hide the label and button.
                if (MeetingHud.Instance != null || ExileController.Instance != null || PlayerControl.LocalPlayer.PlayerDataNotNull() && PlayerControl.LocalPlayer.IsDead())
                {
                    expression.enabled = false;
                    _Indexer.SetActive(false);
                }

                if (expression != null)
                    if (MeetingHud.Instance != null || ExileController.Instance != null || PlayerControl.LocalPlayer.PlayerDataNotNull() && PlayerControl.LocalPlayer.IsDead())
                    {
                        expression.gameObject.SetActive(false);
                    }
                    else
                    {
                        expression.gameObject.SetActive(true);
                        // The label follows m_Ref. It is red for the impostor channel; the lover
                        // colour comes from the m_Interpreter entry for default(ImageOrientation).
                        if (m_Ref)
                        {
                            expression.Color = Color.red;
                            expression.Text = "内鬼私聊";
                        }
                        else
                        {
                            expression.Color = AttrClass.m_Interpreter[default(ImageOrientation)]._PropertyOrder;
                            expression.Text = "恋人私聊";
                        }
                    }
            }
        }

        [HarmonyPatch(typeof(ChatController), nameof(ChatController.AddChat))]
        public static class ReponseOrder
        {
            /// <summary>
            /// Returning false drops the line for the local player. Lines from non-members or dead
            /// senders, and all lines while DicOrderTask.@base is set, pass unchanged.
            /// </summary>
            public static bool Prefix([HarmonyArgument(0)] PlayerControl pc, [HarmonyArgument(1)] ref string resultsString)
            {
                if (!PlayerControl.LocalPlayer.PlayerDataNotNull() || DicOrderTask.@base || pc.IsDead()) return true;
                if (!pc.IsImpostor() && !AttrClass.IsLover(pc.PlayerId)) return true;
                if (PlayerControl.LocalPlayer.IsImpostor() && WorkerClass.GetBoolFromReference(BaseInitializer.ImpostorComms) && resultsString.StartsWith("!IMP"))
                {
                    resultsString = resultsString.Remove(0, 4);
                    resultsString = "<color=red>内鬼频道: </color>" + resultsString;
                    return true;
                }

                if (AttrClass.IsLover(PlayerControl.LocalPlayer.PlayerId) && resultsString.StartsWith("!LOV"))
                {
                    // This strips the first four characters, the length of "!LOV".
                    resultsString = resultsString.Remove(0, 4);
                    resultsString = "<color=#FF5EDCFF>恋人频道: </color>" + resultsString;
                    return true;
                }

                // A living member's line that matches none of the local player's channels is
                // hidden, and this includes lines with no prefix.
                return false;
            }
        }

        [HarmonyPatch(typeof(ChatController), nameof(ChatController.SendChat))]
        public static class ContainerParamConfig
        {
            public static void Prefix(ChatController __instance)
            {
                // The prefix is added before the original SendChat reads the text. Nothing is
                // added unless NBMAKCGBKEH is at least 3.
                if (PlayerControl.LocalPlayer.PlayerDataNotNull() && !DicOrderTask.@base && __instance.NBMAKCGBKEH >= 3f)
                    if ((PlayerControl.LocalPlayer.IsImpostor() || AttrClass.IsLover(PlayerControl.LocalPlayer.PlayerId)) && !PlayerControl.LocalPlayer.IsDead())
                        if (m_Ref == true && WorkerClass.GetBoolFromReference(BaseInitializer.ImpostorComms))
                            __instance.TextArea.text = "!IMP" + __instance.TextArea.text;
                        else if (AttrClass.IsLover(PlayerControl.LocalPlayer.PlayerId))
                            __instance.TextArea.text = "!LOV" + __instance.TextArea.text;
            }
        }
    }
}
