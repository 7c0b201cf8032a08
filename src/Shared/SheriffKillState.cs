using System;
using TownOfImpostors.Classes;
using TownOfImpostors.Composer;
using TownOfImpostors.Models;
using TownOfImpostors.Writers;
using UnityEngine;

namespace TownOfImpostors.Shared
{
    /// <summary>
    /// The sheriff's kill state: the UTC moment the kill cooldown last restarted and the player the
    /// sheriff would shoot now.
    /// </summary>
    public static class SheriffKillState
    {
        public static DateTime killCooldownStart = DateTime.UtcNow;
        public static PlayerControl m_SheriffTarget = null;

        /// <summary>
        /// Seconds of SheriffKillCooldown left, never below 0. A restart moment in the future, as
        /// set at match start and after a meeting, adds its distance to the cooldown.
        /// </summary>
        public static float SheriffKillTimer()
        {
            float elapsed = (float)(DateTime.UtcNow - killCooldownStart).TotalSeconds;
            return Mathf.Max(0f, OptionTables.GetValueFromReference(CustomOptionId.SheriffKillCooldown) - elapsed);
        }

        /// <summary>
        /// A living local sheriff's kill button is shown with the shoot sprite. It runs when the
        /// HUD starts and on every HUD frame, since roles are dealt after the HUD starts and the
        /// game shows the kill button to impostors only.
        /// </summary>
        public static void CreateKillButtonSprite()
        {
            KillButtonManager killButton = HudManagerPatches._HudManager?.KillButton;
            if (killButton == null || !PlayerControl.LocalPlayer.PlayerDataNotNull() || PlayerControl.LocalPlayer.IsDead() ||
                !RoleRegistry.IsSheriff(PlayerControl.LocalPlayer.PlayerId)) return;
            killButton.renderer.sprite = CustomSprites._Sprites[SpriteName.Shoot];
            killButton.gameObject.SetActive(true);
        }

        public static void Reset()
        {
            m_SheriffTarget = null;
            killCooldownStart = DateTime.UtcNow;
        }
    }
}
