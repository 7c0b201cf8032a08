/*
 * A HUD button that opens the door-log console for the local player from any distance. It starts
 * its own cooldown and, when the share option is on, the cooldown of every agent ability as well.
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

namespace TownOfImpostors.Roles
{
	public class DoorLogsButton : CustomButton
	{
		public DoorLogsButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void OnClickAction()
		{
			if (CanUse() && !IsOnCooldown())
			{
				// The console's reach is raised to 99999 only for the click and is then put back.
				// This lets the click work from anywhere, while the console's normal range still
				// holds for ordinary use.
				float usableDistance = AgentConsoles._DoorLogsConsole.usableDistance;
				AgentConsoles._DoorLogsConsole.usableDistance = 99999f;
				AgentConsoles.m_DoorLogsButton.OnClick.Invoke();
				AgentConsoles._DoorLogsConsole.usableDistance = usableDistance;
				StartCooldown();
				if (OptionTables.GetBoolFromReference(CustomOptionId.AgentShareCooldown)) CustomButtonManager.SetAllAgentAbilitiesOnCooldown();
			}
		}

		public override bool ButtonEnabled()
		{
			// Hidden when AgentConsoles._DoorLogsConsole is null or door-log use is switched off.
			if (PlayerControl.LocalPlayer == null || AgentConsoles._DoorLogsConsole == null || !OptionTables.GetBoolFromReference(CustomOptionId.AgentDoorLogsUseToggle)) return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			// Unlike the base check, a missing local player disables use outright.
			if (PlayerControl.LocalPlayer == null) return false;
			return base.CanUse();
		}
	}
}
