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

namespace TownOfImpostors.Composer
{
	public class Error : PrinterPropertyWriter
	{
		public Error(CodeInitializer category, HudManager hudManager, BaseInitializer cooldownReference, Reponse spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void OnClickAction()
		{
			// No cooldown is started here, unlike the decoy and body buttons.
			if (CanUse() && !RateSingleton()) IteratorParamRole.RpcIgnite();
		}

		public override bool ButtonEnabled()
		{
			if (PlayerControl.LocalPlayer == null) return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			// Usable only while PropertyTokenModel._Connection is true, on top of the base checks.
			if (PlayerControl.LocalPlayer == null || !PropertyTokenModel._Connection) return false;
			return base.CanUse();
		}
	}
}
