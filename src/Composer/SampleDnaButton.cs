/*
 * Builds and drives a HUD button that samples DNA from the nearest living player, dead body or
 * decoy. Setup layers several sprites over the base kill button, and the two player previews stay
 * fully transparent until the first sample. A click picks the closest target within 0.75 units and
 * stores its player in DisguiseState. It then tints the liquid sprite and both previews with that
 * player's colours. The previews' sprite and material are copied from the local player once, on
 * the first successful sample.
 */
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
    public class SampleDnaButton : CustomButton
    {
        /// <summary>
        /// Small tilted preview, created by CreatePlayerSprite during Setup; OnClickAction
        /// dereferences it, so Setup must run before any click.
        /// </summary>
        public SpriteRenderer m_PlayerPreview = null;
        /// <summary>
        /// Larger upright preview, created and used the same way as m_PlayerPreview.
        /// </summary>
        public SpriteRenderer m_BigPlayerPreview = null;
        /// <summary>
        /// Liquid sprite kept in a field so OnClickAction can recolour it to the sampled player's
        /// body colour.
        /// </summary>
        public SpriteRenderer liquidRenderer = null;
        /// <summary>
        /// Null means the local player's sprite has not been copied yet; OnClickAction checks this
        /// to fetch it lazily.
        /// </summary>
        public Sprite m_PlayerSprite = null;
        public Material playerMaterial = null;

        /// <summary>
        /// Only forwards to the base constructor; no sprites exist until Setup is called.
        /// </summary>
        public SampleDnaButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
        {
        }

        /// <summary>
        /// Copies the local player's sprite and material onto both preview renderers. If the data
        /// or renderer is missing it does nothing and leaves m_PlayerSprite null, so the next sample
        /// tries again.
        /// </summary>
        public void GetPlayerSpriteAndMaterial()
        {
            // Both conditions must hold, otherwise the fields stay as they were and the previews
            // keep whatever sprite they had.
            if (PlayerControlExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer) && PlayerControlExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer) != null)
            {
                m_PlayerSprite = PlayerControlExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer).sprite;
                playerMaterial = PlayerControlExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer).material;

                m_PlayerPreview.sprite = m_PlayerSprite;
                m_PlayerPreview.material = playerMaterial;

                m_BigPlayerPreview.sprite = m_PlayerSprite;
                m_BigPlayerPreview.material = playerMaterial;
            }
        }

        /// <summary>
        /// Creates the two preview renderers as children of the kill button at local z -1, in front
        /// of the other layers. They get no sprite here; GetPlayerSpriteAndMaterial supplies it
        /// later.
        /// </summary>
        private void CreatePlayerSprite()
        {
            GameObject outlineHolder = new GameObject("DNAPlayerSprite");
            outlineHolder.transform.SetParent(m_KillButton.transform, false);

            m_PlayerPreview = outlineHolder.AddComponent<SpriteRenderer>();

            outlineHolder.layer = 5;
            outlineHolder.transform.localPosition = new Vector3(0f, -0.1f, -1f);
            outlineHolder.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
            // eulerAngles sets the world rotation, so the small preview is tilted 30 degrees
            // regardless of the button's own rotation.
            outlineHolder.transform.eulerAngles = new Vector3(0f, 0f, 30.0f);
            // Alpha 0 hides the preview even after a sprite is assigned; OnClickAction sets it to
            // opaque white on a successful sample.
            m_PlayerPreview.color = new Color(0, 0, 0, 0);

            GameObject BIGGeroutlineHolder = new GameObject("DNABiggerPlayerSprite");
            BIGGeroutlineHolder.transform.SetParent(m_KillButton.transform, false);

            m_BigPlayerPreview = BIGGeroutlineHolder.AddComponent<SpriteRenderer>();

            BIGGeroutlineHolder.layer = 5;
            BIGGeroutlineHolder.transform.localPosition = new Vector3(-0.27f, 0.25f, -1f);
            BIGGeroutlineHolder.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            BIGGeroutlineHolder.transform.eulerAngles = new Vector3(0f, 0f, 0);
            m_BigPlayerPreview.color = new Color(0, 0, 0, 0);
        }

        /// <summary>
        /// Uses m_KillButton, so it runs after base.Setup(). The local z values stack the
        /// pieces: text -5, outline -4, frame layer -3, liquid -2, previews -1. Keep them distinct
        /// so the stacking order stays fixed.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            // The offset is added to the timer text's current local position rather than replacing
            // it.
            m_KillButton.TimerText.transform.localPosition += new Vector3(-0.15f, 0.1f, 0);
            m_KillButton.TimerText.transform.localScale = new Vector3(0.6f, 0.6f);

            GameObject outlineHolder = new GameObject("DNAFlashOutlineSprite");
            outlineHolder.transform.SetParent(m_KillButton.transform, false);
            SpriteRenderer sprite = outlineHolder.AddComponent<SpriteRenderer>();
            sprite.sprite = CustomSprites._Sprites[SpriteName.DNAFrameOutline];

            outlineHolder.layer = 5;
            outlineHolder.transform.position = new Vector3(0, 0, 0);
            outlineHolder.transform.localPosition = new Vector3(0, 0, -4);

            GameObject outlineHolder2 = new GameObject("DNAFlashLayerSprite");
            outlineHolder2.transform.SetParent(m_KillButton.transform, false);
            SpriteRenderer sprite2 = outlineHolder2.AddComponent<SpriteRenderer>();
            sprite2.sprite = CustomSprites._Sprites[SpriteName.DNAFrameLayer];

            outlineHolder2.layer = 5;
            outlineHolder2.transform.position = new Vector3(0, 0, 0);
            outlineHolder2.transform.localPosition = new Vector3(0, 0, -3);

            GameObject outlineHolder4 = new GameObject("DNASampleTextSprite");
            outlineHolder4.transform.SetParent(m_KillButton.transform, false);
            SpriteRenderer sprite4 = outlineHolder4.AddComponent<SpriteRenderer>();
            sprite4.sprite = CustomSprites._Sprites[SpriteName.DNASampleText];

            outlineHolder4.layer = 5;
            outlineHolder4.transform.position = new Vector3(0, 0, 0);
            outlineHolder4.transform.localPosition = new Vector3(0, 0, -5);

            // Created last among the frame pieces; it sits at z -2, between the frame layer and
            // the previews.
            GameObject outlineHolder3 = new GameObject("DNAFlashLiquidSprite");
            outlineHolder3.transform.SetParent(m_KillButton.transform, false);
            liquidRenderer = outlineHolder3.AddComponent<SpriteRenderer>();
            liquidRenderer.sprite = CustomSprites._Sprites[SpriteName.DNALiquid];

            outlineHolder3.layer = 5;
            outlineHolder3.transform.position = new Vector3(0, 0, 0);
            outlineHolder3.transform.localPosition = new Vector3(0, 0, -2);

            // The previews are added after the frame pieces and also need m_KillButton.
            CreatePlayerSprite();
        }

        /// <summary>
        /// Chooses the nearest candidate among one living player, one dead body and one decoy. A
        /// body or decoy is resolved to the player it belongs to. Nothing is sampled unless the
        /// winner is closer than 0.75.
        /// </summary>
        public override void OnClickAction()
        {
            if (!CanUse() || IsOnCooldown()) return;

            // Starts at float.MaxValue, so any real distance replaces it; if no candidate is found
            // it stays there and the 0.75 check below fails.
            float minDistance = float.MaxValue;

            PlayerControl close = Helpers.GetClosestPlayer(PlayerControl.LocalPlayer, false);
            DeadBody DeadBodyClose = Helpers.GetClosestDeadBody(PlayerControl.LocalPlayer, false);

            PlayerControl FakeBody = DecoyManager.GetClosestDecoy(PlayerControl.LocalPlayer, false);

            PlayerControl player = null;

            // Four cases: only a body, only a living player, both (the nearer wins), or neither,
            // which leaves player null.
            if (close == null && DeadBodyClose != null)
            {
                // A body is not a PlayerControl, so it is mapped to its owner through ParentId.
                player = Helpers.GetPlayerById(DeadBodyClose.ParentId);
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
                // The comparison is strict, so on equal distances the living player wins over the
                // body.
                if (distClose > BodyDist)
                {
                    player = Helpers.GetPlayerById(DeadBodyClose.ParentId);
                    minDistance = BodyDist;
                }
                else
                {
                    player = close;
                    minDistance = distClose;
                }
            }

            // The decoy is compared against whichever target won above and replaces it only when
            // strictly closer.
            if (FakeBody != null)
            {
                float FakeDist = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), FakeBody.transform.localPosition);
                if (FakeDist < minDistance)
                {
                    minDistance = FakeDist;
                    // The decoy's PlayerId minus DecoyManager.m_DecoyIdOffset, cast back to byte, is the
                    // id the player is looked up under.
                    player = Helpers.GetPlayerById((byte)(FakeBody.PlayerId - DecoyManager.m_DecoyIdOffset));
                }
            }

            // Example: player at 0.6 and body at 0.4 give the body's owner with distance 0.4,
            // which passes; a decoy at 0.3 would take over instead, while one at 0.9 is ignored.
            if (player != null && PlayerControlExtensions.PlayerDataNotNull(player) && PlayerControlExtensions.GetPlayerRenderer(PlayerControl.LocalPlayer) != null && minDistance < 0.75f)
            {
                PluginLog.logger.LogMessage("Taken DNA from player " + player.PlayerId);
                // DisguiseState._SampledPlayer holds the sampled player. DisguiseButton.CanUse refuses to disguise
                // until it is set.
                DisguiseState._SampledPlayer = player;

                // Copies the local player's sprite and material the first time only; if that
                // fails, it is retried on the next sample.
                if (m_PlayerSprite == null) GetPlayerSpriteAndMaterial();

                // The colour id indexes GameValues.GetPlayerColors(), the same table used for the
                // previews' body colour.
                if (liquidRenderer != null) liquidRenderer.color = GameValues.GetPlayerColors()[PlayerControlExtensions.GetColorId(player)];

                // Opaque white reveals the preview. Its shader then gets the sampled player's
                // shadow colour as _BackColor and main colour as _BodyColor.
                if (m_PlayerPreview.material != null)
                {
                    m_PlayerPreview.color = new Color(1, 1, 1, 1);
                    m_PlayerPreview.material.SetColor("_BackColor", GameValues.GetShadowColors()[PlayerControlExtensions.GetColorId(player)]);
                    m_PlayerPreview.material.SetColor("_BodyColor", GameValues.GetPlayerColors()[PlayerControlExtensions.GetColorId(player)]);
                }

                // Same recolouring as the small preview, applied to the larger one.
                if (m_BigPlayerPreview.material != null)
                {
                    m_BigPlayerPreview.color = new Color(1, 1, 1, 1);
                    m_BigPlayerPreview.material.SetColor("_BackColor", GameValues.GetShadowColors()[PlayerControlExtensions.GetColorId(player)]);
                    m_BigPlayerPreview.material.SetColor("_BodyColor", GameValues.GetPlayerColors()[PlayerControlExtensions.GetColorId(player)]);
                }
            }
        }

        /// <summary>
        /// Hidden when there is no local player or the DisguiseAbility option is off; otherwise the
        /// base class decides.
        /// </summary>
        public override bool ButtonEnabled()
        {
            if (PlayerControl.LocalPlayer == null || !OptionTables.GetBoolFromReference(CustomOptionId.DisguiseAbility)) return false;

            return base.ButtonEnabled();
        }

        /// <summary>
        /// Guards against a missing local player before deferring to the base check.
        /// </summary>
        public override bool CanUse()
        {
            if (PlayerControl.LocalPlayer == null) return false;
            return base.CanUse();
        }
    }
}
