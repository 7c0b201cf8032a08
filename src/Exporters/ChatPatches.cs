/*
 * Splits the in-game chat into an impostor channel and a lover channel outside meetings. The Awake
 * postfix builds a red label in the typing area and, if its sprite is loaded, a toggle button. The
 * Update prefix shows or hides both according to the local player's roles and picks the channel.
 * The SendChat prefix adds "!IMP" or "!LOV" to the front of outgoing text according to
 * m_ImpostorChannel. On each receiving client, the AddChat prefix strips that four-character tag
 * and adds a coloured channel label, or drops the line if the local player is not in that channel.
 * m_ImpostorChannel and the two UI objects are static and shared by all four patches.
 */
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
    public static class ChatPatches
    {
        /// <summary>
        /// True selects the impostor channel and false the lover channel. The toggle button flips
        /// it, and the Update prefix forces it when the local player belongs to only one channel.
        /// </summary>
        public static bool m_ImpostorChannel = false;
        /// <summary>
        /// Label copied from the ping tracker. The Update prefix sets its text and colour on each
        /// frame from m_ImpostorChannel.
        /// </summary>
        public static TextRenderer chatToggleText;
        public static GameObject _LoverToggleButton;
        public static SpriteRenderer _LoverToggleRenderer;

        /// <summary>
        /// Builds the clickable toggle as a child of the typing area on layer 5, with a 0.7 by 0.7
        /// trigger collider so ButtonBehavior can receive clicks, and wires the click to
        /// ToggleLoverChat. It is called from the Awake postfix when the sprite exists, or from the
        /// Update prefix while _LoverToggleButton is still null.
        /// </summary>
        public static void SetupLoverToggleButton(ChatController chatController)
        {
            _LoverToggleButton = new GameObject("LoverToggleButton");
            _LoverToggleButton.transform.SetParent(chatController.TypingArea.transform, false);
            _LoverToggleButton.layer = 5;
            // The localPosition set on the next line overrides this, placing the button at (3.7,
            // 2.7) inside the typing area.
            _LoverToggleButton.transform.position = new Vector3(0, 0, 0);
            _LoverToggleButton.transform.localPosition = new Vector3(3.7f, 2.7f, 0);
            _LoverToggleRenderer = _LoverToggleButton.AddComponent<SpriteRenderer>();
            // Until the sprite is loaded the button has none; the Update prefix sets it later.
            _LoverToggleRenderer.sprite = CustomSprites._Sprites.GetValueOrDefault(SpriteName.LoverToggleButton);

            var button = _LoverToggleButton.AddComponent<ButtonBehavior>();

            var collider = _LoverToggleButton.AddComponent<BoxCollider2D>();
            collider.isTrigger = true;
            collider.size = new Vector2(0.7f, 0.7f);

            button.OnClick = new Button.ButtonClickedEvent();
            button.OnClick.AddListener((System.Action)(() => ToggleLoverChat()));
        }

        public static void ToggleLoverChat()
        {
            m_ImpostorChannel = !m_ImpostorChannel;
        }

        [HarmonyPatch(typeof(ChatController), nameof(ChatController.Awake))]
        public static class ChatControllerAwakePatch
        {
            public static void Postfix(ChatController __instance)
            {
                // The ping tracker's text object serves as a template, so the label starts with
                // the same text renderer setup.
                var pingText = GameObject.Find("PingTracker").GetComponent<TextRenderer>();


                chatToggleText = UnityEngine.Object.Instantiate(pingText, __instance.TypingArea.transform);
                chatToggleText.gameObject.name = "ChatToggleText";
                // Removing the copied PingTracker and AspectPosition components leaves a plain
                // label whose text and position are set here and in the Update prefix.
                UnityEngine.Object.Destroy(chatToggleText.GetComponent<PingTracker>());
                UnityEngine.Object.Destroy(chatToggleText.GetComponent<AspectPosition>());

                chatToggleText.transform.localScale = new Vector3(1f, 1f, 1f);
                chatToggleText.transform.localPosition = new Vector3(-3f, 0.5f, 0);
                chatToggleText.Color = Color.red;
                chatToggleText.Text = "";
                // Without a loaded sprite the button is not built here; the Update prefix builds
                // it on a later frame.
                if (CustomSprites._Sprites.ContainsKey(SpriteName.LoverToggleButton))
                    SetupLoverToggleButton(__instance);
            }
        }

        [HarmonyPatch(typeof(ChatController), nameof(ChatController.Update))]
        public static class ChatControllerUpdatePatch
        {
            public static void Prefix(ChatController __instance)
            {
                if (_LoverToggleButton == null)
                    SetupLoverToggleButton(__instance);
                if (_LoverToggleRenderer.sprite == null)
                    _LoverToggleRenderer.sprite = CustomSprites._Sprites.GetValueOrDefault(SpriteName.LoverToggleButton);
                // An impostor with ImpostorComms on who is also a lover sees the button and keeps
                // the chosen channel. An impostor who is not a lover is forced to the impostor
                // channel, and a lover who is not an impostor is forced to the lover channel.
                // Anyone else sees neither control.
                if (PlayerControl.LocalPlayer.PlayerDataNotNull())
                {
                    if (PlayerControl.LocalPlayer.IsImpostor() && OptionTables.GetBoolFromReference(CustomOptionId.ImpostorComms) && RoleRegistry.IsLover(PlayerControl.LocalPlayer.PlayerId))
                    {
                        chatToggleText.enabled = true;
                        _LoverToggleButton.SetActive(true);
                    }
                    else if (PlayerControl.LocalPlayer.IsImpostor() && OptionTables.GetBoolFromReference(CustomOptionId.ImpostorComms))
                    {
                        chatToggleText.enabled = true;
                        _LoverToggleButton.SetActive(false);
                        m_ImpostorChannel = true;
                    }
                    else if (RoleRegistry.IsLover(PlayerControl.LocalPlayer.PlayerId))
                    {
                        chatToggleText.enabled = true;
                        _LoverToggleButton.SetActive(false);
                        m_ImpostorChannel = false;
                    }
                    else
                    {
                        chatToggleText.enabled = false;
                        _LoverToggleButton.SetActive(false);
                    }
                }
                // A meeting, the exile scene or the local player's death hides both controls,
                // overriding whatever the role cases above chose.
                if (MeetingHud.Instance != null || ExileController.Instance != null || PlayerControl.LocalPlayer.PlayerDataNotNull() && PlayerControl.LocalPlayer.IsDead())
                {
                    chatToggleText.enabled = false;
                    _LoverToggleButton.SetActive(false);
                }

                if (chatToggleText != null)
                    if (MeetingHud.Instance != null || ExileController.Instance != null || PlayerControl.LocalPlayer.PlayerDataNotNull() && PlayerControl.LocalPlayer.IsDead())
                    {
                        chatToggleText.gameObject.SetActive(false);
                    }
                    else
                    {
                        chatToggleText.gameObject.SetActive(true);
                        // The label follows m_ImpostorChannel. It is red for the impostor channel; the lover
                        // colour comes from the m_Modifiers entry for default(ModifierId).
                        if (m_ImpostorChannel)
                        {
                            chatToggleText.Color = Color.red;
                            chatToggleText.Text = "内鬼私聊";
                        }
                        else
                        {
                            chatToggleText.Color = RoleRegistry.m_Modifiers[default(ModifierId)]._Color;
                            chatToggleText.Text = "恋人私聊";
                        }
                    }
            }
        }

        [HarmonyPatch(typeof(ChatController), nameof(ChatController.AddChat))]
        public static class ChatControllerAddChatPatch
        {
            /// <summary>
            /// Returning false drops the line for the local player. Lines from non-members or dead
            /// senders, and all lines while MeetingHudPatches.inMeeting is set, pass unchanged.
            /// </summary>
            public static bool Prefix([HarmonyArgument(0)] PlayerControl pc, [HarmonyArgument(1)] ref string resultsString)
            {
                if (!PlayerControl.LocalPlayer.PlayerDataNotNull() || MeetingHudPatches.inMeeting || pc.IsDead()) return true;
                if (!pc.IsImpostor() && !RoleRegistry.IsLover(pc.PlayerId)) return true;
                // Only an impostor recipient with ImpostorComms on accepts "!IMP" lines. A
                // recipient who is both impostor and lover can still accept "!LOV" lines below.
                if (PlayerControl.LocalPlayer.IsImpostor() && OptionTables.GetBoolFromReference(CustomOptionId.ImpostorComms) && resultsString.StartsWith("!IMP"))
                {
                    // Removes the four-character tag, so "!IMPhi" becomes "hi", which is then
                    // shown after the red channel label.
                    resultsString = resultsString.Remove(0, 4);
                    resultsString = "<color=red>内鬼频道: </color>" + resultsString;
                    return true;
                }

                if (RoleRegistry.IsLover(PlayerControl.LocalPlayer.PlayerId) && resultsString.StartsWith("!LOV"))
                {
                    resultsString = resultsString.Remove(0, 4);
                    resultsString = "<color=#FF5EDCFF>恋人频道: </color>" + resultsString;
                    return true;
                }

                // Any other line from a living impostor or lover outside a meeting is hidden,
                // including an untagged line or one tagged for a channel the local player is not
                // in.
                return false;
            }
        }

        [HarmonyPatch(typeof(ChatController), nameof(ChatController.SendChat))]
        public static class ChatControllerSendChatPatch
        {
            public static void Prefix(ChatController __instance)
            {
                // Tags are added only outside a meeting and when NBMAKCGBKEH is at least 3;
                // otherwise the text is sent as typed. A living impostor or lover gets "!IMP" when
                // m_ImpostorChannel is set and ImpostorComms is on, otherwise "!LOV" if they are a
                // lover. An impostor who is not a lover gets no tag in that second case.
                if (PlayerControl.LocalPlayer.PlayerDataNotNull() && !MeetingHudPatches.inMeeting && __instance.NBMAKCGBKEH >= 3f)
                    if ((PlayerControl.LocalPlayer.IsImpostor() || RoleRegistry.IsLover(PlayerControl.LocalPlayer.PlayerId)) && !PlayerControl.LocalPlayer.IsDead())
                        if (m_ImpostorChannel == true && OptionTables.GetBoolFromReference(CustomOptionId.ImpostorComms))
                            __instance.TextArea.text = "!IMP" + __instance.TextArea.text;
                        else if (RoleRegistry.IsLover(PlayerControl.LocalPlayer.PlayerId))
                            __instance.TextArea.text = "!LOV" + __instance.TextArea.text;
            }
        }
    }
}
