/*
 * Impostor button that disposes of the body the local player is dragging. CanUse needs a nearby
 * vent and a live entry in DragBodyState.draggedBodies. A click then sends RpcDisposeBody for the
 * local player and starts the cooldown. The button appears only when the DisposeBodyAbility option
 * is on.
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
	public class DisposeBodyButton : CustomButton
	{
		public DisposeBodyButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void OnClickAction()
		{
			if (CanUse() && !IsOnCooldown())
			{
				RpcHandler.RpcDisposeBody(PlayerControl.LocalPlayer.PlayerId);
				StartCooldown();
			}
		}

		public override bool ButtonEnabled()
		{
			if (PlayerControl.LocalPlayer == null) return false;
			if (!OptionTables.GetBoolFromReference(CustomOptionId.DisposeBodyAbility)) return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			if (PlayerControl.LocalPlayer == null) return false;
			// All three checks must pass: a vent nearby, an entry for the player, and a non-null
			// m_Body in it.
			if (!DragBodyState.IsNearVent(PlayerControl.LocalPlayer)) return false;
			// ContainsKey runs before the indexer, so a missing entry returns false instead of
			// throwing KeyNotFoundException, and ?. turns a null entry into a null body.
			if (!DragBodyState.draggedBodies.ContainsKey(PlayerControl.LocalPlayer.PlayerId)) return false;
			if (DragBodyState.draggedBodies[PlayerControl.LocalPlayer.PlayerId]?.m_Body == null) return false;
			return base.CanUse();
		}
	}
}
