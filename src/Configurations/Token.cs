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

namespace TownOfImpostors.Configurations
{
	public class Token : PrinterPropertyWriter
	{
		public Token(CodeInitializer category, HudManager hudManager, BaseInitializer cooldownReference, Reponse spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void OnClickAction()
		{
			if (CanUse() && !RateSingleton())
			{
				// Anything held in the player's wrapperInitializer entry is dropped before the
				// swap, so the drop RPC is always sent first.
				if (MerchantClass.wrapperInitializer.ContainsKey(PlayerControl.LocalPlayer.PlayerId) && MerchantClass.wrapperInitializer[PlayerControl.LocalPlayer.PlayerId].m_ValueOrder != null) IteratorParamRole.RpcDropBody(PlayerControl.LocalPlayer.PlayerId);
				IteratorParamRole.RpcSwapDecoy(PlayerControl.LocalPlayer.PlayerId);
				StartCooldown();
			}
		}

		public override bool ButtonEnabled()
		{
			if (PlayerControl.LocalPlayer == null) return false;
			// An impostor needs both DecoySwapAbility and DecoyAbility on, a trickster needs
			// TricksterSwapAbility, and a player matching both roles needs all three.
			if ((ListenerErrorComp.IsImpostor(PlayerControl.LocalPlayer) && !WorkerClass.GetBoolFromReference(BaseInitializer.DecoySwapAbility)) ||
				(AttrClass.IsTrickster(PlayerControl.LocalPlayer.PlayerId) && !WorkerClass.GetBoolFromReference(BaseInitializer.TricksterSwapAbility)) ||
				(ListenerErrorComp.IsImpostor(PlayerControl.LocalPlayer) && !WorkerClass.GetBoolFromReference(BaseInitializer.DecoyAbility)))
				return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			// Needs a placed entry in _Thread, the same check that shows the remove button.
			if (PlayerControl.LocalPlayer == null || !FieldOrderTask._Thread.ContainsKey(PlayerControl.LocalPlayer.PlayerId)) return false;
			// Same vent and attributeInitializer block as placing a decoy.
			if (PlayerControl.LocalPlayer.inVent || MerchantClass.attributeInitializer) return false;
			return base.CanUse();
		}
	}
}
