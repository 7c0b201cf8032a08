/*
 * Two Harmony postfixes hide the lobby code while Definitions.VersionShowerPatches._StreamerModeOn
 * is set. When the lobby screen starts, the game id is passed through GANMLJCDGFH.LKMOFAMKMGE, the
 * result goes to the system clipboard and the room-name label is blanked. After that, the text box
 * named GameIdText shows one asterisk per character.
 */
using HarmonyLib;
using UnityEngine;

namespace TownOfImpostors.Properties
{
    public static class StreamerModePatches
    {
        [HarmonyPatch(typeof(GameStartManager), nameof(GameStartManager.Start))]
        public static class GameStartManagerStartPatch
        {
            static void Postfix(GameStartManager __instance)
            {
                if (Definitions.VersionShowerPatches._StreamerModeOn)
                {
                    GUIUtility.systemCopyBuffer = GANMLJCDGFH.LKMOFAMKMGE(AmongUsClient.Instance.GameId);
                    __instance.GameRoomName.Text = "";
                }
            }
        }

        [HarmonyPatch(typeof(TextBox), nameof(TextBox.SetText))]
        public static class TextBoxSetTextPatch
        {
            static void Postfix(TextBox __instance)
            {
                if (Definitions.VersionShowerPatches._StreamerModeOn
                    && __instance.name == "GameIdText")
                    __instance.outputText.Text = new string('*', __instance.text.Length);
            }
        }
    }
}
