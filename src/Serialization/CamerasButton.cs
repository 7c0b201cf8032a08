/*
 * Agent ability button that opens the map's camera console from anywhere. A click, when the button
 * is usable and off cooldown, fires that console's own button and then starts this button's
 * cooldown. When the share option is on, it also starts the cooldown of every agent tool.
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

namespace TownOfImpostors.Serialization
{
	public class CamerasButton : CustomButton
	{
		public CamerasButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void OnClickAction()
		{
			if (CanUse() && !IsOnCooldown())
			{
				// The console's usableDistance is saved and widened for the invoked click, so
				// range does not stop it. The saved value is then put back so the real console
				// keeps its normal range.
				float usableDistance = AgentConsoles.camerasConsole.usableDistance;
				AgentConsoles.camerasConsole.usableDistance = 99999f;
				AgentConsoles._CamerasButton.OnClick.Invoke();
				AgentConsoles.camerasConsole.usableDistance = usableDistance;
				StartCooldown();
				// With AgentShareCooldown on, this restarts this button's own cooldown as well,
				// together with the other three agent tools.
				if (OptionTables.GetBoolFromReference(CustomOptionId.AgentShareCooldown)) CustomButtonManager.SetAllAgentAbilitiesOnCooldown();
			}
		}

		public override bool ButtonEnabled()
		{
			// Hidden when AgentConsoles.camerasConsole is null or camera use is switched off.
			if (PlayerControl.LocalPlayer == null || AgentConsoles.camerasConsole == null || !OptionTables.GetBoolFromReference(CustomOptionId.AgentCameraUseToggle)) return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			if (PlayerControl.LocalPlayer == null) return false;
			return base.CanUse();
		}
	}
}
