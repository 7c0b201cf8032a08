/*
 * Lets option settings change which consoles the Jester and Arsonist may use. When
 * ArsonistMustRefuel is on, it also turns the gas-can consoles into the Arsonist's refuelling
 * point. The Console.CanUse prefix decides usability, and the Console.Use prefix opens a
 * standalone refuel minigame for the local Arsonist instead of the normal task. The
 * RefuelStage.Close prefix restores the Arsonist's douse count from ArsonistDouseCount when
 * KNAMGBIICAG is set on the closing stage.
 */
using HarmonyLib;
using UnityEngine;
using TownOfImpostors.Classes;
using TownOfImpostors.Composer;
using TownOfImpostors.Models;
using TownOfImpostors.Writers;
using TaskTypes = CBFIAGIGOFA;

namespace TownOfImpostors.Exporters
{
    public static class ConsolePatches
    {
        [HarmonyPatch(typeof(RefuelStage), nameof(RefuelStage.Close))]
        public static class RefuelStageClosePatch
        {
            /// <summary>
            /// When KNAMGBIICAG is set as the stage closes, the arsonist's _DousesLeft is reset to the
            /// ArsonistDouseCount setting.
            /// </summary>
            public static void Prefix(RefuelStage __instance)
            {
                // Only the client whose local player is the Arsonist changes its _DousesLeft.
                if (OptionTables.GetBoolFromReference(CustomOptionId.ArsonistMustRefuel) && PlayerControl.LocalPlayer.PlayerId.IsArsonist() && __instance.KNAMGBIICAG)
                    ArsonistRole._DousesLeft = OptionTables.GetValueFromReference(CustomOptionId.ArsonistDouseCount);
            }
        }

        [HarmonyPatch(typeof(Console), nameof(Console.Use))]
        public static class ConsoleUsePatch
        {
            /// <summary>
            /// Returning false skips the original Use, so the Arsonist does not start the normal
            /// fuel task at these three consoles. All other consoles and players fall through to
            /// the original.
            /// </summary>
            public static bool Prefix(Console __instance)
            {
                if (OptionTables.GetBoolFromReference(CustomOptionId.ArsonistMustRefuel) && PlayerControl.LocalPlayer.PlayerId.IsArsonist())
                    if (__instance.gameObject.name == "gasCanConsole" || __instance.gameObject.name == "panel_gascan" || __instance.gameObject.name == "task_gas")
                    {
                        // The FuelEngines task is searched for in ShipStatus.Instance.NormalTasks
                        // first, then in LongTasks, to serve as a template to copy.
                        NormalPlayerTask playerTask = null;
                        for (int i = 0; i < ShipStatus.Instance.NormalTasks.Count; i++)
                        {
                            if (ShipStatus.Instance.NormalTasks[i].TaskType == TaskTypes.FuelEngines)
                            {
                                playerTask = ShipStatus.Instance.NormalTasks[i];
                                break;
                            }
                        }

                        if (playerTask is null)
                        {
                            for (int i = 0; i < ShipStatus.Instance.LongTasks.Count; i++)
                            {
                                if (ShipStatus.Instance.LongTasks[i].TaskType == TaskTypes.FuelEngines)
                                {
                                    playerTask = ShipStatus.Instance.LongTasks[i];
                                    break;
                                }
                            }
                        }

                        // A copy of the template is made under the local player, passed 555u
                        // through GJAPPOMNAIO and the local player through IAIHFLJJGNN, then
                        // initialized. This gives the minigame a task object of its own instead of
                        // the ship's template.
                        NormalPlayerTask refuelTask = Object.Instantiate(playerTask, PlayerControl.LocalPlayer.transform);
                        refuelTask.Cast<PlayerTask>().GJAPPOMNAIO(555u);
                        refuelTask.Cast<PlayerTask>().IAIHFLJJGNN(PlayerControl.LocalPlayer);
                        refuelTask.Initialize();

                        var minigame = Object.Instantiate(refuelTask.Cast<PlayerTask>().GetMinigamePrefab());
                        minigame.transform.SetParent(Camera.main.transform, false);
                        // Parenting the minigame to Camera.main keeps it centred on the view.
                        minigame.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -50f);

                        minigame.Console = __instance;
                        minigame.Begin(refuelTask);
                        Object.Destroy(refuelTask.gameObject);
                        return false;
                    }
                
                return true;
            }
        }

        [HarmonyPatch(typeof(Console), nameof(Console.CanUse))]
        public static class ConsoleCanUsePatch
        {
            public static bool Prefix(Console __instance, [HarmonyArgument(0)] GameData.OFKOJOKOOAK playerInfo, [HarmonyArgument(1)] out bool canUse, [HarmonyArgument(2)] out bool couldUse)
            {
                // Out parameters must be assigned before any return, and starting both at false
                // makes every early false return report the console as unusable.
                canUse = couldUse = false;
                var player = playerInfo.GetPlayerControl();
                // For the Jester, no console is usable while JesterCanFixSabotages is off. With it
                // on, only consoles with AllowImpostor set continue to the original check.
                if (player.PlayerId.IsJester())
                {
                    if (!__instance.AllowImpostor && OptionTables.GetBoolFromReference(CustomOptionId.JesterCanFixSabotages))
                    {
                        couldUse = canUse = false;
                        return false;
                    }

                    if (!OptionTables.GetBoolFromReference(CustomOptionId.JesterCanFixSabotages))
                    {
                        couldUse = canUse = false;
                        return false;
                    }
                }

                if (player.PlayerId.IsArsonist())
                {
                    // With ArsonistMustRefuel on, the three gas-can consoles always report
                    // couldUse true, and canUse is true only within usableDistance of the player's
                    // true position. For example, with usableDistance 1, a distance of 1.2 gives
                    // couldUse true and canUse false.
                    if (OptionTables.GetBoolFromReference(CustomOptionId.ArsonistMustRefuel))
                            if (__instance.gameObject.name == "gasCanConsole" || __instance.gameObject.name == "panel_gascan" || __instance.gameObject.name == "task_gas")
                            {
                            float distance = float.MaxValue;
                            couldUse = true;
                            canUse = couldUse;
                            if (canUse)
                            {
                                distance = Vector2.Distance(playerInfo.GetPlayerControl().GetTruePosition(), __instance.transform.position);
                                canUse = canUse && distance <= __instance.usableDistance;
                            }
                            return false;
                        }

                    // Other consoles follow the same rule as for the Jester, using
                    // ArsonistCanFixSabotages instead.
                    if (!__instance.AllowImpostor && OptionTables.GetBoolFromReference(CustomOptionId.ArsonistCanFixSabotages))
                    {
                        couldUse = canUse = false;
                        return false;
                    }

                    if (!OptionTables.GetBoolFromReference(CustomOptionId.ArsonistCanFixSabotages))
                    {
                        couldUse = canUse = false;
                        return false;
                    }
                }

                // Any other player, and the cases let through above, get the game's own result.
                return true;
            }
        }
    }
}
