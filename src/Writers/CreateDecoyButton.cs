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
using UnityEngine;

namespace TownOfImpostors.Writers
{
	public class CreateDecoyButton : CustomButton
	{
		public CreateDecoyButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void Setup()
		{
			base.Setup();
			// While m_HiddenByMeeting is set, the callback only clears it and skips one
			// cooldown start; every later call starts the cooldown.
			m_OnShown = 
				delegate
				{
					if (m_HiddenByMeeting) m_HiddenByMeeting = false;
					else StartCooldown();
				};
		}

		public override void OnClickAction()
		{
			if (CanUse() && !IsOnCooldown())
			{
				RpcHandler.RpcCreateDecoy(PlayerControl.LocalPlayer);
				StartCooldown();
			}
		}

		public override bool ButtonEnabled()
		{
			// Hidden once the local player has an entry in DecoyManager._Decoys; DestroyDecoyButton uses the
			// opposite check, so at most one of the two buttons shows.
			if (PlayerControl.LocalPlayer == null || (PlayerControlExtensions.IsImpostor(PlayerControl.LocalPlayer) && !OptionTables.GetBoolFromReference(CustomOptionId.DecoyAbility)) || DecoyManager._Decoys.ContainsKey(PlayerControl.LocalPlayer.PlayerId)) return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			// Cannot be used from inside a vent or while DragBodyState.localPlayerInVent is
			// set.
			if (PlayerControl.LocalPlayer == null || PlayerControl.LocalPlayer.inVent || DragBodyState.localPlayerInVent) return false;
			return base.CanUse();
		}
	}
}
