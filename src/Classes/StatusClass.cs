using TownOfImpostors.Exporters;
using TownOfImpostors.Properties;
using TownOfImpostors.Roles;
using TownOfImpostors.Shared;
using TownOfImpostors.Writers;
using UnityEngine;

namespace TownOfImpostors.Classes
{
    /// <summary>
    /// Button that ends the local player's active disguise.
    /// </summary>
    public class StatusClass : PrinterPropertyWriter
    {
        public StatusClass(CodeInitializer category, HudManager hudManager, BaseInitializer cooldownReference, Reponse spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
        {
        }

        public override void Setup()
        {
            base.Setup();
            // Both callbacks are set after base.Setup(). One starts the cooldown and the other
            // sends the deactivate RPC for the local player.
            m_RefInitializer = () => StartCooldown();
            expressionInitializer = () => IteratorParamRole.RpcDeactivateDisguise(PlayerControl.LocalPlayer.PlayerId);

            m_ContextInitializer.TimerText.transform.localPosition += new Vector3(-0.15f, 0.1f, 0);
            m_ContextInitializer.TimerText.transform.localScale = new Vector3(0.6f, 0.6f);

            _StateInitializer = true;
        }

        public override void OnClickAction()
        {
            if (CanUse())
                IteratorParamRole.RpcDeactivateDisguise(PlayerControl.LocalPlayer.PlayerId);
        }

        public override bool ButtonEnabled()
        {
            // Requires Producer.publisher to be true. Container requires it false, so only one of
            // the two disguise buttons is enabled at a time.
            if (PlayerControl.LocalPlayer == null || !WorkerClass.GetBoolFromReference(BaseInitializer.DisguiseAbility) || !Producer.publisher) return false;

            return base.ButtonEnabled();
        }

        public override bool CanUse()
        {
            if (PlayerControl.LocalPlayer == null) return false;
            return base.CanUse();
        }
    }
}
