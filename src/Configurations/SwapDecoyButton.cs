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

namespace TownOfImpostors.Configurations
{
	public class SwapDecoyButton : CustomButton
	{
		public SwapDecoyButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void OnClickAction()
		{
			if (CanUse() && !IsOnCooldown())
			{
				// Anything held in the player's draggedBodies entry is dropped before the
				// swap, so the drop RPC is always sent first.
				if (DragBodyState.draggedBodies.ContainsKey(PlayerControl.LocalPlayer.PlayerId) && DragBodyState.draggedBodies[PlayerControl.LocalPlayer.PlayerId].m_Body != null) RpcHandler.RpcDropBody(PlayerControl.LocalPlayer.PlayerId);
				RpcHandler.RpcSwapDecoy(PlayerControl.LocalPlayer.PlayerId);
				StartCooldown();
			}
		}

		public override bool ButtonEnabled()
		{
			if (PlayerControl.LocalPlayer == null) return false;
			// An impostor needs both DecoySwapAbility and DecoyAbility on, a trickster needs
			// TricksterSwapAbility, and a player matching both roles needs all three.
			if ((PlayerControlExtensions.IsImpostor(PlayerControl.LocalPlayer) && !OptionTables.GetBoolFromReference(CustomOptionId.DecoySwapAbility)) ||
				(RoleRegistry.IsTrickster(PlayerControl.LocalPlayer.PlayerId) && !OptionTables.GetBoolFromReference(CustomOptionId.TricksterSwapAbility)) ||
				(PlayerControlExtensions.IsImpostor(PlayerControl.LocalPlayer) && !OptionTables.GetBoolFromReference(CustomOptionId.DecoyAbility)))
				return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			// Needs a placed entry in _Decoys, the same check that shows the remove button.
			if (PlayerControl.LocalPlayer == null || !DecoyManager._Decoys.ContainsKey(PlayerControl.LocalPlayer.PlayerId)) return false;
			// Same vent and localPlayerInVent block as placing a decoy.
			if (PlayerControl.LocalPlayer.inVent || DragBodyState.localPlayerInVent) return false;
			return base.CanUse();
		}
	}
}
