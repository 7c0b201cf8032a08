/*
 * Arsonist button that starts dousing the nearest target. Setup adds a counter label as a child of
 * the button. CanUse refreshes that label from ArsonistRole._DousesLeft when refuelling is
 * required. It allows use only if no dousing is in progress, any required fuel remains and
 * ArsonistRole._ClosestTarget is within one unit.
 */
using System;
using BepInEx.Configuration;
using Hazel;
using HarmonyLib;
using Il2CppSystem;
using TownOfImpostors.Roles;
using TownOfImpostors.Tasks;
using TownOfImpostors.Configurations;
using TownOfImpostors.Shared;
using TownOfImpostors.Exporters;
using TownOfImpostors.Classes;
using TownOfImpostors.Models;
using TownOfImpostors.Composer;
using TownOfImpostors.Writers;
using UnityEngine;

namespace TownOfImpostors.Shared
{
	public class DouseButton : CustomButton
	{
		public TextRenderer _DousesLeftText = null;
		public DouseButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void Setup()
		{
			base.Setup();
			// Extra label cloned from the timer text and parented to the button, used to show
			// ArsonistRole._DousesLeft.
			_DousesLeftText = UnityEngine.Object.Instantiate(m_KillButton.TimerText,m_KillButton.transform);
			_DousesLeftText.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			_DousesLeftText.transform.position += new Vector3(-0.3f, 0.15f, 0f);
			_DousesLeftText.Color = new Color(1f,0.2f,0f,1f);
			_DousesLeftText.Text = "";
		}

		public override void OnClickAction()
		{
			// _ClosestTarget is checked again after CanUse before dousing.
			if (CanUse() && !IsOnCooldown() && ArsonistRole._ClosestTarget != null) ArsonistRole.StartDousing(ArsonistRole._ClosestTarget);
		}

		public override bool ButtonEnabled()
		{
			if (PlayerControl.LocalPlayer == null) return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			// The label is refreshed as a side effect of CanUse, so it changes only when CanUse is
			// called; it is blanked when refuelling is off.
			if (OptionTables.GetBoolFromReference(CustomOptionId.ArsonistMustRefuel) && _DousesLeftText != null) _DousesLeftText.Text = ArsonistRole._DousesLeft.ToString();
			else if (_DousesLeftText != null) _DousesLeftText.Text = "";
			// With refuelling required, a _DousesLeft of zero or below blocks use; _IsDousing blocks use
			// in every case.
			if (PlayerControl.LocalPlayer == null || ArsonistRole._IsDousing || (OptionTables.GetBoolFromReference(CustomOptionId.ArsonistMustRefuel) && !(ArsonistRole._DousesLeft > 0))) return false;
			if (ArsonistRole._ClosestTarget != null)
			{
				// Distance is measured between localPosition values, and exactly 1 still passes: a
				// target 0.8 away is allowed, one 1.2 away is refused.
				float distance = Vector2.Distance(ArsonistRole._ClosestTarget.transform.localPosition, PlayerControl.LocalPlayer.transform.localPosition);
				if (distance > 1) return false;
				return base.CanUse();
			}
			// A null _ClosestTarget means there is nothing to douse.
			return false;
		}
	}
}
