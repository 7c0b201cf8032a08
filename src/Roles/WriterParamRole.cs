using BepInEx.Configuration;
using Hazel;
using HarmonyLib;
using Il2CppSystem;
using TownOfImpostors.Extensions;
using TownOfImpostors.Roles;
using TownOfImpostors.Tasks;
using TownOfImpostors.Configurations;
using TownOfImpostors.Modifiers;
using TownOfImpostors.Patches;
using TownOfImpostors.Shared;
using TownOfImpostors.Exporters;
using TownOfImpostors.Classes;
using TownOfImpostors.Models;
using TownOfImpostors.Interfaces;
using TownOfImpostors.OrderDialogues;
using TownOfImpostors.Composer;
using TownOfImpostors.CustomObjects;
using TownOfImpostors.Writers;
using UnityEngine;

namespace TownOfImpostors.Roles
{
	public class WriterParamRole : PrinterPropertyWriter
	{
		public WriterParamRole(CodeInitializer category, HudManager hudManager, BaseInitializer cooldownReference, Reponse spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void OnClickAction()
		{
			if (CanUse() && !RateSingleton())
			{
				// Only the range is raised here; the player is not moved, unlike the vitals
				// button.
				float usableDistance = Val._Writer.usableDistance;
				Val._Writer.usableDistance = 99999f;
				Val.m_Customer.OnClick.Invoke();
				// Restored straight after the click so the raised range never outlasts this call.
				Val._Writer.usableDistance = usableDistance;
				StartCooldown();
				// With AgentShareCooldown on, this use puts every agent console button on
				// cooldown.
				if (WorkerClass.GetBoolFromReference(BaseInitializer.AgentShareCooldown)) ServerInitializer.SetAllAgentAbilitiesOnCooldown();
			}
		}

		public override bool ButtonEnabled()
		{
			// Hidden when Val._Writer is null or door-log use is switched off.
			if (PlayerControl.LocalPlayer == null || Val._Writer == null || !WorkerClass.GetBoolFromReference(BaseInitializer.AgentDoorLogsUseToggle)) return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			if (PlayerControl.LocalPlayer == null) return false;
			return base.CanUse();
		}
	}
}
