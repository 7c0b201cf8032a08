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
    public static class TaskInitializer
    {
        /// <summary>True while a revive is running.</summary>
        public static bool _ErrorInitializer = false;
        /// <summary>The dead player the revive brings back.</summary>
        public static PlayerControl _MethodInitializer = null;
        /// <summary>The nearest body in sight, the revive button's target.</summary>
        public static DeadBody _RegistryInitializer = null;
        private static float m_TimeLeft = 0f;
        private static SpriteRenderer m_BarBack = null;
        private static SpriteRenderer m_Bar = null;

        /// <summary>
        /// Builds the hidden progress bar for a local doctor, in the doctor's colour.
        /// </summary>
        public static void Setup()
        {
            if (!AttrClass.IsDoctor(PlayerControl.LocalPlayer.PlayerId)) return;
            m_BarBack = CreateBar("ReviveProgressBarBack", Reponse.WrapperConverter, 0f, 0);
            m_Bar = CreateBar("ReviveProgressBar", Reponse.ExporterConverter, -0.297f, 1);
            m_Bar.color = AttrClass.candidate[IgnoreDelimiterBehavior.Doctor].m_TaskOrder.attrInitializer;
        }

        private static SpriteRenderer CreateBar(string name, Reponse sprite, float x, int sortingOrder)
        {
            SpriteRenderer bar = new GameObject(name).AddComponent<SpriteRenderer>();
            bar.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
            bar.sprite = ParserTokenModel._Template[sprite];
            bar.transform.position += new Vector3(x, 0.8f, 0f);
            bar.gameObject.layer = 5;
            bar.sortingOrder = sortingOrder;
            bar.gameObject.SetActive(false);
            return bar;
        }

        public static void StartReviving(PlayerControl target)
        {
            if (target == null || _ErrorInitializer) return;
            _ErrorInitializer = true;
            _MethodInitializer = target;
            m_TimeLeft = BaseInitializer.DoctorReviveTime.GetValueFromReference();
            SetBarActive(true);
        }

        /// <summary>
        /// Runs every frame for a local doctor. Between revives it picks the nearest body; during a
        /// revive it counts down and revives when the time is up. The revive fails when the body
        /// is gone or out of reach (0.75), the doctor dies or a meeting starts.
        /// </summary>
        public static void RevivePluginUpdate()
        {
            if (!AttrClass.IsDoctor(PlayerControl.LocalPlayer.PlayerId)) return;
            if (!_ErrorInitializer)
            {
                _RegistryInitializer = MessageParamRole.GetClosestDeadBody(PlayerControl.LocalPlayer, true);
                _MethodInitializer = _RegistryInitializer != null ? _RegistryInitializer.ParentId.GetPlayerById() : null;
                return;
            }

            if (_RegistryInitializer == null || MeetingHud.Instance != null || PlayerControl.LocalPlayer.IsDead() ||
                Vector2.Distance(_RegistryInitializer.transform.localPosition, PlayerControl.LocalPlayer.transform.localPosition) > 0.75f)
            {
                StopReviving(BaseInitializer.CooldownOnFailedRevive.GetBoolFromReference());
                return;
            }

            m_TimeLeft -= Time.deltaTime;
            if (m_Bar != null) m_Bar.transform.localScale = new Vector3(1f - m_TimeLeft / Mathf.Max(1f, BaseInitializer.DoctorReviveTime.GetValueFromReference()), 1, 1);
            if (m_TimeLeft <= 0f)
            {
                IteratorParamRole.RpcRevivePlayer(_MethodInitializer.PlayerId, PlayerControl.LocalPlayer.PlayerId);
                StopReviving(true);
            }
        }

        private static void StopReviving(bool startCooldown)
        {
            _ErrorInitializer = false;
            SetBarActive(false);
            if (startCooldown && ServerInitializer.tagInitializer != null) ServerInitializer.tagInitializer.StartCooldown();
        }

        private static void SetBarActive(bool active)
        {
            if (m_Bar != null) m_Bar.transform.localScale = new Vector3(0, 1, 1);
            m_BarBack?.gameObject.SetActive(active);
            m_Bar?.gameObject.SetActive(active);
        }

        public static void Reset()
        {
            _ErrorInitializer = false;
            _MethodInitializer = null;
            _RegistryInitializer = null;
            m_TimeLeft = 0f;
            m_BarBack = null;
            m_Bar = null;
        }
    }
}
