/*
 * Harmony patches on the game's vent type that carry dragged bodies through vents and let the
 * plumber use vents. The enter prefix and the exit postfix both key on
 * DragBodyState.draggedBodies. On entry a carried body is dropped or, when CanVentWithBody is on,
 * hidden. On exit the hidden body is shown again and placed at the vent the player came out of.
 * Both patches set and clear localPlayerInVent for the local player, which button code reads to
 * block actions while venting. A CanUse prefix replaces the game's vent check for living plumbers.
 */
using System;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Hazel;

using TownOfImpostors.Classes;
using TownOfImpostors.Properties;

using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

namespace TownOfImpostors.Consumers
{
    public static class VentPatches
    {
        [HarmonyPatch(typeof(Vent), nameof(Vent.AFIBGDGMNEA))]
        public static class VentEnterVentPatch
        {
            public static void Prefix(Vent __instance, [HarmonyArgument(0)] PlayerControl pc)
            {
                PluginLog.logger.LogMessage(pc.PlayerId + " entered vent");

                // Only the local player toggles localPlayerInVent; VentExitVentPatch sets it back to
                // false.
                if (pc.PlayerId == PlayerControl.LocalPlayer.PlayerId) Classes.DragBodyState.localPlayerInVent = true;

                // With CanVentWithBody off, a carried body is dropped before the player goes in.
                // The local DropBody is called here, not RpcDropBody.
                if (OptionTables.GetBoolFromReference(TownOfImpostors.Writers.CustomOptionId.CanVentWithBody) == false)
                {
                    if (Classes.DragBodyState.draggedBodies.ContainsKey(pc.PlayerId) && Classes.DragBodyState.draggedBodies[pc.PlayerId].m_Body != null) Roles.RpcHandler.DropBody(pc.PlayerId);
                }
                else
                {
                    if (Classes.DragBodyState.draggedBodies.ContainsKey(pc.PlayerId) && Classes.DragBodyState.draggedBodies[pc.PlayerId].m_Body != null)
                    {
                        // With the option on, the body is hidden rather than dropped. Its animator
                        // and first child are turned off and its object is deactivated, while the
                        // draggedBodies entry is kept for the exit patch.
                        Classes.DragBodyState.draggedBodies[pc.PlayerId].m_Body.GetComponent<Animator>().enabled = false;
                        Classes.DragBodyState.draggedBodies[pc.PlayerId].m_Body.transform.GetChild(0).gameObject.SetActive(false);
                        Classes.DragBodyState.draggedBodies[pc.PlayerId].m_Body.gameObject.SetActive(false);
                    }
                }
                
            }
        }

        [HarmonyPatch(typeof(Vent), nameof(Vent.NFFLCEOEGNF))]
        public static class VentExitVentPatch
        {
            public static void Postfix(Vent __instance, [HarmonyArgument(0)] PlayerControl pc)
            {
                var ventHolder = new VentHolder();
                ventHolder.m_Vent = __instance;
                PluginLog.logger.LogMessage(pc.PlayerId + " exited vent");

                if (pc.PlayerId == PlayerControl.LocalPlayer.PlayerId) Classes.DragBodyState.localPlayerInVent = false;

                // The else belongs to the inner if. Pet alpha is 0 while both the anonymous-comms
                // toggle and m_CommsSabotaged are set, otherwise 1. With no pet, both branches are skipped.
                if (pc.CurrentPet != null)
                    if (OptionTables.GetBoolFromReference(TownOfImpostors.Writers.CustomOptionId.CommsSabotageAnonymous) && Properties.CommsAnonymity.m_CommsSabotaged)
                    {
                        if (pc.CurrentPet.rend != null) pc.CurrentPet.rend.color = new Color(1, 1, 1, 0);
                        if (pc.CurrentPet.shadowRend != null) pc.CurrentPet.shadowRend.color = new Color(1, 1, 1, 0);
                    }
                    else
                    {
                        if (pc.CurrentPet.rend != null) pc.CurrentPet.rend.color = new Color(1, 1, 1, 1);
                        if (pc.CurrentPet.shadowRend != null) pc.CurrentPet.shadowRend.color = new Color(1, 1, 1, 1);
                    }

                if (OptionTables.GetBoolFromReference(TownOfImpostors.Writers.CustomOptionId.CanVentWithBody))
                {
                    if (Classes.DragBodyState.draggedBodies.ContainsKey(pc.PlayerId) && Classes.DragBodyState.draggedBodies[pc.PlayerId].m_Body != null)
                    {
                        // The body is shown again at the player's renderer position. It is then
                        // dropped, moved onto the exit vent and picked up again by DragBody with
                        // the same dead player id.
                        Classes.DragBodyState.draggedBodies[pc.PlayerId].m_Body.gameObject.SetActive(true);
                        Classes.DragBodyState.draggedBodies[pc.PlayerId].m_Body.transform.position = Composer.PlayerControlExtensions.GetPlayerRenderer(pc).gameObject.transform.position;
                        // The dead player's id and the body are captured first because both are
                        // reused after DropBody.
                        byte deadPlayerId = Classes.DragBodyState.draggedBodies[pc.PlayerId]._DeadPlayer.PlayerId;
                        // The exit vent is found among all scene vents by the Id of __instance.
                        // First throws if no vent matches.
                        Vent exitVent = Object.FindObjectsOfType<Vent>().Where(x => x.Id == ventHolder.m_Vent.Id).First();
                        DeadBody deadBody = Classes.DragBodyState.draggedBodies[pc.PlayerId].m_Body;

                        Roles.RpcHandler.DropBody(pc.PlayerId);
                        deadBody.transform.position = exitVent.transform.position;
                        deadBody.gameObject.SetActive(true);
                        Roles.RpcHandler.DragBody(pc.PlayerId, deadPlayerId);
                    }
                }
            }

            /// <summary>
            /// Wraps the vent so the Where lambda above reads it through this object.
            /// </summary>
            private sealed class VentHolder
            {
                public Vent m_Vent;
            }
        }

        [HarmonyPatch(typeof(Vent), nameof(Vent.CanUse))]
        public static class VentCanUsePatch
        {
            public static bool Prefix(Vent __instance, ref float __result, [HarmonyArgument(0)] GameData.OFKOJOKOOAK playerInfo, [HarmonyArgument(1)] out bool canUse, [HarmonyArgument(2)] out bool couldUse)
            {
                // Out parameters must be set before any return. For players who are not a living
                // plumber, the prefix returns true and the game's own CanUse computes them.
                canUse = false;
                couldUse = false;
                float distance = float.MaxValue;
                var playercontrol = Composer.PlayerControlExtensions.GetPlayerControl(playerInfo);

                // A living plumber with non-null data may use any vent. couldUse is true, and
                // canUse holds only within UsableDistance: for example, a distance of 0.8 with
                // UsableDistance 1.0 gives true, while 1.2 gives false. The distance becomes the
                // result, and false skips the game's check.
                if (Classes.RoleRegistry.IsPlumber(playercontrol.PlayerId) && Composer.PlayerControlExtensions.PlayerDataNotNull(playercontrol) && !Composer.PlayerControlExtensions.IsDead(playercontrol))
                {
                    couldUse = true;
                    canUse = couldUse;
                    if (canUse)
                    {
                        distance = Vector2.Distance(playercontrol.GetTruePosition(), __instance.transform.position);
                        canUse &= (distance <= __instance.UsableDistance);
                    }
                    
                    __result = distance;
                    return false;
                }

                return true;
            }
        }
    }
}
