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

using TownOfImpostors.Guis;
using TownOfImpostors.Shared;

using TownOfImpostors.Tasks;

using TownOfImpostors.Structs;

namespace TownOfImpostors.Models
{
    /// <summary>
    /// HUD patches. This class holds the delayed-action queue and references to the HudManager and
    /// its kill button.
    /// </summary>
    [HarmonyPatch]
    public static class ValueInitializer
    {
        /// <summary>
        /// Counts each entry down by frame time and runs it once it reaches zero or less. A 1 s
        /// delay at 60 fps fires after about 60 frames. The keys are copied first so removing
        /// entries inside the loop is allowed.
        /// </summary>
        public static void CheckDelayedActions()
        {
            var itemToIterate = m_ParameterInitializer.Keys.ToList();
            for (var i = 0; i < itemToIterate.Count; i++)
            {
                m_ParameterInitializer[itemToIterate[i]].m_MessageOrder -= Time.deltaTime;
                if (m_ParameterInitializer[itemToIterate[i]].m_MessageOrder <= 0)
                {
                    // The action runs before removal. If it throws, the entry stays and runs again
                    // next frame.
                    m_ParameterInitializer[itemToIterate[i]].m_CustomerOrder();
                    m_ParameterInitializer.Remove(itemToIterate[i]);
                }
            }
        }

        private static PlayerControl GetClosestPlayerInKillRange()
        {
            PlayerControl closest = Roles.MessageParamRole.GetClosestPlayer(PlayerControl.LocalPlayer, true);
            return closest != null && Roles.MessageParamRole.GetTrueDistBetweenPlayers(closest, PlayerControl.LocalPlayer) <= SingletonInitializerClass.GetKillDistanceSetting() ? closest : null;
        }

        public static Dictionary<int, IteratorOrder> m_ParameterInitializer =
            new Dictionary<int, IteratorOrder>();

        public static KillButtonManager _MappingInitializer = null;

        public static HudManager _MapInitializer = null;

        public class IteratorOrder
        {
            public float m_MessageOrder;
            public Action m_CustomerOrder;
        }

        [HarmonyPatch(typeof(HudManager), "Start")]
        public static class PageOrder
        {
            public static void Postfix(HudManager __instance)
            {
                // This is kept for the kill-button prefix, which reads KillButton from it.
                _MapInitializer = __instance;
                ParserTokenModel.GenerateCustomSprites();
                ServerInitializer.CreateCustomButtons(__instance);
            }
        }

        [HarmonyPatch(typeof(HudManager), "Update")]
        public static class SystemInitializerConsumer
        {
            public static void Postfix(HudManager __instance)
            {
                // With no local player nothing below runs, and delayed actions do not count down.
                if (PlayerControl.LocalPlayer == null) return;
                CheckDelayedActions();
                Shared.System.Update();
                FieldOrderTask.Update();
                if(WorkerClass.GetBoolFromReference(BaseInitializer.DisableBodyReporting))
                {
                    // The report button is hidden again every frame while the setting is on.
                    __instance.ReportButton.SetActive(false);
                    __instance.ReportButton.renderer.gameObject.SetActive(false);
                }
                // Dead non-impostors get the shadow quad switched back on, giving them crewmate
                // vision.
                if (WorkerClass.GetBoolFromReference(BaseInitializer.GhostsUseCrewmateVision))
                    if (ListenerErrorComp.PlayerDataNotNull(PlayerControl.LocalPlayer) && !__instance.ShadowQuad.gameObject.activeSelf &&
                        ListenerErrorComp.IsDead(PlayerControl.LocalPlayer) && !ListenerErrorComp.IsImpostor(PlayerControl.LocalPlayer))
                        __instance.ShadowQuad.gameObject.SetActive(true);

                if (PlayerControl.LocalPlayer != null && AttrClass.IsArsonist(PlayerControl.LocalPlayer.PlayerId))
                    PropertyTokenModel.Update();

                if (WorkerClass.GetBoolFromReference(BaseInitializer.CommsSabotageAnonymous))
                {
                    AuthenticationParserProperty.CheckCommsSabotageActive();
                    AuthenticationParserProperty.Update();
                }

                // && binds tighter than ||, so this reads as (impostor with ImpostorComms, or
                // lover) and chat not active.
                if ((PlayerControl.LocalPlayer != null && ListenerErrorComp.IsImpostor(PlayerControl.LocalPlayer) &&
                     WorkerClass.GetBoolFromReference(BaseInitializer.ImpostorComms) ||
                     AttrClass.IsLover(PlayerControl.LocalPlayer.PlayerId)) && !__instance.Chat.isActiveAndEnabled) __instance.Chat.SetVisible(true);

                ServerInitializer.HudUpdate();

                MerchantClass.DragBodySearchUpdate();
                Configurations.TaskInitializer.RevivePluginUpdate();
                Definitions.StructTokenDef.DetectiveUpdate();

                if (ListenerErrorComp.PlayerDataNotNull(PlayerControl.LocalPlayer))
                {
                    _MappingInitializer = __instance.KillButton;
                    // An impostor's kill button may also target a decoy, and with friendly fire the
                    // closest player in kill range when that player is an impostor.
                    if (_MappingInitializer != null && ListenerErrorComp.IsImpostor(PlayerControl.LocalPlayer))
                    {
                        FieldOrderTask.CheckDecoyTargets();
                        MockInitializer.systemInitializer = WorkerClass.GetBoolFromReference(BaseInitializer.ImpostorsCanKillEachOther) ? GetClosestPlayerInKillRange() : null;
                        if (MockInitializer.systemInitializer != null && !ListenerErrorComp.IsImpostor(MockInitializer.systemInitializer)) MockInitializer.systemInitializer = null;
                    }
                    if (_MappingInitializer != null && AttrClass.IsSheriff(PlayerControl.LocalPlayer.PlayerId))
                    {
                        // The sheriff's kill button is shown with the shoot sprite, its target the
                        // closest living player within kill range.
                        Shared.Proc.CreateKillButtonSprite();
                        Shared.Proc.m_SingletonInitializer = GetClosestPlayerInKillRange();
                        _MappingInitializer.SetTarget(Shared.Proc.m_SingletonInitializer);

                        // The sheriff's cooldown shows the remaining timer against the configured
                        // maximum.
                        _MappingInitializer.SetCoolDown(Shared.Proc.SheriffKillTimer(),
                            (float)WorkerClass.GetValueFromReference(BaseInitializer.SheriffKillCooldown));

                        // Pressing Q goes through PerformKill, so the ProcClass prefix decides
                        // what happens.
                        if (Input.GetKeyDown(KeyCode.Q)) _MappingInitializer.PerformKill();
                    }
                }
            }
        }
    }
}
