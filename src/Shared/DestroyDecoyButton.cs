/*
 * Button that removes the local player's decoy. It is enabled only while DecoyManager._Decoys
 * holds an entry for that player, and for impostors only when the decoy ability is on. A click
 * removes the decoy at once, and Setup makes the end of its timer do the same.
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

namespace TownOfImpostors.Shared
{
	public class DestroyDecoyButton : CustomButton
	{
		public DestroyDecoyButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void Setup()
		{
			base.Setup();
			// m_OnShown starts the timer and onCooldownEnd sends RpcDestroyDecoy, so the decoy is
			// also removed when the timer runs out; the base class decides when each callback is
			// invoked.
			m_OnShown = () => StartCooldown();
			onCooldownEnd = () => RpcHandler.RpcDestroyDecoy(PlayerControl.LocalPlayer.PlayerId);
			m_KillButton.TimerText.transform.localPosition += new Vector3(-0.15f, 0.1f, 0f);
			m_KillButton.TimerText.transform.localScale = new Vector3(0.6f, 0.6f);
			_PlainTimerText = true;
		}

		public override void OnClickAction()
		{
			// Unlike most buttons here, the click does not check IsOnCooldown, so the decoy can be
			// removed before its timer ends.
			if (CanUse()) RpcHandler.RpcDestroyDecoy(PlayerControl.LocalPlayer.PlayerId);
		}

		public override bool ButtonEnabled()
		{
			// Shown only while the local player has a _Decoys entry, the reverse of the place
			// button.
			if (PlayerControl.LocalPlayer == null || (PlayerControlExtensions.IsImpostor(PlayerControl.LocalPlayer) && !OptionTables.GetBoolFromReference(CustomOptionId.DecoyAbility)) || !DecoyManager._Decoys.ContainsKey(PlayerControl.LocalPlayer.PlayerId)) return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			if (PlayerControl.LocalPlayer == null) return false;
			return base.CanUse();
		}
	}
}
