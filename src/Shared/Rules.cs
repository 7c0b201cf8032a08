using System;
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

namespace TownOfImpostors.Shared
{
	public class Rules : PrinterPropertyWriter
	{
		public TextRenderer _Parser = null;
		public Rules(CodeInitializer category, HudManager hudManager, BaseInitializer cooldownReference, Reponse spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }

		public override void Setup()
		{
			base.Setup();
			// Extra label cloned from the timer text and parented to the button, used to show
			// PropertyTokenModel._Filter.
			_Parser = UnityEngine.Object.Instantiate(m_ContextInitializer.TimerText,m_ContextInitializer.transform);
			_Parser.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			// World-space offset applied after parenting, so it moves relative to the cloned timer
			// position.
			_Parser.transform.position += new Vector3(-0.3f, 0.15f, 0f);
			_Parser.Color = new Color(1f,0.2f,0f,1f);
			_Parser.Text = "";
		}

		public override void OnClickAction()
		{
			// _Test is checked again after CanUse before dousing.
			if (CanUse() && !RateSingleton() && PropertyTokenModel._Test != null) PropertyTokenModel.StartDousing(PropertyTokenModel._Test);
		}

		public override bool ButtonEnabled()
		{
			if (PlayerControl.LocalPlayer == null) return false;
			return base.ButtonEnabled();
		}

		public override bool CanUse()
		{
			// The label refreshes on every CanUse call and stays blank when ArsonistMustRefuel is
			// off.
			if (WorkerClass.GetBoolFromReference(BaseInitializer.ArsonistMustRefuel) && _Parser != null) _Parser.Text = PropertyTokenModel._Filter.ToString();
			else if (_Parser != null) _Parser.Text = "";
			// With refuelling required, a _Filter of zero or below blocks use; _Global blocks use
			// in every case.
			if (PlayerControl.LocalPlayer == null || PropertyTokenModel._Global || (WorkerClass.GetBoolFromReference(BaseInitializer.ArsonistMustRefuel) && !(PropertyTokenModel._Filter > 0))) return false;
			if (PropertyTokenModel._Test != null)
			{
				// Distance uses local positions in 2D, e.g. a target offset (0.6, 0.8) is exactly
				// 1 and still allowed.
				float distance = Vector2.Distance(PropertyTokenModel._Test.transform.localPosition, PlayerControl.LocalPlayer.transform.localPosition);
				if (distance > 1) return false;
				return base.CanUse();
			}
			// No target means the button is never usable.
			return false;
		}
	}
}
