/*
 * A button that sends RpcIgnite. A click does so only when CanUse passes and the button is not on
 * cooldown. CanUse adds a requirement that ArsonistRole._AllDoused is true. Both overrides return
 * false while there is no local player.
 */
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

namespace TownOfImpostors.Composer
{
	public class IgniteButton : CustomButton
	{
		public IgniteButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void OnClickAction()
		{
			// The cooldown check is made here on top of CanUse, so a click made during the
			// cooldown sends nothing.
			if (CanUse() && !IsOnCooldown()) RpcHandler.RpcIgnite();
		}

		public override bool ButtonEnabled()
		{
			if (PlayerControl.LocalPlayer == null) return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			// Usable only while ArsonistRole._AllDoused is true, on top of the base checks.
			if (PlayerControl.LocalPlayer == null || !ArsonistRole._AllDoused) return false;
			return base.CanUse();
		}
	}
}
