using TownOfImpostors.Classes;
using TownOfImpostors.Properties;
using TownOfImpostors.Roles;
using TownOfImpostors.Shared;
using TownOfImpostors.Writers;
using UnityEngine;

namespace TownOfImpostors.Exporters
{
    /// <summary>
    /// Button that starts a disguise from the sampled DNA.
    /// </summary>
    public class Container : PrinterPropertyWriter
    {
        public Container(CodeInitializer category, HudManager hudManager, BaseInitializer cooldownReference, Reponse spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
        {
        }

        public override void Setup()
        {
            base.Setup();

            // If m_InterceptorInitializer is set, this clears it and skips one cooldown start.
            // Otherwise it starts the cooldown.
            m_RefInitializer = () =>
            {
                if (m_InterceptorInitializer)
                    m_InterceptorInitializer = false;
                else
                    StartCooldown();
            };
        }

        public override void OnClickAction()
        {
            if (!CanUse() || RateSingleton()) return;

            // The cooldown starts right after the activate RPC is sent.
            IteratorParamRole.RpcActivateDisguise();
            StartCooldown();
        }

        public override bool ButtonEnabled()
        {
            if (PlayerControl.LocalPlayer == null || !WorkerClass.GetBoolFromReference(BaseInitializer.DisguiseAbility) || Producer.publisher) return false;

            return base.ButtonEnabled();
        }

        public override bool CanUse()
        {
            // Needs a sampled player in Producer._Request and AuthenticationParserProperty.m_Model
            // false.
            if (PlayerControl.LocalPlayer == null || AuthenticationParserProperty.m_Model || Producer._Request == null) return false;
            return base.CanUse();
        }
    }
}
