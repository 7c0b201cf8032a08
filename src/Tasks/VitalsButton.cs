/*
 * An Agent HUD button that opens the vitals screen from anywhere. A click briefly moves the local
 * player onto the vitals console and fires that console's button, then puts everything back and
 * starts the cooldown. The button shows only when the AgentVitalsUseToggle option is on and a
 * vitals console exists.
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

namespace TownOfImpostors.Tasks
{
	public class VitalsButton : CustomButton
	{
		public VitalsButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void OnClickAction()
		{
			if (CanUse() && !IsOnCooldown())
			{
				float usableDistance = AgentConsoles.vitalsConsole.usableDistance;
				Vector3 realPosition = PlayerControl.LocalPlayer.transform.position;
				// Both values saved above are restored right after Invoke, so the 99999 range and
				// the moved position last only for that one click call.
				AgentConsoles.vitalsConsole.usableDistance = 99999f;
				PlayerControl.LocalPlayer.transform.position = AgentConsoles.vitalsConsole.transform.position;
				AgentConsoles._VitalsButton.OnClick.Invoke();
				AgentConsoles.vitalsConsole.usableDistance = usableDistance;
				PlayerControl.LocalPlayer.transform.position = realPosition;
				StartCooldown();
				// With AgentShareCooldown on, one use also puts every other agent ability on
				// cooldown.
				if (OptionTables.GetBoolFromReference(CustomOptionId.AgentShareCooldown)) CustomButtonManager.SetAllAgentAbilitiesOnCooldown();
			}
		}

		public override bool ButtonEnabled()
		{
			if (PlayerControl.LocalPlayer == null || AgentConsoles.vitalsConsole == null || !OptionTables.GetBoolFromReference(CustomOptionId.AgentVitalsUseToggle)) return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			if (PlayerControl.LocalPlayer == null) return false;
			return base.CanUse();
		}
	}
}
