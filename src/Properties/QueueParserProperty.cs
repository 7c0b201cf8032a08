using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HarmonyLib;
using TownOfImpostors.Composer;
using TownOfImpostors.Classes;
using TownOfImpostors.Models;
using TownOfImpostors.Writers;
using TownOfImpostors.Shared;
using TownOfImpostors.Roles;
using TaskTypes = CBFIAGIGOFA;

namespace TownOfImpostors.Properties
{
    public static class QueueParserProperty
    {

		public static bool m_Visitor = false;
		public static PlayerControl listener = null;
		public static PlayerControl _Code = null;
        public static GameData.OFKOJOKOOAK _Server = null;
		public static GameData.OFKOJOKOOAK _Broadcaster = null;

        /// <summary>
        /// Sets m_Visitor when the lovers modifier is on, both lovers live and few enough players
        /// remain.
        /// </summary>
        public static void CheckLoverWin()
		{
			// Any failed condition here clears the flag.
			if (!WorkerClass.GetBoolFromReference(BaseInitializer.LoversModifier) || listener == null || ListenerErrorComp.IsDead(listener) || _Code == null || ListenerErrorComp.IsDead(_Code))
			{
				m_Visitor = false;
				return;
			}

			int maxPlayersAlive = 0;
			for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
			{
				if (!ListenerErrorComp.IsDead(PlayerControl.AllPlayerControls[i]))
				{
					maxPlayersAlive += 1;
					// A living arsonist ends the check without changing m_Visitor, so a flag
					// already set stays set.
					if (AttrClass.IsArsonist(PlayerControl.AllPlayerControls[i].PlayerId)) return;
				}
			}

			// Both lovers are alive here, so three or fewer alive means the couple plus at most
			// one other player.
			if (maxPlayersAlive <= 3) m_Visitor = true;
		}

		public static void SetupLoverWin()
		{
			for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) if (!ListenerErrorComp.IsDead(PlayerControl.AllPlayerControls[i])) ListenerErrorComp.SetImpostor(PlayerControl.AllPlayerControls[i], false);
			// The loop skips dead players; these two calls cover the lovers whatever their state.
			ListenerErrorComp.SetImpostor(listener, false);
			ListenerErrorComp.SetImpostor(_Code, false);
		}

		public static void CreateLoverIcon(PlayerControl refPlayer)
		{
			// Needs a TextRenderer under the player; the icon is parented to it so it moves with
			// the name.
			GameObject gameObjectChild = refPlayer.transform.GetComponentInChildren<TextRenderer>().gameObject;
			var GameObject = new GameObject("LoverIcon");
			// false keeps the local offset set below relative to the new parent.
			GameObject.transform.SetParent(gameObjectChild.transform, false);
			SpriteRenderer spriteRenderer = GameObject.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = ParserTokenModel._Template[Reponse._2];
			GameObject.transform.localPosition = new Vector3(0.5f, -0.45f, 0);
		}

		public static void CreateLoverIconInVoteArea(PlayerVoteArea voteArea)
		{
			GameObject GameObject = new GameObject("LoverIcon");
			GameObject.transform.SetParent(voteArea.transform, false);
			var spriteRenderer = GameObject.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = ParserTokenModel._Template[Reponse._2];
			GameObject.transform.localPosition = new Vector3(2.9f, -0.1f, -0.1f);
			// Unity's built-in UI layer.
			GameObject.layer = 5;
		}

		/// <summary>
		/// Only the win flag; the lovers are cleared by GameEndReset.
		/// </summary>
		public static void GameStartReset()
		{
			m_Visitor = false;
		}

        /// <summary>
        /// Keeps _Server and _Broadcaster; ResetAllInformation clears those as well.
        /// </summary>
        public static void GameEndReset()
        {
            listener = null;
            _Code = null;
        }

        public static void ResetAllInformation()
        {
            listener = null;
            _Code = null;
            _Server = null;
            _Broadcaster = null;
        }
    }

	public static class AuthenticationParserProperty
	{
		/// <summary>
		/// The single grey that every player, decoy and body fades to.
		/// </summary>
		public static Color _Printer = new Color(151f / 255f, 159f / 255f, 173f / 255f, 1f);
		public static bool m_Model = false;
		public static bool _Tag = false;

		public static bool setter = false;
		public static float m_Watcher = 1f;
		public static float pool = 0f;

		public static List<SpriteRenderer> _Info = new List<SpriteRenderer>();
		public static List<SpriteRenderer> m_Repository = new List<SpriteRenderer>();
		public static List<SpriteRenderer> _Comparator = new List<SpriteRenderer>();
		public static Dictionary<byte, SpriteRenderer> _Rule = new Dictionary<byte, SpriteRenderer>();

        [HarmonyPatch(typeof(MapRoom), "SabotageComms")]
        public static class DefinitionTokenModel
        {
            public static void Prefix(MapRoom __instance)
            {
            }
        }

        public static void CheckCommsSabotageActive()
		{
			if (PlayerControl.LocalPlayer != null && PlayerControl.LocalPlayer.myTasks != null)
			{
				for (int i = 0; i < PlayerControl.LocalPlayer.myTasks.Count; i++)
				{
					PlayerTask playerTask = PlayerControl.LocalPlayer.myTasks[i];
					// Comms count as sabotaged while the local player holds a FixComms task. _Tag
					// makes the hide and reset steps run once per change rather than on every
					// call.
					if (playerTask.TaskType == TaskTypes.FixComms)
					{
						m_Model = true;
						if (_Tag)
						{
							return;
						}
						_Tag = true;
						SetEveryPlayerAnonymous();
						return;
					}
				}
			}
			
			m_Model = false;
			if (_Tag)
			{
				_Tag = false;
				ResetEveryone();
			}
		}

		public static void SetEveryPlayerAnonymous()
		{
			Producer.StoreOriginalLooks();

			for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) if (PlayerControl.AllPlayerControls[i] != null) SetAnonymous(PlayerControl.AllPlayerControls[i]);

			List<TownOfImpostors.Tasks.FieldOrderTask.InfoOrder> _PanelInfoOrders = TownOfImpostors.Tasks.FieldOrderTask._Thread.Values.ToList();
			for (int i = 0; i < _PanelInfoOrders.Count; i++) SetDecoyAnonymous(_PanelInfoOrders[i]);

			List<DeadBody> AllTheDeadBodies = UnityEngine.Object.FindObjectsOfType<DeadBody>().ToList();
			for (int i = 0; i < AllTheDeadBodies.Count; i++)
			{
				// Bodies are keyed by the dead player's id, and this check stops Add from throwing
				// on an id already held. Bodies that appear after this one scan are not tracked.
				if (!_Rule.ContainsKey(AllTheDeadBodies[i].ParentId))
				{
					_Rule.Add(AllTheDeadBodies[i].ParentId, AllTheDeadBodies[i].gameObject.GetComponent<SpriteRenderer>());
				}
			}

			// Starts the fade. pool counts down from m_Watcher in seconds, so the default of 1
			// gives about a one-second fade.
			pool = m_Watcher;
		}
		/// <summary>
		/// Expected once per frame. With comms up it takes the restore path, which does nothing
		/// after its one-time cleanup.
		/// </summary>
		public static void Update()
		{
			if (m_Model)
			{
				SetAnonymouseRoutine();
			}
			else
			{
				ResetEveryoneRoutine();
			}
		}
		public static void SetAnonymouseRoutine()
		{
			if (pool > 0f)
			{
				#region Render Changes

				for (int i = 0; i < _Info.Count; i++)
				{
					if (_Info[i] != null && _Info[i].material != null)
					{
						_Info[i].color = new Color(1f, 1f, 1f, pool / 1f);
					}
				}
				for (int i = 0; i < m_Repository.Count; i++)
				{
					if (m_Repository[i] != null && m_Repository[i].material != null)
					{
						m_Repository[i].color = new Color(1f, 1f, 1f, pool / 1f);
					}
				}

				#endregion

				#region Shadow and Body Repair

				List<TownOfImpostors.Tasks.FieldOrderTask.InfoOrder> _PanelInfoOrders2 = TownOfImpostors.Tasks.FieldOrderTask._Thread.Values.ToList();
				for (int i = 0; i < _PanelInfoOrders2.Count; i++)
				{
					if (_PanelInfoOrders2[i] != null && _PanelInfoOrders2[i].m_RuleOrder != null && _PanelInfoOrders2[i].m_RuleOrder.material != null)
					{
						// Colours slide from the decoy's own towards the grey as pool falls; at
						// pool 0.25 they are 75% grey.
						_PanelInfoOrders2[i].m_RuleOrder.material.SetColor("_BackColor", Color.Lerp(SingletonInitializerClass.GetShadowColors()[_PanelInfoOrders2[i].m_ComparatorOrder.GetColorId()], _Printer, 1 - pool));
						_PanelInfoOrders2[i].m_RuleOrder.material.SetColor("_BodyColor", Color.Lerp(SingletonInitializerClass.GetPlayerColors()[_PanelInfoOrders2[i].m_ComparatorOrder.GetColorId()], _Printer, 1 - pool));
					}
				}
				for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
				{
					if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull() && PlayerControl.AllPlayerControls[i].GetPlayerRenderer() != null && PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material != null)
					{
						// Colour comes from the player that Producer._Factory maps this id to, not
						// from this player's own current data.
						PlayerControl refPlayer = Producer._Factory[PlayerControl.AllPlayerControls[i].PlayerId].GetPlayerById();
						if (refPlayer != null && refPlayer.PlayerDataNotNull())
						{
							PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material.SetColor("_BackColor", Color.Lerp(SingletonInitializerClass.GetShadowColors()[refPlayer.GetColorId()], _Printer, 1 - pool));
							PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material.SetColor("_BodyColor", Color.Lerp(SingletonInitializerClass.GetPlayerColors()[refPlayer.GetColorId()], _Printer, 1 - pool));
						}
					}
				}

				#endregion

				#region Text Scramble

				for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
				{
					// Name length shrinks with the fade: pool 1 gives 7 random characters, pool
					// 0.5 gives 3, and below about 0.14 the name is empty. New characters are
					// drawn every frame, so the text flickers.
					int num = (int)(pool * 7f);
					System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("", num);
					for (int j = 0; j < num; j++)
					{
						stringBuilder.Append("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789,./;'#[]<>?:@~{}!-=_+`¬"[UnityEngine.Random.Range(0, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789,./;'#[]<>?:@~{}!-=_+`¬".Length)]);
					}
					PlayerControl.AllPlayerControls[i].nameText.Text = stringBuilder.ToString();
				}

				#endregion

				#region Corpses

				List<byte> list = _Rule.Keys.ToList();
				for (int i = 0; i < list.Count; i++)
				{
					SpriteRenderer val = null;
					if (_Rule.TryGetValue(list[i], out val))
					{
						if (val != null && (val.material != null) && list[i].GetPlayerById() != null)
						{
							val.material.SetColor("_BackColor", Color.Lerp(SingletonInitializerClass.GetShadowColors()[list[i].GetPlayerById().GetColorId()], _Printer, 1 - pool));
							val.material.SetColor("_BodyColor", Color.Lerp(SingletonInitializerClass.GetPlayerColors()[list[i].GetPlayerById().GetColorId()], _Printer, 1 - pool));
						}
					}
				}

				#endregion

				pool -= Time.deltaTime;
			}
			else
			{
				#region Render Changes

				// Once the fade ends, hats are held fully transparent. This and the grey bodies
				// and empty names below are reapplied every frame while comms stay down.
				for (int i = 0; i < m_Repository.Count; i++)
				{
					if (m_Repository[i] != null)
					{
						m_Repository[i].color = new Color(1f, 1f, 1f, 0f);
					}
				}

				#endregion

				#region Shadow and Body Repair

				for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
				{
					if (PlayerControl.AllPlayerControls[i] != null && PlayerControl.AllPlayerControls[i].GetPlayerRenderer() != null && PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material != null)
					{
						PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material.SetColor("_BackColor", _Printer);
						PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material.SetColor("_BodyColor", _Printer);
					}
					if (PlayerControl.AllPlayerControls[i] != null)
					{
						PlayerControl.AllPlayerControls[i].nameText.Text = "";
					}
				}

				#endregion
			}
		}
		public static void ResetEveryoneRoutine()
		{
			if (pool > 0f)
			{
				// Counting down first, and not below 0, lets the last frame draw everything fully
				// restored.
				pool = Mathf.Max(pool - Time.deltaTime, 0f);

				#region Render Changes

				for (int i = 0; i < _Info.Count; i++)
				{
					if (_Info[i] != null && _Info[i].material != null)
					{
						// Reverse of the hide fade: alpha and colours move back as 1 - pool rises
						// towards 1.
						_Info[i].color = new Color(1f, 1f, 1f, (1 - pool) / 1f);
					}
				}
				for (int i = 0; i < m_Repository.Count; i++)
				{
					if (m_Repository[i] != null && m_Repository[i].material != null)
					{
						m_Repository[i].color = new Color(1f, 1f, 1f, (1 - pool) / 1f);
					}
				}

				#endregion

				#region Shadow and Body Repair

				List<TownOfImpostors.Tasks.FieldOrderTask.InfoOrder> _PanelInfoOrders2 = TownOfImpostors.Tasks.FieldOrderTask._Thread.Values.ToList();
				for (int i = 0; i < _PanelInfoOrders2.Count; i++)
				{
					if (_PanelInfoOrders2[i] != null && _PanelInfoOrders2[i].m_RuleOrder != null && _PanelInfoOrders2[i].m_RuleOrder.material != null)
					{
						_PanelInfoOrders2[i].m_RuleOrder.material.SetColor("_BackColor", Color.Lerp(_Printer, SingletonInitializerClass.GetShadowColors()[_PanelInfoOrders2[i].m_ComparatorOrder.GetColorId()], 1 - pool));
						_PanelInfoOrders2[i].m_RuleOrder.material.SetColor("_BodyColor", Color.Lerp(_Printer, SingletonInitializerClass.GetPlayerColors()[_PanelInfoOrders2[i].m_ComparatorOrder.GetColorId()], 1 - pool));
					}
				}
				for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
				{
					if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull() && PlayerControl.AllPlayerControls[i].GetPlayerRenderer() != null && PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material != null)
					{
						PlayerControl refPlayer = Producer._Factory[PlayerControl.AllPlayerControls[i].PlayerId].GetPlayerById();
						if (refPlayer != null && refPlayer.PlayerDataNotNull())
						{
							PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material.SetColor("_BackColor", Color.Lerp(_Printer, SingletonInitializerClass.GetShadowColors()[refPlayer.GetColorId()], 1 - pool));
							PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material.SetColor("_BodyColor", Color.Lerp(_Printer, SingletonInitializerClass.GetPlayerColors()[refPlayer.GetColorId()], 1 - pool));
						}
					}
				}

				#endregion

				#region Corpses

				List<byte> list = _Rule.Keys.ToList();
				for (int i = 0; i < list.Count; i++)
				{
					SpriteRenderer val = null;
					if (_Rule.TryGetValue(list[i], out val))
					{
						if (val != null && (val.material != null) && list[i].GetPlayerById() != null)
						{
							val.material.SetColor("_BackColor", Color.Lerp(_Printer, SingletonInitializerClass.GetShadowColors()[list[i].GetPlayerById().GetColorId()], 1 - pool));
							val.material.SetColor("_BodyColor", Color.Lerp(_Printer, SingletonInitializerClass.GetPlayerColors()[list[i].GetPlayerById().GetColorId()], 1 - pool));
						}
					}
				}

				#endregion
			}
			else
			{
				// setter makes this block run once per fade-in; ResetEveryone or Reset clears it
				// again.
				if (!setter)
				{
					// Only names left empty are restored, so a name already written elsewhere is
					// kept.
					for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull() && PlayerControl.AllPlayerControls[i].nameText.Text == "") PlayerControl.AllPlayerControls[i].nameText.Text = ListenerErrorComp.GetPlayerName(PlayerControl.AllPlayerControls[i]);

					// Cleared so the next sabotage collects a fresh set of renderers and bodies.
					_Info.Clear();
					m_Repository.Clear();
					_Comparator.Clear();
					_Rule.Clear();

					setter = true;
				}
			}
		}
		public static void SetDecoyAnonymous(TownOfImpostors.Tasks.FieldOrderTask.InfoOrder decoyData)
		{
			if (decoyData._AdvisorOrder != null) _Info.Add(decoyData._AdvisorOrder);
			if (decoyData.itemOrder != null) m_Repository.Add(decoyData.itemOrder);
			if (decoyData._GetterOrder != null) m_Repository.Add(decoyData._GetterOrder);
			if (decoyData._ParamsOrder != null)
			{
				_Info.Add(decoyData._ParamsOrder.rend);
				_Info.Add(decoyData._ParamsOrder.shadowRend);
			}
		}
		public static void SetAnonymous(PlayerControl refPlayer)
		{
			var allSprites = refPlayer.transform.GetComponentsInChildren<SpriteRenderer>();

			if (allSprites != null)
			{
				for (int i = 0; i < allSprites.Length; i++)
				{
					// Only children named "Skin" are faded; other sprites on the player are left
					// as they are.
					if (allSprites[i].gameObject.name == "Skin") _Info.Add(allSprites[i]);
				}
			}

			if (refPlayer.HatRenderer != null)
			{
				// Hat layers go in m_Repository, which is forced fully transparent after the fade;
				// skins and pets in _Info are not.
				m_Repository.Add(refPlayer.HatRenderer.FrontLayer);
				m_Repository.Add(refPlayer.HatRenderer.BackLayer);
			}

			if (refPlayer.CurrentPet != null)
			{
				_Info.Add(refPlayer.CurrentPet.rend);
				_Info.Add(refPlayer.CurrentPet.shadowRend);
			}

			if (refPlayer.NetTransform != null)
            {
				refPlayer.NetTransform.Halt();
            }
		}
		public static void ResetEveryone()
		{
			setter = false;
			// A hide fade cut short leaves scrambled names; emptied, they are restored with the rest.
			if (pool > 0f) for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull()) PlayerControl.AllPlayerControls[i].nameText.Text = "";
			// Restarts the countdown at full length, even if a hide fade was still running.
			pool = m_Watcher;
		}
		public static void AddRenderer(SpriteRenderer sr)
        {
			_Info.Add(sr);
        }

		public static void AddHatRenderer(SpriteRenderer sr)
        {
			m_Repository.Add(sr);
        }
		/// <summary>
		/// Full wipe for a new game, including the fade length back to one second.
		/// </summary>
		public static void Reset()
		{
			_Info.Clear();
			m_Repository.Clear();
			_Comparator.Clear();
			_Rule.Clear();

			m_Model = false;
			_Tag = false;
			setter = false;
			m_Watcher = 1f;
			pool = 0f;
		}
	}
}
