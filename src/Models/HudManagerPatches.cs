/*
 * Hooks the game's HUD so the mod can run its own per-frame work. On Start the postfix stores the
 * HUD instance, builds the custom sprites and then creates the custom buttons. On every Update it
 * counts down queued delayed actions and applies option-driven HUD changes: hiding the report
 * button, restoring the shadow quad for dead crewmates, and forcing chat visible. It then advances
 * the role and feature updates. For impostors and the sheriff it also picks kill targets each
 * frame, and it shares the friendly-fire target with PlayerControlPatches through a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Random = UnityEngine.Random;
using TownOfImpostors.Classes;
using TownOfImpostors.Composer;
using TownOfImpostors.Writers;
using TownOfImpostors.Properties;

using TownOfImpostors.Consumers;

using TownOfImpostors.Shared;

using TownOfImpostors.Tasks;

using TownOfImpostors.Structs;

namespace TownOfImpostors.Models
{
    [HarmonyPatch]
    public static class HudManagerPatches
    {
        /// <summary>
        /// Subtracts the frame time from every queued delay, then runs and removes each action
        /// whose delay has reached zero or below. For example, a 1.5 s delay at 0.5 s per frame
        /// fires on the third call. The keys are snapshotted first because entries are removed
        /// inside the loop, and an action queued by a callback is not counted down until the next
        /// call.
        /// </summary>
        public static void CheckDelayedActions()
        {
            var itemToIterate = m_DelayedActions.Keys.ToList();
            for (var i = 0; i < itemToIterate.Count; i++)
            {
                m_DelayedActions[itemToIterate[i]].m_Delay -= Time.deltaTime;
                if (m_DelayedActions[itemToIterate[i]].m_Delay <= 0)
                {
                    m_DelayedActions[itemToIterate[i]].m_Callback();
                    m_DelayedActions.Remove(itemToIterate[i]);
                }
            }
        }

        /// <summary>
        /// Returns null both when there is no closest player and when the closest one is farther
        /// than the kill distance setting.
        /// </summary>
        private static PlayerControl GetClosestPlayerInKillRange()
        {
            PlayerControl closest = Roles.Helpers.GetClosestPlayer(PlayerControl.LocalPlayer, true);
            return closest != null && Roles.Helpers.GetTrueDistBetweenPlayers(closest, PlayerControl.LocalPlayer) <= GameValues.GetKillDistanceSetting() ? closest : null;
        }

        /// <summary>
        /// Callbacks keyed by an int id, counted down once per HUD update by CheckDelayedActions.
        /// </summary>
        public static Dictionary<int, DelayedAction> m_DelayedActions =
            new Dictionary<int, DelayedAction>();

        /// <summary>
        /// Refreshed from the HUD each update while the local player's data exists.
        /// </summary>
        public static KillButtonManager _KillButton = null;

        /// <summary>
        /// Stays null until the HUD Start postfix has run.
        /// </summary>
        public static HudManager _HudManager = null;

        public class DelayedAction
        {
            /// <summary>
            /// Seconds left, in the same units as Time.deltaTime.
            /// </summary>
            public float m_Delay;
            public Action m_Callback;
        }

        [HarmonyPatch(typeof(HudManager), "Start")]
        public static class HudManagerStartPatch
        {
            public static void Postfix(HudManager __instance)
            {
                // Stored before sprites and buttons are built, and the sprites are generated
                // before the buttons are created.
                _HudManager = __instance;
                CustomSprites.GenerateCustomSprites();
                CustomButtonManager.CreateCustomButtons(__instance);
            }
        }

        [HarmonyPatch(typeof(HudManager), "Update")]
        public static class HudManagerUpdatePatch
        {
            public static void Postfix(HudManager __instance)
            {
                // The early return also guards the later reads of LocalPlayer.PlayerId.
                if (PlayerControl.LocalPlayer == null) return;
                CheckDelayedActions();
                Shared.InformantReveal.Update();
                DecoyManager.Update();
                // Checked every frame, so the report button stays hidden for as long as the option
                // is set.
                if(OptionTables.GetBoolFromReference(CustomOptionId.DisableBodyReporting))
                {
                    __instance.ReportButton.SetActive(false);
                    __instance.ReportButton.renderer.gameObject.SetActive(false);
                }
                // A dead non-impostor gets the shadow quad switched back on, and only while it is
                // currently inactive.
                if (OptionTables.GetBoolFromReference(CustomOptionId.GhostsUseCrewmateVision))
                    if (PlayerControlExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer) && !__instance.ShadowQuad.gameObject.activeSelf &&
                        PlayerControlExtensions.IsDead(PlayerControl.LocalPlayer) && !PlayerControlExtensions.IsImpostor(PlayerControl.LocalPlayer))
                        __instance.ShadowQuad.gameObject.SetActive(true);

                if (PlayerControl.LocalPlayer != null && RoleRegistry.IsArsonist(PlayerControl.LocalPlayer.PlayerId))
                    ArsonistRole.Update();

                // The sabotage state is refreshed before the anonymity update, so that update sees
                // this frame's state.
                if (OptionTables.GetBoolFromReference(CustomOptionId.CommsSabotageAnonymous))
                {
                    CommsAnonymity.CheckCommsSabotageActive();
                    CommsAnonymity.Update();
                }

                // && binds tighter than ||. Chat is forced visible for an impostor when impostor
                // comms is on, or for a lover regardless of options, and only when chat is not
                // already active.
                if ((PlayerControl.LocalPlayer != null && PlayerControlExtensions.IsImpostor(PlayerControl.LocalPlayer) &&
                     OptionTables.GetBoolFromReference(CustomOptionId.ImpostorComms) ||
                     RoleRegistry.IsLover(PlayerControl.LocalPlayer.PlayerId)) && !__instance.Chat.isActiveAndEnabled) __instance.Chat.SetVisible(true);

                CustomButtonManager.HudUpdate();

                DragBodyState.DragBodySearchUpdate();
                Configurations.DoctorRevive.RevivePluginUpdate();
                Definitions.DetectiveClues.DetectiveUpdate();

                if (PlayerControlExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer))
                {
                    _KillButton = __instance.KillButton;
                    // An impostor's kill button may also target a decoy, and with friendly fire the
                    // closest player in kill range when that player is an impostor.
                    if (_KillButton != null && PlayerControlExtensions.IsImpostor(PlayerControl.LocalPlayer))
                    {
                        DecoyManager.CheckDecoyTargets();
                        // Each frame the target is reset: the closest player in kill range when
                        // friendly fire is allowed, otherwise null.
                        PlayerControlPatches.friendlyFireTarget = OptionTables.GetBoolFromReference(CustomOptionId.ImpostorsCanKillEachOther) ? GetClosestPlayerInKillRange() : null;
                        // A non-impostor in range is dropped, so friendly fire can only target
                        // another impostor.
                        if (PlayerControlPatches.friendlyFireTarget != null && !PlayerControlExtensions.IsImpostor(PlayerControlPatches.friendlyFireTarget)) PlayerControlPatches.friendlyFireTarget = null;
                    }
                    if (_KillButton != null && RoleRegistry.IsSheriff(PlayerControl.LocalPlayer.PlayerId))
                    {
                        // The sheriff's kill button is shown with the shoot sprite, its target the
                        // closest living player within kill range.
                        Shared.SheriffKillState.CreateKillButtonSprite();
                        Shared.SheriffKillState.m_SheriffTarget = GetClosestPlayerInKillRange();
                        _KillButton.SetTarget(Shared.SheriffKillState.m_SheriffTarget);

                        // The cooldown display takes the timer from SheriffKillState, with the
                        // configured sheriff cooldown as its maximum.
                        _KillButton.SetCoolDown(Shared.SheriffKillState.SheriffKillTimer(),
                            OptionTables.GetValueFromReference(CustomOptionId.SheriffKillCooldown));

                        // Pressing Q goes through PerformKill, so the KillButtonPatches prefix decides
                        // what happens.
                        if (Input.GetKeyDown(KeyCode.Q)) _KillButton.PerformKill();
                    }
                }
            }
        }
    }
}
