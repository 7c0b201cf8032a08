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
    /// <summary>
    /// Patches on ShipStatus that reset per-match state and change the end-of-game rules for the
    /// arsonist and the lovers.
    /// </summary>
    [HarmonyPatch]
    public static class CreatorInitializer {
        /// <summary>
        /// Runs after the original Start, so the match's players are in place when the start
        /// handlers scan them.
        /// </summary>
        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.Start))]
        public static class FactoryMethodExporter {
            public static void Postfix() => TownOfImpostors.Definitions.Event.tests.Invoke();
        }

        /// <summary>
        /// A prefix, so the end handlers clear state before the original teardown runs.
        /// </summary>
        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.OnDestroy))]
        public static class ConsumerParamRole {
            public static void Prefix() => TownOfImpostors.Definitions.Event.utils.Invoke();
        }

        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.NBEBPPBCGLJ))]
        public static class MethodTask {
            public static void Postfix() {
                // While the arsonist option is on and the arsonist is alive and connected, the
                // lover check is skipped entirely.
                if (WorkerClass.GetBoolFromReference(BaseInitializer.GameContinuesWithArsonist)
                && ListenerErrorComp.PlayerDataNotNull(PropertyTokenModel.m_Queue)
                && !ListenerErrorComp.IsDead(PropertyTokenModel.m_Queue)
                && !ListenerErrorComp.IsDisconnected(PropertyTokenModel.m_Queue))
                {
                    return;
                }

                // Counts players with data who are neither dead nor disconnected. Five players
                // with one dead and one disconnected gives 3, which is enough to trigger.
                int aliveCount = 0;

                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                    if (ListenerErrorComp.PlayerDataNotNull(PlayerControl.AllPlayerControls[i])
                        && !ListenerErrorComp.IsDisconnected(PlayerControl.AllPlayerControls[i])
                        && !ListenerErrorComp.IsDead(PlayerControl.AllPlayerControls[i]))
                        aliveCount++;

                // m_Reg is set by the arsonist win paths, so once the arsonist has been marked, no
                // lover win is set up.
                if (aliveCount <= 3 && !PropertyTokenModel.m_Reg && QueueParserProperty.m_Visitor)
                    QueueParserProperty.SetupLoverWin();
            }
        }

        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.PBKIGLMJEDH))]
        public static class ErrorTask {
            /// <summary>
            /// Returning false skips the original call and holds the game open.
            /// </summary>
            public static bool Prefix([HarmonyArgument(0)]   JBJHCLOILBF     endReason) {
                MessageParamRole.CheckWinConditions();
                // Only end reasons 0, 2, 3, 5 and 6 are intercepted; any other reason passes
                // straight through.
                if ((endReason == (JBJHCLOILBF)0 || endReason == (JBJHCLOILBF)3 || endReason == (JBJHCLOILBF)2 || endReason == (JBJHCLOILBF)6 || endReason == (JBJHCLOILBF)5)
                    && WorkerClass.GetBoolFromReference(BaseInitializer.GameContinuesWithArsonist)
                    && ListenerErrorComp.PlayerDataNotNull(PropertyTokenModel.m_Queue)
                    && !ListenerErrorComp.IsDead(PropertyTokenModel.m_Queue)
                    && !ListenerErrorComp.IsDisconnected(PropertyTokenModel.m_Queue)) {
                    // A single living, connected non-arsonist is enough to block the end.
                    for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) {
                        if (!AttrClass.IsArsonist(PlayerControl.AllPlayerControls[i].PlayerId) && !ListenerErrorComp.IsDisconnected(PlayerControl.AllPlayerControls[i]) && !ListenerErrorComp.IsDead(PlayerControl.AllPlayerControls[i])) {
                            return false;
                        }
                    }
                    // With everyone else gone, the arsonist is marked impostor and m_Reg is set
                    // before the original end goes ahead.
                    ListenerErrorComp.SetImpostor(PropertyTokenModel.m_Queue, true);
                    PropertyTokenModel.m_Reg = true;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.IsGameOverDueToDeath))]
        public static class ThreadRegistryList {
            /// <summary>
            /// Forces a false result, so deaths alone cannot end the match while the arsonist still
            /// stands.
            /// </summary>
            public static bool Prefix(ref bool __result) {
                MessageParamRole.CheckWinConditions();
                if (WorkerClass.GetBoolFromReference(BaseInitializer.GameContinuesWithArsonist)
                && ListenerErrorComp.PlayerDataNotNull(PropertyTokenModel.m_Queue)
                && !ListenerErrorComp.IsDead(PropertyTokenModel.m_Queue)
                && !ListenerErrorComp.IsDisconnected(PropertyTokenModel.m_Queue))
                {
                    __result = false;
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.CalculateLightRadius))]
        public static class TokenTask {
            public static bool Prefix(ref float __result) {
                // No vision at all while a meeting is open.
                if (MeetingHud.Instance != null) {
                    __result = 0f;
                    return false;
                }

                // Dead non-impostors get a fixed radius instead of the original calculation. With
                // OJCJDCMDKKC at 0.5 the radius is 2.5.
                if (WorkerClass.GetBoolFromReference(BaseInitializer.GhostsUseCrewmateVision)
                    && ListenerErrorComp.PlayerDataNotNull(PlayerControl.LocalPlayer)
                    && ListenerErrorComp.IsDead(PlayerControl.LocalPlayer)
                    && !ListenerErrorComp.IsImpostor(PlayerControl.LocalPlayer))   {
                    __result = 5f * PlayerControl.GameOptions.OJCJDCMDKKC;
                    return false;
                }

                return true;
            }
        }
    }
}
