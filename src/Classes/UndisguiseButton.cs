/*
 * A button that lets the local player end an active disguise, either by clicking it or without a
 * click once its cooldown runs out. Setup wires the callbacks. Showing the button starts the
 * cooldown, and the cooldown's end sends RpcDeactivateDisguise for the local player, so the
 * cooldown sets how long a disguise can last unless it is ended earlier.
 */
using TownOfImpostors.Exporters;
using TownOfImpostors.Properties;
using TownOfImpostors.Roles;
using TownOfImpostors.Shared;
using TownOfImpostors.Writers;
using UnityEngine;

namespace TownOfImpostors.Classes
{
    public class UndisguiseButton : CustomButton
    {
        public UndisguiseButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
        {
        }

        public override void Setup()
        {
            // Runs before the assignments below, so these callbacks and timer adjustments are what
            // stay in place after setup.
            base.Setup();
            m_OnShown = () => StartCooldown();
            onCooldownEnd = () => RpcHandler.RpcDeactivateDisguise(PlayerControl.LocalPlayer.PlayerId);

            // This adds to the current position rather than setting it, so each Setup call moves
            // the timer text another 0.15 left and 0.1 up. The scale on the next line is absolute.
            m_KillButton.TimerText.transform.localPosition += new Vector3(-0.15f, 0.1f, 0);
            m_KillButton.TimerText.transform.localScale = new Vector3(0.6f, 0.6f);

            _PlainTimerText = true;
        }

        public override void OnClickAction()
        {
            if (CanUse())
                RpcHandler.RpcDeactivateDisguise(PlayerControl.LocalPlayer.PlayerId);
        }

        public override bool ButtonEnabled()
        {
            // Requires DisguiseState.disguiseActive to be true. DisguiseButton requires it false, so only one of
            // the two disguise buttons is enabled at a time.
            if (PlayerControl.LocalPlayer == null || !OptionTables.GetBoolFromReference(CustomOptionId.DisguiseAbility) || !DisguiseState.disguiseActive) return false;

            return base.ButtonEnabled();
        }

        public override bool CanUse()
        {
            if (PlayerControl.LocalPlayer == null) return false;
            return base.CanUse();
        }
    }
}
