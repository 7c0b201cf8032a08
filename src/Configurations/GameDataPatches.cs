/*
 * Harmony patch that wraps GameData.RecomputeTaskCounts. The prefix flags every jester and
 * arsonist as an impostor, and the postfix clears that flag again. The original method therefore
 * sees them as impostors only while it runs.
 */
using HarmonyLib;
using TownOfImpostors.Classes;
using TownOfImpostors.Composer;
using TownOfImpostors.Properties;
using TownOfImpostors.Shared;
using TownOfImpostors.Writers;
using static TranslationController;
using InnerNet;

namespace TownOfImpostors.Configurations
{
    public static class GameDataPatches
    {
        [HarmonyPatch(typeof(GameData), nameof(GameData.RecomputeTaskCounts))]
        public static class GameDataRecomputeTaskCountsPatch
        {
            /// <summary>
            /// Runs before the original method; null entries in AllPlayers are skipped.
            /// </summary>
            public static void Prefix(GameData __instance)
            {
                for (int i = 0; i < __instance.AllPlayers.Count; i++)
                    if (__instance.AllPlayers[i] != null)
                        if (RoleRegistry.IsJester(__instance.AllPlayers[i].GetPlayerId()) || RoleRegistry.IsArsonist(__instance.AllPlayers[i].GetPlayerId()))
                            __instance.AllPlayers[i].SetImpostor(true);
            }
            /// <summary>
            /// Runs after the original method and sets the flag to false for the same roles the
            /// prefix marked.
            /// </summary>
            public static void Postfix(GameData __instance)
            {
                for (int i = 0; i < __instance.AllPlayers.Count; i++)
                    if (__instance.AllPlayers[i] != null)
                        if (RoleRegistry.IsJester(__instance.AllPlayers[i].GetPlayerId()) || RoleRegistry.IsArsonist(__instance.AllPlayers[i].GetPlayerId()))
                            __instance.AllPlayers[i].SetImpostor(false);
            }
        }
    }
}
