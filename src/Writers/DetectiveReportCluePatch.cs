using PlayerInfo = GameData.OFKOJOKOOAK;
using HarmonyLib;
using TownOfImpostors.Classes;
using TownOfImpostors.Composer;
using TownOfImpostors.Definitions;
using TownOfImpostors.Models;
using UnityEngine;

namespace TownOfImpostors.Writers
{
    [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.CmdReportDeadBody))]
    public static class DetectiveReportCluePatch
    {
        /// <summary>
        /// Runs after the report command. The clue is added only when the local player is the
        /// reporter and is a detective, and only when a body is reported (not an emergency
        /// meeting) and DetectiveClues.deadPlayers has an entry for the body. It goes into the local
        /// chat alone.
        /// </summary>
        public static void Postfix(PlayerControl __instance, [HarmonyArgument(0)] PlayerInfo playerInfo)
        {
            if (RoleRegistry.IsDetective(__instance.PlayerId) && __instance.PlayerId == PlayerControl.LocalPlayer.PlayerId
                && playerInfo != null && DetectiveClues.deadPlayers.ContainsKey(playerInfo.GetPlayerId()))
            {
                if (HudManagerPatches._HudManager != null) HudManagerPatches._HudManager.Chat.AddChat(PlayerControl.LocalPlayer, DetectiveClues.GetReportMessage(DetectiveClues.deadPlayers[playerInfo.GetPlayerId()]));
            }
        }
    }
}
