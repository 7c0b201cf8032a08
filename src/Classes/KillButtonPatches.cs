/*
 * Intercepts the kill button's PerformKill on the local client and can replace the game's kill
 * with a mod RPC. Friendly fire is checked first, then impostor kills on decoys, then the
 * sheriff's kill. The first branch that matches sends its RPC and stops the original method.
 */
using BepInEx.IL2CPP;
using HarmonyLib;
using Hazel;

using UnhollowerBaseLib;

using UnityEngine;

using TownOfImpostors.Composer;
using TownOfImpostors.Writers;

using TownOfImpostors.Definitions;
using TownOfImpostors.Roles;
using TownOfImpostors.Models;
using TownOfImpostors.Shared;

namespace TownOfImpostors.Classes
{
    [HarmonyPatch]
    public static class KillButtonPatches
    {
        [HarmonyPatch(typeof(KillButtonManager), "PerformKill")]
        public static class KillButtonManagerPerformKillPatch
        {
            /// <summary>
            /// Returning false skips the game's PerformKill, and returning true lets it run. Every
            /// branch needs the local player's data, a HUD kill button and a finished cooldown.
            /// </summary>
            public static bool Prefix(Il2CppSystem.Reflection.MethodBase __originalMethod, KillButtonManager __instance)
            {
                if (PlayerControlExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer) && HudManagerPatches._HudManager?.KillButton != null &&
                    !HudManagerPatches._HudManager.KillButton.isCoolingDown)
                {
                    // With friendly fire on and friendlyFireTarget set, the RPC replaces the normal
                    // kill.
                    if (OptionTables.GetBoolFromReference(CustomOptionId.ImpostorsCanKillEachOther) &&
                        PlayerControlExtensions.IsImpostor(PlayerControl.LocalPlayer) && PlayerControlPatches.friendlyFireTarget != null)
                    {
                        RpcHandler.RpcImpostorFriendlyFire();
                        return false;
                    }
                    // Target ids of DecoyManager.m_DecoyIdOffset (200) or more take the decoy RPC. A
                    // missing target falls back to 0x23, which is below 200. The decoy RPC replaces
                    // the original PerformKill.
                    if (PlayerControlExtensions.IsImpostor(PlayerControl.LocalPlayer) &&
                    HudManagerPatches._HudManager?.KillButton != null &&
                    !HudManagerPatches._HudManager.KillButton.isCoolingDown && (HudManagerPatches._HudManager?.KillButton?.CurrentTarget?.PlayerId ?? 0x23) >= Tasks.DecoyManager.m_DecoyIdOffset)
                    {
                        RpcHandler.RpcMurderDecoy(PlayerControl.LocalPlayer.PlayerId, HudManagerPatches._HudManager.KillButton.CurrentTarget.PlayerId);
                        return false;
                    }

                    // This branch applies only after the sheriff timer has reached zero. It
                    // repeats the decoy check so a sheriff can hit decoys, and otherwise uses the
                    // stored sheriff target.
                    if (RoleRegistry.IsSheriff(PlayerControl.LocalPlayer.PlayerId) &&
                        Shared.SheriffKillState.SheriffKillTimer() <= 0f)
                    {
                        if ((HudManagerPatches._HudManager?.KillButton?.CurrentTarget?.PlayerId ?? 0x23) >= Tasks.DecoyManager.m_DecoyIdOffset)
                            RpcHandler.RpcMurderDecoy(PlayerControl.LocalPlayer.PlayerId, HudManagerPatches._HudManager.KillButton.CurrentTarget.PlayerId);
                        else if (Shared.SheriffKillState.m_SheriffTarget != null) RpcHandler.RpcSheriffKill();

                        // This returns false even when no sheriff target is stored, so a sheriff
                        // whose timer has expired never falls through to the game's own kill.
                        return false;
                    }
                }

                // Control reaches this line when no branch applied, for example a sheriff with
                // time left or a player who is neither impostor nor sheriff.
                return true;
            }
        }
    }
}
