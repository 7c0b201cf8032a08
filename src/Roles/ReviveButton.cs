/*
 * A HUD button that starts reviving DoctorRevive._ReviveTarget. It can be used only when
 * DoctorRevive._ClosestBody is near the local player and, if the medbay-only option is on, when
 * IsInMedbay agrees.
 */
using System;
using TownOfImpostors.Classes;
using TownOfImpostors.Configurations;
using TownOfImpostors.Exporters;
using TownOfImpostors.Shared;
using TownOfImpostors.Writers;
using UnityEngine;

namespace TownOfImpostors.Roles
{
    public class ReviveButton : CustomButton
    {
        /// <summary>
        /// Radius in world units around the med scanner; it matters only in the Laboratory case of
        /// IsInMedbay.
        /// </summary>
        private float medbayRange = 3.5f;

        public ReviveButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
        {
        }

        public override void OnClickAction()
        {
            if (!CanUse() || IsOnCooldown()) return;

            DoctorRevive.StartReviving(DoctorRevive._ReviveTarget);
        }

        public override bool ButtonEnabled()
        {
            if (PlayerControl.LocalPlayer == null) return false;

            return base.ButtonEnabled();
        }

        /// <summary>
        /// Order of checks: the medbay-only option, then a target in _ClosestBody, then
        /// that target within 0.75 units (by localPosition), and only then the base checks.
        /// </summary>
        public override bool CanUse()
        {
            if (PlayerControl.LocalPlayer == null) return false;

            if (!IsInMedbay() && OptionTables.GetBoolFromReference(CustomOptionId.MedbayReviveOnly))
                return false;

            if (DoctorRevive._ClosestBody != null)
            {
                // Both positions are local transform positions rather than the true position, so a
                // body 0.8 units away fails the check.
                float dist = Vector2.Distance(DoctorRevive._ClosestBody.transform.localPosition, PlayerControl.LocalPlayer.transform.localPosition);
                if (dist > 0.75f)
                    return false;

                return base.CanUse();
            }
            else
                return false;
        }

        public bool IsInMedbay()
        {
            // The scanner is found in the scene on every call. With no scanner or no local player,
            // close stays false.
            MedScannerBehaviour myScanner = UnityEngine.Object.FindObjectOfType<MedScannerBehaviour>();
            var close = false;
            if (PlayerControl.LocalPlayer != null && myScanner != null)
                close = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), myScanner.transform.position) <= medbayRange;

            // && binds tighter than ||, so a last room of MedBay or Medical passes outright, while
            // Laboratory passes only within medbayRange of the scanner. A null hud, tracker or
            // room makes every comparison false.
            return ((hud?.roomTracker?.LastRoom?.RoomId == SystemTypes.MedBay) || (hud?.roomTracker?.LastRoom?.RoomId == SystemTypes.Laboratory) && close || (hud?.roomTracker?.LastRoom?.RoomId == SystemTypes.Medical));
        }
    }
}
