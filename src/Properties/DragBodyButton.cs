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
    /// m_Body is null, so it is never enabled together with the drop button.
    /// </summary>
    public class DragBodyButton : CustomButton
    {
        public DragBodyButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference,
            Shared.SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName,
            positionOffset)
        { }

        public override void OnClickAction()
        {
            // The target comes from m_DragCandidate. When CanUse passes, that value is
            // non-null.
            if (CanUse() && !IsOnCooldown()) RpcHandler.RpcDragBody(PlayerControl.LocalPlayer.PlayerId, DragBodyState.m_DragCandidate.ParentId);
        }

        public override bool ButtonEnabled()
        {
            // This is the same category gating the drop button uses.
            if (PlayerControl.LocalPlayer == null || !((buttonCategory != ButtonCategory.Impostors || Classes.OptionTables.GetBoolFromReference(CustomOptionId.DragAndDropAbility)) &&
                (buttonCategory != ButtonCategory.Doctors || Classes.OptionTables.GetBoolFromReference(CustomOptionId.DoctorDragAndDrop))))
                return false;
            if (Classes.DragBodyState.draggedBodies.ContainsKey(PlayerControl.LocalPlayer?.PlayerId ?? 0x23))
            {
                // An entry with a non-null m_Body hides this button so that only the drop
                // button applies.
                if (Classes.DragBodyState.draggedBodies.TryGetValue(PlayerControl.LocalPlayer?.PlayerId ?? 0x23, out Classes.DragBodyState.DragInfo dragInfo) && dragInfo.m_Body != null)
                    return false;
            }

            return base.ButtonEnabled();
        }

        public override bool CanUse()
        {
            if (PlayerControl.LocalPlayer == null || PlayerControl.LocalPlayer.inVent || Classes.DragBodyState.localPlayerInVent)
                return false;
            // A doctor cannot drag while DoctorRevive._IsReviving is set.
            if (buttonCategory == ButtonCategory.Doctors && Configurations.DoctorRevive._IsReviving) return false;
            if (Classes.DragBodyState.m_DragCandidate != null)
            {
                // This is the distance between local positions, with a cap of 0.75 units. A body
                // 0.6 units away can be dragged; one 0.8 units away cannot.
                var distance = Vector2.Distance(Classes.DragBodyState.m_DragCandidate.transform.localPosition, PlayerControl.LocalPlayer.transform.localPosition);
                if (distance > 0.75f) return false;

                return base.CanUse();
            }

            // With no candidate body in m_DragCandidate, dragging is never possible.
            return false;
        }
    }
}
