using System;
using HarmonyLib;
using UnhollowerBaseLib;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

using BepInEx.IL2CPP.Utils;

using TownOfImpostors.Composer;

using TownOfImpostors.Configurations;

using TownOfImpostors.Classes;
using TownOfImpostors.Consumers;
using TownOfImpostors.Exporters;
using TownOfImpostors.Roles;
using TownOfImpostors.Shared;

using TownOfImpostors.Writers;

using TownOfImpostors.Structs;



namespace TownOfImpostors.Properties
{
    /// <summary>
    /// Drag-body button. It is enabled only when the local player has no entry, or the entry's
    /// m_ValueOrder is null, so it is never enabled together with the drop button.
    /// </summary>
    public class CollectionParserProperty : PrinterPropertyWriter
    {
        public CollectionParserProperty(CodeInitializer category, HudManager hudManager, BaseInitializer cooldownReference,
            Shared.Reponse spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName,
            positionOffset)
        { }

        public override void OnClickAction()
        {
            // The target comes from m_DefinitionInitializer. When CanUse passes, that value is
            // non-null.
            if (CanUse() && !RateSingleton()) IteratorParamRole.RpcDragBody(PlayerControl.LocalPlayer.PlayerId, MerchantClass.m_DefinitionInitializer.ParentId);
        }

        public override bool ButtonEnabled()
        {
            // This is the same category gating the drop button uses.
            if (PlayerControl.LocalPlayer == null || !((specificationInitializer != CodeInitializer.DELIMITER_KW || Classes.WorkerClass.GetBoolFromReference(BaseInitializer.DragAndDropAbility)) &&
                (specificationInitializer != CodeInitializer.DOCTOR || Classes.WorkerClass.GetBoolFromReference(BaseInitializer.DoctorDragAndDrop))))
                return false;
            if (Classes.MerchantClass.wrapperInitializer.ContainsKey(PlayerControl.LocalPlayer?.PlayerId ?? 0x23))
            {
                // An entry with a non-null m_ValueOrder hides this button so that only the drop
                // button applies.
                if (Classes.MerchantClass.wrapperInitializer.TryGetValue(PlayerControl.LocalPlayer?.PlayerId ?? 0x23, out Classes.MerchantClass.RecordOrderTask body) && body.m_ValueOrder != null)
                    return false;
            }

            return base.ButtonEnabled();
        }

        public override bool CanUse()
        {
            if (PlayerControl.LocalPlayer == null || PlayerControl.LocalPlayer.inVent || Classes.MerchantClass.attributeInitializer)
                return false;
            // A doctor cannot drag while TaskInitializer._ErrorInitializer is set.
            if (specificationInitializer == CodeInitializer.DOCTOR && Configurations.TaskInitializer._ErrorInitializer) return false;
            if (Classes.MerchantClass.m_DefinitionInitializer != null)
            {
                // This is the distance between local positions, with a cap of 0.75 units. A body
                // 0.6 units away can be dragged; one 0.8 units away cannot.
                var magnitude = Vector2.Distance(Classes.MerchantClass.m_DefinitionInitializer.transform.localPosition, PlayerControl.LocalPlayer.transform.localPosition);
                if (magnitude > 0.75f) return false;

                return base.CanUse();
            }

            // With no candidate body in m_DefinitionInitializer, dragging is never possible.
            return false;
        }
    }
}
