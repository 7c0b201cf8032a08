/*
 * Harmony patches on ShipStatus that raise game lifecycle events and change end-of-game and vision
 * rules. Start and OnDestroy raise GameEvents.onGameStart and onGameEnd. While
 * GameContinuesWithArsonist is on and ArsonistRole.m_Arsonist has data, is alive and is connected,
 * the IsGameOverDueToDeath prefix reports false, the PBKIGLMJEDH prefix holds back listed end
 * reasons until no other connected player lives, and the NBEBPPBCGLJ postfix returns before its
 * lover check. Otherwise that postfix sets up a lover win when three or fewer players are alive.
 * CalculateLightRadius is overridden during meetings and for a dead local player who is not
 * impostor.
 */
using HarmonyLib;
using TownOfImpostors.Writers;
using TownOfImpostors.Classes;
using TownOfImpostors.Tasks;
using TownOfImpostors.Properties;
using TownOfImpostors.Models;
using TownOfImpostors.Shared;
using TownOfImpostors.Composer;
using TownOfImpostors.Roles;

namespace TownOfImpostors.Shared {
    [HarmonyPatch]
    public static class ShipStatusPatches {
        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.Start))]
        public static class ShipStatusStartPatch {
            /// <summary>
            /// As a postfix, listeners run after the original Start has finished.
            /// </summary>
            public static void Postfix() => TownOfImpostors.Definitions.GameEvents.onGameStart.Invoke();
        }

        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.OnDestroy))]
        public static class ShipStatusOnDestroyPatch {
            /// <summary>
            /// As a prefix, listeners run before the original OnDestroy body.
            /// </summary>
            public static void Prefix() => TownOfImpostors.Definitions.GameEvents.onGameEnd.Invoke();
        }

        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.NBEBPPBCGLJ))]
        public static class ShipStatusCheckEndCriteriaPatch {
            public static void Postfix() {
                // An arsonist still in play ends the postfix early, so no lover win is set up.
                if (OptionTables.GetBoolFromReference(CustomOptionId.GameContinuesWithArsonist)
                && PlayerControlExtensions.PlayerDataNotNull(ArsonistRole.m_Arsonist)
                && !PlayerControlExtensions.IsDead(ArsonistRole.m_Arsonist)
                && !PlayerControlExtensions.IsDisconnected(ArsonistRole.m_Arsonist))
                {
                    return;
                }

                // Counts players with data who are connected and alive; e.g. 8 players with 4 dead
                // and 1 disconnected gives 3, which meets the limit.
                int aliveCount = 0;

                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                    if (PlayerControlExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[i])
                        && !PlayerControlExtensions.IsDisconnected(PlayerControl.AllPlayerControls[i])
                        && !PlayerControlExtensions.IsDead(PlayerControl.AllPlayerControls[i]))
                        aliveCount++;

                // m_ArsonistWon is set by the arsonist win paths, so once the arsonist has been marked, no
                // lover win is set up.
                if (aliveCount <= 3 && !ArsonistRole.m_ArsonistWon && LoverPair.m_LoversWin)
                    LoverPair.SetupLoverWin();
            }
        }

        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.PBKIGLMJEDH))]
        public static class ShipStatusRpcEndGamePatch {
            /// <summary>
            /// Returning false skips the original call; CheckWinConditions runs first on every call
            /// regardless.
            /// </summary>
            public static bool Prefix([HarmonyArgument(0)]   JBJHCLOILBF     endReason) {
                Helpers.CheckWinConditions();
                // Only end reasons 0, 2, 3, 5 and 6 are held back for a living arsonist; any other
                // reason goes ahead.
                if ((endReason == (JBJHCLOILBF)0 || endReason == (JBJHCLOILBF)3 || endReason == (JBJHCLOILBF)2 || endReason == (JBJHCLOILBF)6 || endReason == (JBJHCLOILBF)5)
                    && OptionTables.GetBoolFromReference(CustomOptionId.GameContinuesWithArsonist)
                    && PlayerControlExtensions.PlayerDataNotNull(ArsonistRole.m_Arsonist)
                    && !PlayerControlExtensions.IsDead(ArsonistRole.m_Arsonist)
                    && !PlayerControlExtensions.IsDisconnected(ArsonistRole.m_Arsonist)) {
                    // One living, connected player other than the arsonist cancels the end; e.g.
                    // the arsonist plus one other living player returns false.
                    for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) {
                        if (!RoleRegistry.IsArsonist(PlayerControl.AllPlayerControls[i].PlayerId) && !PlayerControlExtensions.IsDisconnected(PlayerControl.AllPlayerControls[i]) && !PlayerControlExtensions.IsDead(PlayerControl.AllPlayerControls[i])) {
                            return false;
                        }
                    }
                    // With everyone else gone, the arsonist is marked impostor and m_ArsonistWon is set
                    // before the original end goes ahead.
                    PlayerControlExtensions.SetImpostor(ArsonistRole.m_Arsonist, true);
                    ArsonistRole.m_ArsonistWon = true;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.IsGameOverDueToDeath))]
        public static class ShipStatusIsGameOverDueToDeathPatch {
            public static bool Prefix(ref bool __result) {
                Helpers.CheckWinConditions();
                if (OptionTables.GetBoolFromReference(CustomOptionId.GameContinuesWithArsonist)
                && PlayerControlExtensions.PlayerDataNotNull(ArsonistRole.m_Arsonist)
                && !PlayerControlExtensions.IsDead(ArsonistRole.m_Arsonist)
                && !PlayerControlExtensions.IsDisconnected(ArsonistRole.m_Arsonist))
                {
                    // Reporting false and skipping the original keeps the game running while the
                    // arsonist lives.
                    __result = false;
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.CalculateLightRadius))]
        public static class ShipStatusCalculateLightRadiusPatch {
            public static bool Prefix(ref float __result) {
                // During a meeting the radius is 0 and the original is skipped.
                if (MeetingHud.Instance != null) {
                    __result = 0f;
                    return false;
                }

                if (OptionTables.GetBoolFromReference(CustomOptionId.GhostsUseCrewmateVision)
                    && PlayerControlExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer)
                    && PlayerControlExtensions.IsDead(PlayerControl.LocalPlayer)
                    && !PlayerControlExtensions.IsImpostor(PlayerControl.LocalPlayer))   {
                    // With GhostsUseCrewmateVision on, a dead local player who is not impostor
                    // gets 5 times OJCJDCMDKKC instead of the game's own radius.
                    __result = 5f * PlayerControl.GameOptions.OJCJDCMDKKC;
                    return false;
                }

                // All other cases use the original calculation.
                return true;
            }
        }
    }
}
