using TownOfImpostors.Classes;
using TownOfImpostors.Configurations;
using TownOfImpostors.Consumers;
using TownOfImpostors.Exporters;
using TownOfImpostors.Models;
using TownOfImpostors.Properties;
using TownOfImpostors.Roles;
using TownOfImpostors.Shared;
using TownOfImpostors.Tasks;
using TownOfImpostors.Writers;
using UnityEngine;

namespace TownOfImpostors.Composer
{
    /// <summary>
    /// Button that samples DNA from the nearest player, body or decoy, then tints the sample liquid
    /// and two player previews in that player's colours.
    /// </summary>
    public class InterceptorErrorComp : PrinterPropertyWriter
    {
        public SpriteRenderer m_Property = null;
        public SpriteRenderer m_Param = null;
        public SpriteRenderer identifier = null;
        public Sprite m_Serializer = null;
        public Material attribute = null;

        public InterceptorErrorComp(CodeInitializer category, HudManager hudManager, BaseInitializer cooldownReference, Reponse spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
        {
        }

        /// <summary>
        /// Copies the local player's sprite and material onto both preview renderers. If the data
        /// or renderer is missing it does nothing and leaves m_Serializer null, so the next sample
        /// tries again.
        /// </summary>
        public void GetPlayerSpriteAndMaterial()
        {
            if (ListenerErrorComp.PlayerDataNotNull(PlayerControl.LocalPlayer) && ListenerErrorComp.GetPlayerRenderer(PlayerControl.LocalPlayer) != null)
            {
                m_Serializer = ListenerErrorComp.GetPlayerRenderer(PlayerControl.LocalPlayer).sprite;
                attribute = ListenerErrorComp.GetPlayerRenderer(PlayerControl.LocalPlayer).material;

                m_Property.sprite = m_Serializer;
                m_Property.material = attribute;

                m_Param.sprite = m_Serializer;
                m_Param.material = attribute;
            }
        }

        /// <summary>
        /// Builds the small and large player previews. Both start with alpha 0, so they stay hidden
        /// until a sample is taken.
        /// </summary>
        private void CreatePlayerSprite()
        {
            GameObject outlineHolder = new GameObject("DNAPlayerSprite");
            outlineHolder.transform.SetParent(m_ContextInitializer.transform, false);

            m_Property = outlineHolder.AddComponent<SpriteRenderer>();

            // Layer 5 is Unity's built-in UI layer, so the previews draw with the HUD.
            outlineHolder.layer = 5;
            outlineHolder.transform.localPosition = new Vector3(0f, -0.1f, -1f);
            outlineHolder.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
            outlineHolder.transform.eulerAngles = new Vector3(0f, 0f, 30.0f);
            m_Property.color = new Color(0, 0, 0, 0);

            GameObject BIGGeroutlineHolder = new GameObject("DNABiggerPlayerSprite");
            BIGGeroutlineHolder.transform.SetParent(m_ContextInitializer.transform, false);

            m_Param = BIGGeroutlineHolder.AddComponent<SpriteRenderer>();

            BIGGeroutlineHolder.layer = 5;
            BIGGeroutlineHolder.transform.localPosition = new Vector3(-0.27f, 0.25f, -1f);
            BIGGeroutlineHolder.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            BIGGeroutlineHolder.transform.eulerAngles = new Vector3(0f, 0f, 0);
            m_Param.color = new Color(0, 0, 0, 0);
        }

        /// <summary>
        /// Uses m_ContextInitializer, so it runs after base.Setup(). The local z values stack the
        /// pieces: text -5, outline -4, frame layer -3, liquid -2, previews -1. Keep them distinct
        /// so the stacking order stays fixed.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            m_ContextInitializer.TimerText.transform.localPosition += new Vector3(-0.15f, 0.1f, 0);
            m_ContextInitializer.TimerText.transform.localScale = new Vector3(0.6f, 0.6f);

            GameObject outlineHolder = new GameObject("DNAFlashOutlineSprite");
            outlineHolder.transform.SetParent(m_ContextInitializer.transform, false);
            SpriteRenderer sprite = outlineHolder.AddComponent<SpriteRenderer>();
            sprite.sprite = ParserTokenModel._Template[Reponse.DNAFrameOutline];

            outlineHolder.layer = 5;
            outlineHolder.transform.position = new Vector3(0, 0, 0);
            outlineHolder.transform.localPosition = new Vector3(0, 0, -4);

            GameObject outlineHolder2 = new GameObject("DNAFlashLayerSprite");
            outlineHolder2.transform.SetParent(m_ContextInitializer.transform, false);
            SpriteRenderer sprite2 = outlineHolder2.AddComponent<SpriteRenderer>();
            sprite2.sprite = ParserTokenModel._Template[Reponse.DNAFrameLayer];

            outlineHolder2.layer = 5;
            outlineHolder2.transform.position = new Vector3(0, 0, 0);
            outlineHolder2.transform.localPosition = new Vector3(0, 0, -3);

            GameObject outlineHolder4 = new GameObject("DNASampleTextSprite");
            outlineHolder4.transform.SetParent(m_ContextInitializer.transform, false);
            SpriteRenderer sprite4 = outlineHolder4.AddComponent<SpriteRenderer>();
            sprite4.sprite = ParserTokenModel._Template[Reponse.DNASampleText];

            outlineHolder4.layer = 5;
            outlineHolder4.transform.position = new Vector3(0, 0, 0);
            outlineHolder4.transform.localPosition = new Vector3(0, 0, -5);

            GameObject outlineHolder3 = new GameObject("DNAFlashLiquidSprite");
            outlineHolder3.transform.SetParent(m_ContextInitializer.transform, false);
            // Kept in a field because OnClickAction recolours the liquid.
            identifier = outlineHolder3.AddComponent<SpriteRenderer>();
            identifier.sprite = ParserTokenModel._Template[Reponse.DNALiquid];

            outlineHolder3.layer = 5;
            outlineHolder3.transform.position = new Vector3(0, 0, 0);
            outlineHolder3.transform.localPosition = new Vector3(0, 0, -2);

            CreatePlayerSprite();
        }

        /// <summary>
        /// Chooses the closest candidate among a live player, a dead body and a decoy. A sample is
        /// taken only when that candidate is under 0.75 units away.
        /// </summary>
        public override void OnClickAction()
        {
            if (!CanUse() || RateSingleton()) return;

            // Starts at MaxValue so any decoy beats it when no player or body was found. With
            // nothing found it stays at MaxValue and fails the 0.75 check.
            float minDistance = float.MaxValue;

            PlayerControl close = MessageParamRole.GetClosestPlayer(PlayerControl.LocalPlayer, false);
            DeadBody DeadBodyClose = MessageParamRole.GetClosestDeadBody(PlayerControl.LocalPlayer, false);

            PlayerControl FakeBody = FieldOrderTask.GetClosestDecoy(PlayerControl.LocalPlayer, false);

            PlayerControl player = null;

            if (close == null && DeadBodyClose != null)
            {
                // A body is traced to its owner through ParentId, so the sample takes that
                // player's colour. If GetPlayerById returns null, the final check rejects it.
                player = MessageParamRole.GetPlayerById(DeadBodyClose.ParentId);
                minDistance = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), DeadBodyClose.transform.localPosition);
            }
            else if (close != null && DeadBodyClose == null)
            {
                player = close;
                minDistance = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), close.GetTruePosition());
            }
            else if (close != null && DeadBodyClose != null)
            {
                float distClose = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), close.GetTruePosition());
                float BodyDist = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), DeadBodyClose.transform.localPosition);
                // On an exact tie the living player wins, because only a strictly nearer body
                // replaces it.
                if (distClose > BodyDist)
                {
                    player = MessageParamRole.GetPlayerById(DeadBodyClose.ParentId);
                    minDistance = BodyDist;
                }
                else
                {
                    player = close;
                    minDistance = distClose;
                }
            }

            if (FakeBody != null)
            {
                float FakeDist = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), FakeBody.transform.localPosition);
                if (FakeDist < minDistance)
                {
                    minDistance = FakeDist;
                    // The decoy's PlayerId minus FieldOrderTask.m_Class, cast back to byte, is the
                    // id the player is looked up under.
                    player = MessageParamRole.GetPlayerById((byte)(FakeBody.PlayerId - FieldOrderTask.m_Class));
                }
            }

            // The renderer check is on the local player, because the previews reuse the local
            // sprite and material.
            if (player != null && ListenerErrorComp.PlayerDataNotNull(player) && ListenerErrorComp.GetPlayerRenderer(PlayerControl.LocalPlayer) != null && minDistance < 0.75f)
            {
                FilterInitializerConsumer.descriptorInitializer.LogMessage("Taken DNA from player " + player.PlayerId);
                // Producer._Request holds the sampled player. Container.CanUse refuses to disguise
                // until it is set.
                Producer._Request = player;

                if (m_Serializer == null) GetPlayerSpriteAndMaterial();

                // A single GetColorId index is used in both tables: shadow colours feed _BackColor
                // and player colours feed _BodyColor.
                if (identifier != null) identifier.color = SingletonInitializerClass.GetPlayerColors()[ListenerErrorComp.GetColorId(player)];

                if (m_Property.material != null)
                {
                    // Alpha 1 reveals the preview that was created hidden.
                    m_Property.color = new Color(1, 1, 1, 1);
                    m_Property.material.SetColor("_BackColor", SingletonInitializerClass.GetShadowColors()[ListenerErrorComp.GetColorId(player)]);
                    m_Property.material.SetColor("_BodyColor", SingletonInitializerClass.GetPlayerColors()[ListenerErrorComp.GetColorId(player)]);
                }

                if (m_Param.material != null)
                {
                    m_Param.color = new Color(1, 1, 1, 1);
                    m_Param.material.SetColor("_BackColor", SingletonInitializerClass.GetShadowColors()[ListenerErrorComp.GetColorId(player)]);
                    m_Param.material.SetColor("_BodyColor", SingletonInitializerClass.GetPlayerColors()[ListenerErrorComp.GetColorId(player)]);
                }
            }
        }

        /// <summary>
        /// Shown only while the DisguiseAbility option is on.
        /// </summary>
        public override bool ButtonEnabled()
        {
            if (PlayerControl.LocalPlayer == null || !WorkerClass.GetBoolFromReference(BaseInitializer.DisguiseAbility)) return false;

            return base.ButtonEnabled();
        }

        public override bool CanUse()
        {
            if (PlayerControl.LocalPlayer == null) return false;
            return base.CanUse();
        }
    }
}
