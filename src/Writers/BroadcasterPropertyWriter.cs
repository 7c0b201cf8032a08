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
    public static class BroadcasterPropertyWriter
    {
        /// <summary>
        /// Runs after the report command. The clue is added only when the local player is the
        /// reporter and is a detective, and only when a body is reported (not an emergency
        /// meeting) and StructTokenDef.attr has an entry for the body. It goes into the local
        /// chat alone.
        /// </summary>
        public static void Postfix(PlayerControl __instance, [HarmonyArgument(0)] PlayerInfo playerInfo)
        {
            if (AttrClass.IsDetective(__instance.PlayerId) && __instance.PlayerId == PlayerControl.LocalPlayer.PlayerId
                && playerInfo != null && StructTokenDef.attr.ContainsKey(playerInfo.GetPlayerId()))
            {
                string message = StructTokenDef.GetReportMessage(StructTokenDef.attr[playerInfo.GetPlayerId()]);
                if (ValueInitializer._MapInitializer != null) ValueInitializer._MapInitializer.Chat.AddChat(PlayerControl.LocalPlayer, message);
            }
        }
    }
}
