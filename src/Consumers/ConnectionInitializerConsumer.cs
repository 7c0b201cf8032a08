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
    /// <summary>
    /// Vent patches: body handling around the calls that log entering and leaving a vent, and the
    /// use check.
    /// </summary>
    public static class ConnectionInitializerConsumer
    {
        [HarmonyPatch(typeof(Vent), nameof(Vent.AFIBGDGMNEA))]
        public static class StateOrder
        {
            public static void Prefix(Vent __instance, [HarmonyArgument(0)] PlayerControl pc)
            {
                FilterInitializerConsumer.descriptorInitializer.LogMessage(pc.PlayerId + " entered vent");

                // Only the local player toggles attributeInitializer; StubOrder sets it back to
                // false.
                if (pc.PlayerId == PlayerControl.LocalPlayer.PlayerId) Classes.MerchantClass.attributeInitializer = true;

                // With CanVentWithBody off, a carried body is dropped before the player goes in.
                if (WorkerClass.GetBoolFromReference(TownOfImpostors.Writers.BaseInitializer.CanVentWithBody) == false)
                {
                    if (Classes.MerchantClass.wrapperInitializer.ContainsKey(pc.PlayerId) && Classes.MerchantClass.wrapperInitializer[pc.PlayerId].m_ValueOrder != null) Roles.IteratorParamRole.DropBody(pc.PlayerId);
                }
                else
                {
                    // With it on, the body stays attached but is hidden: animator off, first child
                    // and object deactivated.
                    if (Classes.MerchantClass.wrapperInitializer.ContainsKey(pc.PlayerId) && Classes.MerchantClass.wrapperInitializer[pc.PlayerId].m_ValueOrder != null)
                    {
                        Classes.MerchantClass.wrapperInitializer[pc.PlayerId].m_ValueOrder.GetComponent<Animator>().enabled = false;
                        Classes.MerchantClass.wrapperInitializer[pc.PlayerId].m_ValueOrder.transform.GetChild(0).gameObject.SetActive(false);
                        Classes.MerchantClass.wrapperInitializer[pc.PlayerId].m_ValueOrder.gameObject.SetActive(false);
                    }
                }
                
            }
        }

        [HarmonyPatch(typeof(Vent), nameof(Vent.NFFLCEOEGNF))]
        public static class StubOrder
        {
            public static void Postfix(Vent __instance, [HarmonyArgument(0)] PlayerControl pc)
            {
                // The vent is kept in a holder object so the lambda below can read it.
                var i_2cppstruct = new StubTaskStruct();
                i_2cppstruct.m_DefinitionTask = __instance;
                FilterInitializerConsumer.descriptorInitializer.LogMessage(pc.PlayerId + " exited vent");

                if (pc.PlayerId == PlayerControl.LocalPlayer.PlayerId) Classes.MerchantClass.attributeInitializer = false;

                // The else belongs to the inner if. Pet alpha is 0 while both the anonymous-comms
                // toggle and m_Model are set, otherwise 1. With no pet, both branches are skipped.
                if (pc.CurrentPet != null)
                    if (WorkerClass.GetBoolFromReference(TownOfImpostors.Writers.BaseInitializer.CommsSabotageAnonymous) && Properties.AuthenticationParserProperty.m_Model)
                    {
                        if (pc.CurrentPet.rend != null) pc.CurrentPet.rend.color = new Color(1, 1, 1, 0);
                        if (pc.CurrentPet.shadowRend != null) pc.CurrentPet.shadowRend.color = new Color(1, 1, 1, 0);
                    }
                    else
                    {
                        if (pc.CurrentPet.rend != null) pc.CurrentPet.rend.color = new Color(1, 1, 1, 1);
                        if (pc.CurrentPet.shadowRend != null) pc.CurrentPet.shadowRend.color = new Color(1, 1, 1, 1);
                    }

                if (WorkerClass.GetBoolFromReference(TownOfImpostors.Writers.BaseInitializer.CanVentWithBody))
                {
                    if (Classes.MerchantClass.wrapperInitializer.ContainsKey(pc.PlayerId) && Classes.MerchantClass.wrapperInitializer[pc.PlayerId].m_ValueOrder != null)
                    {
                        // The hidden body is shown again at the player's renderer position.
                        Classes.MerchantClass.wrapperInitializer[pc.PlayerId].m_ValueOrder.gameObject.SetActive(true);
                        Classes.MerchantClass.wrapperInitializer[pc.PlayerId].m_ValueOrder.transform.position = Composer.ListenerErrorComp.GetPlayerRenderer(pc).gameObject.transform.position;
                        // Id and body are read before DropBody so the same body can be dragged
                        // again afterwards.
                        byte body = Classes.MerchantClass.wrapperInitializer[pc.PlayerId]._TestOrder.PlayerId;
                        // First() throws InvalidOperationException when no Vent has this Id.
                        Vent ventBody = Object.FindObjectsOfType<Vent>().Where(x => x.Id == i_2cppstruct.m_DefinitionTask.Id).First();
                        DeadBody deadBody = Classes.MerchantClass.wrapperInitializer[pc.PlayerId].m_ValueOrder;

                        // Drop, move to the vent, reactivate, then drag again, so the body is
                        // picked up from the vent position.
                        Roles.IteratorParamRole.DropBody(pc.PlayerId);
                        deadBody.transform.position = ventBody.transform.position;
                        deadBody.gameObject.SetActive(true);
                        Roles.IteratorParamRole.DragBody(pc.PlayerId, body);
                    }
                }
            }

            private sealed class StubTaskStruct
            {
                public Vent m_DefinitionTask;
            }
        }

        [HarmonyPatch(typeof(Vent), nameof(Vent.CanUse))]
        public static class InterceptorOrder
        {
            /// <summary>
            /// Overrides CanUse only for a living plumber with player data; everyone else returns
            /// true and gets the original check. couldUse ignores distance, while canUse needs
            /// distance &lt;= UsableDistance. Example: distance 1.2 with UsableDistance 0.6 gives
            /// couldUse true, canUse false, __result 1.2.
            /// </summary>
            public static bool Prefix(Vent __instance, ref float __result, [HarmonyArgument(0)] GameData.OFKOJOKOOAK playerInfo, [HarmonyArgument(1)] out bool canUse, [HarmonyArgument(2)] out bool couldUse)
            {
                canUse = false;
                couldUse = false;
                float num = float.MaxValue;
                var playercontrol = Composer.ListenerErrorComp.GetPlayerControl(playerInfo);

                if (Classes.AttrClass.IsPlumber(playercontrol.PlayerId) && Composer.ListenerErrorComp.PlayerDataNotNull(playercontrol) && !Composer.ListenerErrorComp.IsDead(playercontrol))
                {
                    couldUse = true;
                    canUse = couldUse;
                    if (canUse)
                    {
                        num = Vector2.Distance(playercontrol.GetTruePosition(), __instance.transform.position);
                        canUse &= (num <= __instance.UsableDistance);
                    }
                    
                    __result = num;
                    return false;
                }

                return true;
            }
        }
    }
}
