/*
 * Button that activates the local player's disguise through an RPC. It is shown only while
 * DisguiseAbility is on and no disguise is active, and is usable only with a sampled player and
 * communications not sabotaged. Its cooldown starts after each use and again when the button
 * reappears, except on the first reappearance after a meeting hid it.
 */
using TownOfImpostors.Classes;
using TownOfImpostors.Properties;
using TownOfImpostors.Roles;
using TownOfImpostors.Shared;
using TownOfImpostors.Writers;
using UnityEngine;

namespace TownOfImpostors.Exporters
{
    public class DisguiseButton : CustomButton
    {
        public DisguiseButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
        {
        }

        public override void Setup()
        {
            base.Setup();

            // If m_HiddenByMeeting is set, this clears it and skips one cooldown start.
            // Otherwise it starts the cooldown.
            m_OnShown = () =>
            {
                if (m_HiddenByMeeting)
                    m_HiddenByMeeting = false;
                else
                    StartCooldown();
            };
        }

        public override void OnClickAction()
        {
            // Checking CanUse and the cooldown again here stops a click from sending the RPC when
            // the button is shown but not ready.
            if (!CanUse() || IsOnCooldown()) return;

            RpcHandler.RpcActivateDisguise();
            StartCooldown();
        }

        public override bool ButtonEnabled()
        {
            if (PlayerControl.LocalPlayer == null || !OptionTables.GetBoolFromReference(CustomOptionId.DisguiseAbility) || DisguiseState.disguiseActive) return false;

            return base.ButtonEnabled();
        }

        public override bool CanUse()
        {
            // Needs a sampled player in DisguiseState._SampledPlayer and CommsAnonymity.m_CommsSabotaged
            // false.
            if (PlayerControl.LocalPlayer == null || CommsAnonymity.m_CommsSabotaged || DisguiseState._SampledPlayer == null) return false;
            return base.CanUse();
        }
    }
}
