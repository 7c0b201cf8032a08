using System;
using HarmonyLib;
using Hazel;
using UnityEngine;
using TownOfImpostors.Composer;

using Object = Il2CppSystem.Object;

namespace TownOfImpostors.Roles
{
    [HarmonyPatch]
    public static class SheriffCooldownAfterMeetingPatch
    {
        [HarmonyPatch(typeof(MeetingHud), "Close")]
        public static void Postfix(MeetingHud __instance)
        {
            Shared.SheriffKillState.killCooldownStart = DateTime.UtcNow;
            // Sets SheriffKillState.killCooldownStart to eight seconds after the current UTC time
            // whenever a meeting closes.
            Shared.SheriffKillState.killCooldownStart = Shared.SheriffKillState.killCooldownStart.AddSeconds(8);
        }
    }
}
