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

namespace TownOfImpostors.Serialization
{
	public class InitializerRegistrySerializer : PrinterPropertyWriter
	{
		public InitializerRegistrySerializer(CodeInitializer category, HudManager hudManager, BaseInitializer cooldownReference, Reponse spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void OnClickAction()
		{
			if (CanUse() && !RateSingleton())
			{
				// Cooldown starts only after the RPC has been sent.
				IteratorParamRole.RpcDisposeBody(PlayerControl.LocalPlayer.PlayerId);
				StartCooldown();
			}
		}

		public override bool ButtonEnabled()
		{
			if (PlayerControl.LocalPlayer == null) return false;
			// This setting hides the button for every role, not just impostors.
			if (!WorkerClass.GetBoolFromReference(BaseInitializer.DisposeBodyAbility)) return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			if (PlayerControl.LocalPlayer == null) return false;
			// All three checks must pass: a vent nearby, an entry for the player, and a non-null
			// m_ValueOrder in it.
			if (!MerchantClass.IsNearVent(PlayerControl.LocalPlayer)) return false;
			// The key is checked before indexing so a missing entry returns false instead of
			// hitting the indexer.
			if (!MerchantClass.wrapperInitializer.ContainsKey(PlayerControl.LocalPlayer.PlayerId)) return false;
			// The null-conditional operator also covers an entry stored as null.
			if (MerchantClass.wrapperInitializer[PlayerControl.LocalPlayer.PlayerId]?.m_ValueOrder == null) return false;
			return base.CanUse();
		}
	}
}
