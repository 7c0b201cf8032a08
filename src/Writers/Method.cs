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
using UnityEngine;

namespace TownOfImpostors.Writers
{
	public class Method : PrinterPropertyWriter
	{
		public Method(CodeInitializer category, HudManager hudManager, BaseInitializer cooldownReference, Reponse spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void Setup()
		{
			base.Setup();
			// While m_InterceptorInitializer is set, the callback only clears it and skips one
			// cooldown start; every later call starts the cooldown.
			m_RefInitializer = 
				delegate
				{
					if (m_InterceptorInitializer) m_InterceptorInitializer = false;
					else StartCooldown();
				};
		}

		public override void OnClickAction()
		{
			if (CanUse() && !RateSingleton())
			{
				IteratorParamRole.RpcCreateDecoy(PlayerControl.LocalPlayer);
				StartCooldown();
			}
		}

		public override bool ButtonEnabled()
		{
			// Hidden once the local player has an entry in FieldOrderTask._Thread; Policy uses the
			// opposite check, so at most one of the two buttons shows.
			if (PlayerControl.LocalPlayer == null || (ListenerErrorComp.IsImpostor(PlayerControl.LocalPlayer) && !WorkerClass.GetBoolFromReference(BaseInitializer.DecoyAbility)) || FieldOrderTask._Thread.ContainsKey(PlayerControl.LocalPlayer.PlayerId)) return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			// Cannot be used from inside a vent or while MerchantClass.attributeInitializer is
			// set.
			if (PlayerControl.LocalPlayer == null || PlayerControl.LocalPlayer.inVent || MerchantClass.attributeInitializer) return false;
			return base.CanUse();
		}
	}
}
