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
    public static class Proc
    {
        public static DateTime initializerInitializer = DateTime.UtcNow;
        public static PlayerControl m_SingletonInitializer = null;

        /// <summary>
        /// Seconds of SheriffKillCooldown left, never below 0. A restart moment in the future, as
        /// set at match start and after a meeting, adds its distance to the cooldown.
        /// </summary>
        public static float SheriffKillTimer()
        {
            float elapsed = (float)(DateTime.UtcNow - initializerInitializer).TotalSeconds;
            return Mathf.Max(0f, WorkerClass.GetValueFromReference(BaseInitializer.SheriffKillCooldown) - elapsed);
        }

        /// <summary>
        /// A living local sheriff's kill button is shown with the shoot sprite. It runs when the
        /// HUD starts and on every HUD frame, since roles are dealt after the HUD starts and the
        /// game shows the kill button to impostors only.
        /// </summary>
        public static void CreateKillButtonSprite()
        {
            KillButtonManager killButton = ValueInitializer._MapInitializer?.KillButton;
            if (killButton == null || !PlayerControl.LocalPlayer.PlayerDataNotNull() || PlayerControl.LocalPlayer.IsDead() ||
                !AttrClass.IsSheriff(PlayerControl.LocalPlayer.PlayerId)) return;
            killButton.renderer.sprite = ParserTokenModel._Template[Reponse.SHOOT_RESPONSE];
            killButton.gameObject.SetActive(true);
        }

        public static void Reset()
        {
            m_SingletonInitializer = null;
            initializerInitializer = DateTime.UtcNow;
        }
    }
}
