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
    /// draggedBodies with a non-null m_Body, the reverse of the drag button's rule.
    /// </summary>
    public class DropBodyButton : CustomButton
    {
        public DropBodyButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference,
            Shared.SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference,
            spriteName, positionOffset)
        { }

        public override void OnClickAction()
        {
            // The click does nothing unless CanUse passes and RateSingleton returns false.
            if (CanUse() && !IsOnCooldown()) RpcHandler.RpcDropBody(PlayerControl.LocalPlayer.PlayerId);
        }

        public override bool ButtonEnabled()
        {
            // Impostors and Doctors each need their own drag-and-drop setting turned on. Every
            // other category passes this check.
            if (PlayerControl.LocalPlayer == null ||
                !((buttonCategory != ButtonCategory.Impostors ||
                   Classes.OptionTables.GetBoolFromReference(CustomOptionId.DragAndDropAbility)) &&
                  (buttonCategory != ButtonCategory.Doctors ||
                   Classes.OptionTables.GetBoolFromReference(CustomOptionId.DoctorDragAndDrop)))) return false;
            // The button is disabled when the local player has no entry, or the entry's
            // m_Body is null.
            if (!Classes.DragBodyState.draggedBodies.ContainsKey(PlayerControl.LocalPlayer?.PlayerId ?? 0x23) || Classes.DragBodyState.draggedBodies.TryGetValue(PlayerControl.LocalPlayer?.PlayerId ?? 0x23, out Classes.DragBodyState.DragInfo dragInfo) && dragInfo.m_Body == null)
                return false;

            return base.ButtonEnabled();
        }

        public override bool CanUse()
        {
            // The button is unusable inside a vent or while localPlayerInVent is set.
            if (PlayerControl.LocalPlayer == null || !Classes.DragBodyState.draggedBodies.ContainsKey(PlayerControl.LocalPlayer?.PlayerId ?? 0x23) || PlayerControl.LocalPlayer.inVent ||
                Classes.DragBodyState.localPlayerInVent)
                return false;
            // The indexer cannot throw here, because the ContainsKey check above already passed.
            if (Classes.DragBodyState.draggedBodies[PlayerControl.LocalPlayer.PlayerId]?.m_Body == null) return false;
            return base.CanUse();
        }
    }
}
