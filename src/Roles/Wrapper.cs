using System;
using TownOfImpostors.Classes;
using TownOfImpostors.Configurations;
using TownOfImpostors.Exporters;
using TownOfImpostors.Shared;
using TownOfImpostors.Writers;
using UnityEngine;

namespace TownOfImpostors.Roles
{
    /// <summary>
    /// Revive button, optionally limited to medical rooms.
    /// </summary>
    public class Wrapper : PrinterPropertyWriter
    {
        /// <summary>
        /// Distance from the med scanner. It applies only when the last room is Laboratory.
        /// </summary>
        private float medbayRange = 3.5f;

        public Wrapper(CodeInitializer category, HudManager hudManager, BaseInitializer cooldownReference, Reponse spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
        {
        }

        public override void OnClickAction()
        {
            if (!CanUse() || RateSingleton()) return;

            TaskInitializer.StartReviving(TaskInitializer._MethodInitializer);
        }

        public override bool ButtonEnabled()
        {
            if (PlayerControl.LocalPlayer == null) return false;

            return base.ButtonEnabled();
        }

        /// <summary>
        /// Order of checks: the medbay-only option, then a target in _RegistryInitializer, then
        /// that target within 0.75 units (by localPosition), and only then the base checks.
        /// </summary>
        public override bool CanUse()
        {
            if (PlayerControl.LocalPlayer == null) return false;

            if (!IsInMedbay() && WorkerClass.GetBoolFromReference(BaseInitializer.MedbayReviveOnly))
                return false;

            if (TaskInitializer._RegistryInitializer != null)
            {
                float dist = Vector2.Distance(TaskInitializer._RegistryInitializer.transform.localPosition, PlayerControl.LocalPlayer.transform.localPosition);
                if (dist > 0.75f)
                    return false;

                return base.CanUse();
            }
            else
                return false;
        }

        public bool IsInMedbay()
        {
            // If there is no scanner or no local player, close stays false.
            MedScannerBehaviour myScanner = UnityEngine.Object.FindObjectOfType<MedScannerBehaviour>();
            var close = false;
            if (PlayerControl.LocalPlayer != null && myScanner != null)
                close = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), myScanner.transform.position) <= medbayRange;

            // && binds tighter than ||, so only Laboratory needs the scanner distance. MedBay and
            // Medical count anywhere in the room. A null LastRoom gives false.
            return ((processInitializer?.roomTracker?.LastRoom?.RoomId == SystemTypes.MedBay) || (processInitializer?.roomTracker?.LastRoom?.RoomId == SystemTypes.Laboratory) && close || (processInitializer?.roomTracker?.LastRoom?.RoomId == SystemTypes.Medical));
        }
    }
}
