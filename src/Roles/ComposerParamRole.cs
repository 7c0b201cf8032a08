using System;
using HarmonyLib;
using Hazel;
using UnityEngine;
using TownOfImpostors.Composer;

using TownOfImpostors.Guis;
using Object = Il2CppSystem.Object;

namespace TownOfImpostors.Roles
{
    [HarmonyPatch]
    public static class ComposerParamRole
    {
        [HarmonyPatch(typeof(MeetingHud), "Close")]
        public static void Postfix(MeetingHud __instance)
        {
            var utcMs = DateTime.UtcNow;
            Shared.Proc.initializerInitializer = utcMs;
            // Sets Proc.initializerInitializer to eight seconds after the current UTC time
            // whenever a meeting closes.
            Shared.Proc.initializerInitializer = Shared.Proc.initializerInitializer.AddSeconds(8);
        }
    }
}
