using HarmonyLib;
using TownOfImpostors.Properties;
using TownOfImpostors.Composer;

using TownOfImpostors.Consumers;

using TownOfImpostors.Roles;
using TownOfImpostors.Writers;
using UnityEngine;



namespace TownOfImpostors.Exporters
{
    /// <summary>
    /// Drop-body button. It is enabled only when the local player has an entry in
    /// wrapperInitializer with a non-null m_ValueOrder, the reverse of the drag button's rule.
    /// </summary>
    public class RequestInitializer : PrinterPropertyWriter
    {
        public RequestInitializer(CodeInitializer category, HudManager hudManager, BaseInitializer cooldownReference,
            Shared.Reponse spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference,
            spriteName, positionOffset)
        { }

        public override void OnClickAction()
        {
            // The click does nothing unless CanUse passes and RateSingleton returns false.
            if (CanUse() && !RateSingleton()) IteratorParamRole.RpcDropBody(PlayerControl.LocalPlayer.PlayerId);
        }

        public override bool ButtonEnabled()
        {
            // DELIMITER_KW and DOCTOR each need their own drag-and-drop setting turned on. Every
            // other category passes this check.
            if (PlayerControl.LocalPlayer == null ||
                !((specificationInitializer != CodeInitializer.DELIMITER_KW ||
                   Classes.WorkerClass.GetBoolFromReference(BaseInitializer.DragAndDropAbility)) &&
                  (specificationInitializer != CodeInitializer.DOCTOR ||
                   Classes.WorkerClass.GetBoolFromReference(BaseInitializer.DoctorDragAndDrop)))) return false;
            // The button is disabled when the local player has no entry, or the entry's
            // m_ValueOrder is null.
            if (!Classes.MerchantClass.wrapperInitializer.ContainsKey(PlayerControl.LocalPlayer?.PlayerId ?? 0x23) || Classes.MerchantClass.wrapperInitializer.TryGetValue(PlayerControl.LocalPlayer?.PlayerId ?? 0x23, out Classes.MerchantClass.RecordOrderTask body) && body.m_ValueOrder == null)
                return false;

            return base.ButtonEnabled();
        }

        public override bool CanUse()
        {
            // The button is unusable inside a vent or while attributeInitializer is set.
            if (PlayerControl.LocalPlayer == null || !Classes.MerchantClass.wrapperInitializer.ContainsKey(PlayerControl.LocalPlayer?.PlayerId ?? 0x23) || PlayerControl.LocalPlayer.inVent ||
                Classes.MerchantClass.attributeInitializer)
                return false;
            // The indexer cannot throw here, because the ContainsKey check above already passed.
            if (Classes.MerchantClass.wrapperInitializer[PlayerControl.LocalPlayer.PlayerId]?.m_ValueOrder == null) return false;
            return base.CanUse();
        }
    }
}
