/*
 * Registers a Harmony postfix on VitalsMinigame.Begin, so Postfix runs after each Begin call and
 * receives the opened minigame as __instance.
 */
using HarmonyLib;
using InnerNet;
using UnityEngine;

using TownOfImpostors.Classes;
using TownOfImpostors.Properties;

namespace TownOfImpostors.Tasks
{
    internal class VitalsMinigamePatches
    {
        [HarmonyPatch(typeof(VitalsMinigame), nameof(VitalsMinigame.Begin))]
        public static class VitalsMinigameBeginPatch
        {
            public static void Postfix(VitalsMinigame __instance)
            {
            }
        }
    }
}
