using BepInEx.IL2CPP;
using HarmonyLib;
using Hazel;

using UnhollowerBaseLib;

using UnityEngine;

using TownOfImpostors.Composer;
using TownOfImpostors.Writers;
using TownOfImpostors.Gamemode;
using TownOfImpostors.Guis;

using TownOfImpostors.Definitions;
using TownOfImpostors.Roles;
using TownOfImpostors.Models;
using TownOfImpostors.Shared;

namespace TownOfImpostors.Classes
{
    /// <summary>
    /// Prefix for the kill button. Returning false skips the game's own PerformKill.
    /// </summary>
    [HarmonyPatch]
    public static class ProcClass
    {
        [HarmonyPatch(typeof(KillButtonManager), "PerformKill")]
        public static class ReaderInitializerConsumer
        {
            public static bool Prefix(Il2CppSystem.Reflection.MethodBase __originalMethod, KillButtonManager __instance)
            {
                // While cooling down, or with no kill button known, the original PerformKill
                // always runs.
                if (ListenerErrorComp.PlayerDataNotNull(PlayerControl.LocalPlayer) && ValueInitializer._MapInitializer?.KillButton != null &&
                    !ValueInitializer._MapInitializer.KillButton.isCoolingDown)
                {
                    // With friendly fire on and systemInitializer set, the RPC replaces the normal
                    // kill.
                    if (WorkerClass.GetBoolFromReference(BaseInitializer.ImpostorsCanKillEachOther) &&
                        ListenerErrorComp.IsImpostor(PlayerControl.LocalPlayer) && MockInitializer.systemInitializer != null)
                    {
                        IteratorParamRole.RpcImpostorFriendlyFire();
                        return false;
                    }
                    // Target ids of 200 or more take the decoy RPC. A missing target falls back to
                    // 0x23, which is below 200. The decoy RPC replaces the original PerformKill.
                    if (ListenerErrorComp.IsImpostor(PlayerControl.LocalPlayer) &&
                    ValueInitializer._MapInitializer?.KillButton != null &&
                    !ValueInitializer._MapInitializer.KillButton.isCoolingDown && (ValueInitializer._MapInitializer?.KillButton?.CurrentTarget?.PlayerId ?? 0x23) >= 200)
                    {
                        IteratorParamRole.RpcMurderDecoy(PlayerControl.LocalPlayer.PlayerId, ValueInitializer._MapInitializer.KillButton.CurrentTarget.PlayerId);
                        return false;
                    }

                    // When the sheriff's timer has run out, the original kill is always skipped,
                    // even when neither RPC is sent.
                    if (AttrClass.IsSheriff(PlayerControl.LocalPlayer.PlayerId) &&
                        Shared.Proc.SheriffKillTimer() <= 0f)
                    {
                        if ((ValueInitializer._MapInitializer?.KillButton?.CurrentTarget?.PlayerId ?? 0x23) >= 200)
                            IteratorParamRole.RpcMurderDecoy(PlayerControl.LocalPlayer.PlayerId, ValueInitializer._MapInitializer.KillButton.CurrentTarget.PlayerId);
                        else if (Shared.Proc.m_SingletonInitializer != null) IteratorParamRole.RpcSheriffKill();

                        return false;
                    }
                }

                // Every other case leaves the kill to the game.
                return true;
            }
        }
    }
}
