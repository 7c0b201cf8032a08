using TownOfImpostors.Classes;
using TownOfImpostors.Composer;
using TownOfImpostors.Exporters;
using TownOfImpostors.Models;
using TownOfImpostors.Roles;
using TownOfImpostors.Shared;
using TownOfImpostors.Writers;
using UnityEngine;

namespace TownOfImpostors.Configurations
{
    /// <summary>
    /// The doctor's revive: the nearest body and its player, and the revive in progress, which
    /// takes DoctorReviveTime and is shown with a progress bar over the doctor.
    /// </summary>
    public static class DoctorRevive
    {
        /// <summary>True while a revive is running.</summary>
        public static bool _IsReviving = false;
        /// <summary>The dead player the revive brings back.</summary>
        public static PlayerControl _ReviveTarget = null;
        /// <summary>The nearest body in sight, the revive button's target.</summary>
        public static DeadBody _ClosestBody = null;
        private static float m_TimeLeft = 0f;
        private static SpriteRenderer m_BarBack = null;
        private static SpriteRenderer m_Bar = null;

        /// <summary>
        /// Builds the hidden progress bar for a local doctor, in the doctor's colour.
        /// </summary>
        public static void Setup()
        {
            if (!RoleRegistry.IsDoctor(PlayerControl.LocalPlayer.PlayerId)) return;
            m_BarBack = CreateBar("ReviveProgressBarBack", SpriteName.ProgressBarBack, 0f, 0);
            m_Bar = CreateBar("ReviveProgressBar", SpriteName.ProgressBar, -0.297f, 1);
            m_Bar.color = RoleRegistry.roles[RoleId.Doctor].m_Info.color;
        }

        private static SpriteRenderer CreateBar(string name, SpriteName sprite, float x, int sortingOrder)
        {
            SpriteRenderer bar = new GameObject(name).AddComponent<SpriteRenderer>();
            bar.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
            bar.sprite = CustomSprites._Sprites[sprite];
            bar.transform.position += new Vector3(x, 0.8f, 0f);
            bar.gameObject.layer = 5;
            bar.sortingOrder = sortingOrder;
            bar.gameObject.SetActive(false);
            return bar;
        }

        public static void StartReviving(PlayerControl target)
        {
            if (target == null || _IsReviving) return;
            _IsReviving = true;
            _ReviveTarget = target;
            m_TimeLeft = CustomOptionId.DoctorReviveTime.GetValueFromReference();
            SetBarActive(true);
        }

        /// <summary>
        /// Runs every frame for a local doctor. Between revives it picks the nearest body; during a
        /// revive it counts down and revives when the time is up. The revive fails when the body
        /// is gone or out of reach (0.75), the doctor dies or a meeting starts.
        /// </summary>
        public static void RevivePluginUpdate()
        {
            if (!RoleRegistry.IsDoctor(PlayerControl.LocalPlayer.PlayerId)) return;
            if (!_IsReviving)
            {
                _ClosestBody = Helpers.GetClosestDeadBody(PlayerControl.LocalPlayer, true);
                _ReviveTarget = _ClosestBody != null ? _ClosestBody.ParentId.GetPlayerById() : null;
                return;
            }

            if (_ClosestBody == null || MeetingHud.Instance != null || PlayerControl.LocalPlayer.IsDead() ||
                Vector2.Distance(_ClosestBody.transform.localPosition, PlayerControl.LocalPlayer.transform.localPosition) > 0.75f)
            {
                StopReviving(CustomOptionId.CooldownOnFailedRevive.GetBoolFromReference());
                return;
            }

            m_TimeLeft -= Time.deltaTime;
            if (m_Bar != null) m_Bar.transform.localScale = new Vector3(1f - m_TimeLeft / Mathf.Max(1f, CustomOptionId.DoctorReviveTime.GetValueFromReference()), 1, 1);
            if (m_TimeLeft <= 0f)
            {
                RpcHandler.RpcRevivePlayer(_ReviveTarget.PlayerId, PlayerControl.LocalPlayer.PlayerId);
                StopReviving(true);
            }
        }

        private static void StopReviving(bool startCooldown)
        {
            _IsReviving = false;
            SetBarActive(false);
            if (startCooldown && CustomButtonManager.reviveButton != null) CustomButtonManager.reviveButton.StartCooldown();
        }

        private static void SetBarActive(bool active)
        {
            if (m_Bar != null) m_Bar.transform.localScale = new Vector3(0, 1, 1);
            m_BarBack?.gameObject.SetActive(active);
            m_Bar?.gameObject.SetActive(active);
        }

        public static void Reset()
        {
            _IsReviving = false;
            _ReviveTarget = null;
            _ClosestBody = null;
            m_TimeLeft = 0f;
            m_BarBack = null;
            m_Bar = null;
        }
    }
}
