/*
 * Holds two static classes. LoverPair tracks the two lovers, decides when they win and attaches
 * heart icons. CommsAnonymity hides player identities while comms are sabotaged: skins, hats and
 * pets fade out, bodies turn grey, and names are scrambled and then blanked. Afterwards it fades
 * everything back. CheckCommsSabotageActive notices each change and calls SetEveryPlayerAnonymous
 * or ResetEveryone, which register renderers and restart fadeTimeLeft. Update then steps the
 * matching routine by Time.deltaTime on each call. Colours for live players come through
 * DisguiseState._DisguisedAs.
 */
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
    public static class LoverPair
    {

		/// <summary>
		/// Set only by CheckLoverWin. It is cleared by GameStartReset and whenever CheckLoverWin
		/// finds the lovers missing or dead.
		/// </summary>
		public static bool m_LoversWin = false;
		public static PlayerControl firstLover = null;
		public static PlayerControl _SecondLover = null;
        /// <summary>
        /// Cleared only by ResetAllInformation; GameEndReset leaves both info fields as they are.
        /// </summary>
        public static GameData.OFKOJOKOOAK _FirstLoverInfo = null;
		public static GameData.OFKOJOKOOAK _SecondLoverInfo = null;

        /// <summary>
        /// Sets m_LoversWin when the lovers modifier is on, both lovers live and few enough players
        /// remain.
        /// </summary>
        public static void CheckLoverWin()
		{
			if (!OptionTables.GetBoolFromReference(CustomOptionId.LoversModifier) || firstLover == null || PlayerControlExtensions.IsDead(firstLover) || _SecondLover == null || PlayerControlExtensions.IsDead(_SecondLover))
			{
				m_LoversWin = false;
				return;
			}

			// Every living player is counted, the two lovers included.
			int playersAlive = 0;
			for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
			{
				if (!PlayerControlExtensions.IsDead(PlayerControl.AllPlayerControls[i]))
				{
					playersAlive += 1;
					// A living arsonist ends the check without changing m_LoversWin, so a flag
					// already set stays set.
					if (RoleRegistry.IsArsonist(PlayerControl.AllPlayerControls[i].PlayerId)) return;
				}
			}

			// Example: the two lovers and one other player alive gives 3, so the flag is set. With
			// 4 alive the flag is left as it was, not cleared.
			if (playersAlive <= 3) m_LoversWin = true;
		}

		/// <summary>
		/// Clears the impostor flag on every living player. It then clears it on both lovers again,
		/// which also covers a lover who is dead.
		/// </summary>
		public static void SetupLoverWin()
		{
			for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) if (!PlayerControlExtensions.IsDead(PlayerControl.AllPlayerControls[i])) PlayerControlExtensions.SetImpostor(PlayerControl.AllPlayerControls[i], false);
			PlayerControlExtensions.SetImpostor(firstLover, false);
			PlayerControlExtensions.SetImpostor(_SecondLover, false);
		}

		/// <summary>
		/// Adds a heart sprite as a child of the first TextRenderer found under the player. Because
		/// SetParent keeps local values, the offset (0.5, -0.45) is measured from the name text.
		/// Each call adds another icon; there is no check for one that already exists.
		/// </summary>
		public static void CreateLoverIcon(PlayerControl refPlayer)
		{
			GameObject nameObject = refPlayer.transform.GetComponentInChildren<TextRenderer>().gameObject;
			var loverIcon = new GameObject("LoverIcon");
			loverIcon.transform.SetParent(nameObject.transform, false);
			SpriteRenderer spriteRenderer = loverIcon.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = CustomSprites._Sprites[SpriteName.LoversHeart];
			loverIcon.transform.localPosition = new Vector3(0.5f, -0.45f, 0);
		}

		public static void CreateLoverIconInVoteArea(PlayerVoteArea voteArea)
		{
			GameObject loverIcon = new GameObject("LoverIcon");
			loverIcon.transform.SetParent(voteArea.transform, false);
			var spriteRenderer = loverIcon.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = CustomSprites._Sprites[SpriteName.LoversHeart];
			loverIcon.transform.localPosition = new Vector3(2.9f, -0.1f, -0.1f);
			// Layer 5 is Unity's built-in UI layer.
			loverIcon.layer = 5;
		}

		public static void GameStartReset()
		{
			m_LoversWin = false;
		}

        /// <summary>
        /// Keeps _FirstLoverInfo and _SecondLoverInfo; ResetAllInformation clears those as well.
        /// </summary>
        public static void GameEndReset()
        {
            firstLover = null;
            _SecondLover = null;
        }

        /// <summary>
        /// Clears both lovers and their info objects. m_LoversWin is left unchanged.
        /// </summary>
        public static void ResetAllInformation()
        {
            firstLover = null;
            _SecondLover = null;
            _FirstLoverInfo = null;
            _SecondLoverInfo = null;
        }
    }

	public static class CommsAnonymity
	{
		/// <summary>
		/// Components are divided by 255 to get Unity's 0 to 1 range, for example 151 / 255 ≈
		/// 0.592.
		/// </summary>
		public static Color _AnonymousGrey = new Color(151f / 255f, 159f / 255f, 173f / 255f, 1f);
		public static bool m_CommsSabotaged = false;
		/// <summary>
		/// Records whether the hide step has already run for the current sabotage. It is used to
		/// detect changes in CheckCommsSabotageActive.
		/// </summary>
		public static bool _AnonymityApplied = false;

		/// <summary>
		/// Set once the final restore block in ResetEveryoneRoutine has run. ResetEveryone and
		/// Reset clear it.
		/// </summary>
		public static bool restoreDone = false;
		/// <summary>
		/// Both the hide fade and the reveal fade start fadeTimeLeft at this value.
		/// </summary>
		public static float m_FadeDuration = 1f;
		/// <summary>
		/// A value above 0 means a fade is in progress. At 0 or below, each routine runs its
		/// settled branch.
		/// </summary>
		public static float fadeTimeLeft = 0f;

		/// <summary>
		/// Skin and pet renderers. Both fades set their alpha, and they are cleared after the
		/// restore.
		/// </summary>
		public static List<SpriteRenderer> _FadeRenderers = new List<SpriteRenderer>();
		/// <summary>
		/// Hat layers. Their alpha is also forced to 0 on every call once the hide fade ends.
		/// </summary>
		public static List<SpriteRenderer> m_HatRenderers = new List<SpriteRenderer>();
		public static List<SpriteRenderer> _Comparator = new List<SpriteRenderer>();
		/// <summary>
		/// Corpse renderers keyed by the owning player's id. Only the first renderer seen for an id
		/// is kept.
		/// </summary>
		public static Dictionary<byte, SpriteRenderer> _BodyRenderers = new Dictionary<byte, SpriteRenderer>();

        [HarmonyPatch(typeof(MapRoom), "SabotageComms")]
        public static class MapRoomSabotageCommsPatch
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
					// Comms count as sabotaged while the local player holds a FixComms task. _AnonymityApplied
					// makes the hide and reset steps run once per change rather than on every
					// call.
					if (playerTask.TaskType == TaskTypes.FixComms)
					{
						m_CommsSabotaged = true;
						if (_AnonymityApplied)
						{
							return;
						}
						_AnonymityApplied = true;
						SetEveryPlayerAnonymous();
						return;
					}
				}
			}
			
			// Reached when there is no local player, no task list, or no FixComms task.
			// ResetEveryone runs only on the change from applied to not applied.
			m_CommsSabotaged = false;
			if (_AnonymityApplied)
			{
				_AnonymityApplied = false;
				ResetEveryone();
			}
		}

		/// <summary>
		/// Taking the snapshots first gives ClearAllDisguises something to restore later. It also
		/// makes sure _DisguisedAs has an entry for every player before the routines index it.
		/// </summary>
		public static void SetEveryPlayerAnonymous()
		{
			DisguiseState.StoreOriginalLooks();

			// Nothing prevents duplicates here: each call appends again. The lists are emptied
			// only after a completed restore or by Reset.
			for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) if (PlayerControl.AllPlayerControls[i] != null) SetAnonymous(PlayerControl.AllPlayerControls[i]);

			List<TownOfImpostors.Tasks.DecoyManager.DecoyInfo> decoys = TownOfImpostors.Tasks.DecoyManager._Decoys.Values.ToList();
			for (int i = 0; i < decoys.Count; i++) SetDecoyAnonymous(decoys[i]);

			// Scans the scene for all dead bodies. Bodies whose ids are already registered are
			// left alone.
			List<DeadBody> deadBodies = UnityEngine.Object.FindObjectsOfType<DeadBody>().ToList();
			for (int i = 0; i < deadBodies.Count; i++)
			{
				if (!_BodyRenderers.ContainsKey(deadBodies[i].ParentId))
				{
					_BodyRenderers.Add(deadBodies[i].ParentId, deadBodies[i].gameObject.GetComponent<SpriteRenderer>());
				}
			}

			// Starts the fade. fadeTimeLeft counts down from m_FadeDuration in seconds, so the default of 1
			// gives about a one-second fade.
			fadeTimeLeft = m_FadeDuration;
		}
		/// <summary>
		/// m_CommsSabotaged alone picks the routine, so the reveal routine runs on every call
		/// whenever comms are not sabotaged.
		/// </summary>
		public static void Update()
		{
			if (m_CommsSabotaged)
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
			if (fadeTimeLeft > 0f)
			{
				#region Render Changes

				for (int i = 0; i < _FadeRenderers.Count; i++)
				{
					if (_FadeRenderers[i] != null && _FadeRenderers[i].material != null)
					{
						// Alpha follows the time left. With 0.4 left, skins and pets are drawn at
						// 40% opacity.
						_FadeRenderers[i].color = new Color(1f, 1f, 1f, fadeTimeLeft / 1f);
					}
				}
				for (int i = 0; i < m_HatRenderers.Count; i++)
				{
					if (m_HatRenderers[i] != null && m_HatRenderers[i].material != null)
					{
						m_HatRenderers[i].color = new Color(1f, 1f, 1f, fadeTimeLeft / 1f);
					}
				}

				#endregion

				#region Shadow and Body Repair

				// Decoy colours come from the decoy player's colour id, used as an index into the
				// shadow and body palettes.
				List<TownOfImpostors.Tasks.DecoyManager.DecoyInfo> decoys = TownOfImpostors.Tasks.DecoyManager._Decoys.Values.ToList();
				for (int i = 0; i < decoys.Count; i++)
				{
					if (decoys[i] != null && decoys[i].m_BodyRenderer != null && decoys[i].m_BodyRenderer.material != null)
					{
						// Colours slide from the decoy's own towards the grey as fadeTimeLeft falls; at
						// fadeTimeLeft 0.25 they are 75% grey.
						decoys[i].m_BodyRenderer.material.SetColor("_BackColor", Color.Lerp(GameValues.GetShadowColors()[decoys[i].m_DecoyPlayer.GetColorId()], _AnonymousGrey, 1 - fadeTimeLeft));
						decoys[i].m_BodyRenderer.material.SetColor("_BodyColor", Color.Lerp(GameValues.GetPlayerColors()[decoys[i].m_DecoyPlayer.GetColorId()], _AnonymousGrey, 1 - fadeTimeLeft));
					}
				}
				for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
				{
					if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull() && PlayerControl.AllPlayerControls[i].GetPlayerRenderer() != null && PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material != null)
					{
						// Colour comes from the player that DisguiseState._DisguisedAs maps this id to, not
						// from this player's own current data.
						PlayerControl refPlayer = DisguiseState._DisguisedAs[PlayerControl.AllPlayerControls[i].PlayerId].GetPlayerById();
						if (refPlayer != null && refPlayer.PlayerDataNotNull())
						{
							PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material.SetColor("_BackColor", Color.Lerp(GameValues.GetShadowColors()[refPlayer.GetColorId()], _AnonymousGrey, 1 - fadeTimeLeft));
							PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material.SetColor("_BodyColor", Color.Lerp(GameValues.GetPlayerColors()[refPlayer.GetColorId()], _AnonymousGrey, 1 - fadeTimeLeft));
						}
					}
				}

				#endregion

				#region Text Scramble

				for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
				{
					// Name length shrinks with the fade: fadeTimeLeft 1 gives 7 random characters, fadeTimeLeft
					// 0.5 gives 3, and below about 0.14 the name is empty. New characters are
					// drawn every frame, so the text flickers.
					int nameLength = (int)(fadeTimeLeft * 7f);
					System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("", nameLength);
					for (int j = 0; j < nameLength; j++)
					{
						// Each character is picked at random from a fixed character set.
						// Random.Range with integers excludes its upper bound, so the index always
						// stays inside the string.
						stringBuilder.Append("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789,./;'#[]<>?:@~{}!-=_+`¬"[UnityEngine.Random.Range(0, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789,./;'#[]<>?:@~{}!-=_+`¬".Length)]);
					}
					PlayerControl.AllPlayerControls[i].nameText.Text = stringBuilder.ToString();
				}

				#endregion

				#region Corpses

				// Corpses use their own player's colour, not the _DisguisedAs mapping.
				List<byte> bodyIds = _BodyRenderers.Keys.ToList();
				for (int i = 0; i < bodyIds.Count; i++)
				{
					SpriteRenderer bodyRenderer = null;
					if (_BodyRenderers.TryGetValue(bodyIds[i], out bodyRenderer))
					{
						if (bodyRenderer != null && (bodyRenderer.material != null) && bodyIds[i].GetPlayerById() != null)
						{
							bodyRenderer.material.SetColor("_BackColor", Color.Lerp(GameValues.GetShadowColors()[bodyIds[i].GetPlayerById().GetColorId()], _AnonymousGrey, 1 - fadeTimeLeft));
							bodyRenderer.material.SetColor("_BodyColor", Color.Lerp(GameValues.GetPlayerColors()[bodyIds[i].GetPlayerById().GetColorId()], _AnonymousGrey, 1 - fadeTimeLeft));
						}
					}
				}

				#endregion

				// The drawing above used the value from before this step. The next call with the
				// value at 0 or below switches to the settled branch.
				fadeTimeLeft -= Time.deltaTime;
			}
			else
			{
				#region Render Changes

				// The settled branch runs on every call while comms stay sabotaged. Hats stay
				// transparent, players stay fully grey and names stay empty, even if other code
				// changes them.
				for (int i = 0; i < m_HatRenderers.Count; i++)
				{
					if (m_HatRenderers[i] != null)
					{
						m_HatRenderers[i].color = new Color(1f, 1f, 1f, 0f);
					}
				}

				#endregion

				#region Shadow and Body Repair

				// Every player is set to plain grey here, whatever their disguise mapping. Decoys
				// and corpses keep the colour from the last fade frame.
				for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
				{
					if (PlayerControl.AllPlayerControls[i] != null && PlayerControl.AllPlayerControls[i].GetPlayerRenderer() != null && PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material != null)
					{
						PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material.SetColor("_BackColor", _AnonymousGrey);
						PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material.SetColor("_BodyColor", _AnonymousGrey);
					}
					if (PlayerControl.AllPlayerControls[i] != null)
					{
						PlayerControl.AllPlayerControls[i].nameText.Text = "";
					}
				}

				#endregion
			}
		}
		/// <summary>
		/// Mirrors the hide fade. Colours lerp from grey back to the palette colour, with 1 -
		/// fadeTimeLeft going from 0 to 1.
		/// </summary>
		public static void ResetEveryoneRoutine()
		{
			if (fadeTimeLeft > 0f)
			{
				// Counting down first, and not below 0, lets the last frame draw everything fully
				// restored.
				fadeTimeLeft = Mathf.Max(fadeTimeLeft - Time.deltaTime, 0f);

				#region Render Changes

				for (int i = 0; i < _FadeRenderers.Count; i++)
				{
					if (_FadeRenderers[i] != null && _FadeRenderers[i].material != null)
					{
						// Reverse of the hide fade: alpha and colours move back as 1 - fadeTimeLeft rises
						// towards 1.
						_FadeRenderers[i].color = new Color(1f, 1f, 1f, (1 - fadeTimeLeft) / 1f);
					}
				}
				for (int i = 0; i < m_HatRenderers.Count; i++)
				{
					if (m_HatRenderers[i] != null && m_HatRenderers[i].material != null)
					{
						m_HatRenderers[i].color = new Color(1f, 1f, 1f, (1 - fadeTimeLeft) / 1f);
					}
				}

				#endregion

				#region Shadow and Body Repair

				List<TownOfImpostors.Tasks.DecoyManager.DecoyInfo> decoys = TownOfImpostors.Tasks.DecoyManager._Decoys.Values.ToList();
				for (int i = 0; i < decoys.Count; i++)
				{
					if (decoys[i] != null && decoys[i].m_BodyRenderer != null && decoys[i].m_BodyRenderer.material != null)
					{
						decoys[i].m_BodyRenderer.material.SetColor("_BackColor", Color.Lerp(_AnonymousGrey, GameValues.GetShadowColors()[decoys[i].m_DecoyPlayer.GetColorId()], 1 - fadeTimeLeft));
						decoys[i].m_BodyRenderer.material.SetColor("_BodyColor", Color.Lerp(_AnonymousGrey, GameValues.GetPlayerColors()[decoys[i].m_DecoyPlayer.GetColorId()], 1 - fadeTimeLeft));
					}
				}
				for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
				{
					if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull() && PlayerControl.AllPlayerControls[i].GetPlayerRenderer() != null && PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material != null)
					{
						PlayerControl refPlayer = DisguiseState._DisguisedAs[PlayerControl.AllPlayerControls[i].PlayerId].GetPlayerById();
						if (refPlayer != null && refPlayer.PlayerDataNotNull())
						{
							PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material.SetColor("_BackColor", Color.Lerp(_AnonymousGrey, GameValues.GetShadowColors()[refPlayer.GetColorId()], 1 - fadeTimeLeft));
							PlayerControl.AllPlayerControls[i].GetPlayerRenderer().material.SetColor("_BodyColor", Color.Lerp(_AnonymousGrey, GameValues.GetPlayerColors()[refPlayer.GetColorId()], 1 - fadeTimeLeft));
						}
					}
				}

				#endregion

				#region Corpses

				List<byte> bodyIds = _BodyRenderers.Keys.ToList();
				for (int i = 0; i < bodyIds.Count; i++)
				{
					SpriteRenderer bodyRenderer = null;
					if (_BodyRenderers.TryGetValue(bodyIds[i], out bodyRenderer))
					{
						if (bodyRenderer != null && (bodyRenderer.material != null) && bodyIds[i].GetPlayerById() != null)
						{
							bodyRenderer.material.SetColor("_BackColor", Color.Lerp(_AnonymousGrey, GameValues.GetShadowColors()[bodyIds[i].GetPlayerById().GetColorId()], 1 - fadeTimeLeft));
							bodyRenderer.material.SetColor("_BodyColor", Color.Lerp(_AnonymousGrey, GameValues.GetPlayerColors()[bodyIds[i].GetPlayerById().GetColorId()], 1 - fadeTimeLeft));
						}
					}
				}

				#endregion
			}
			else
			{
				// restoreDone makes this block run once per fade-in; ResetEveryone or Reset clears it
				// again.
				if (!restoreDone)
				{
					// Names that are still empty get the player's name back; names already set by
					// other code are left alone.
					for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull() && PlayerControl.AllPlayerControls[i].nameText.Text == "") PlayerControl.AllPlayerControls[i].nameText.Text = PlayerControlExtensions.GetPlayerName(PlayerControl.AllPlayerControls[i]);

					// The lists are emptied so the next hide starts with fresh renderers.
					_FadeRenderers.Clear();
					m_HatRenderers.Clear();
					_Comparator.Clear();
					_BodyRenderers.Clear();

					restoreDone = true;
				}
			}
		}
		/// <summary>
		/// The decoy's skin and hat renderers are added only if non-null. The pet's two renderers
		/// are added as they are, and the routines' null checks skip any null entries.
		/// </summary>
		public static void SetDecoyAnonymous(TownOfImpostors.Tasks.DecoyManager.DecoyInfo decoyData)
		{
			if (decoyData._SkinRenderer != null) _FadeRenderers.Add(decoyData._SkinRenderer);
			if (decoyData.hatFrontRenderer != null) m_HatRenderers.Add(decoyData.hatFrontRenderer);
			if (decoyData._HatBackRenderer != null) m_HatRenderers.Add(decoyData._HatBackRenderer);
			if (decoyData._Pet != null)
			{
				_FadeRenderers.Add(decoyData._Pet.rend);
				_FadeRenderers.Add(decoyData._Pet.shadowRend);
			}
		}
		/// <summary>
		/// Skins are found by GameObject name, and every child renderer named "Skin" is added.
		/// </summary>
		public static void SetAnonymous(PlayerControl refPlayer)
		{
			var allSprites = refPlayer.transform.GetComponentsInChildren<SpriteRenderer>();

			if (allSprites != null)
			{
				for (int i = 0; i < allSprites.Length; i++)
				{
					if (allSprites[i].gameObject.name == "Skin") _FadeRenderers.Add(allSprites[i]);
				}
			}

			if (refPlayer.HatRenderer != null)
			{
				// Hat layers go in m_HatRenderers, which is forced fully transparent after the fade;
				// skins and pets in _FadeRenderers are not.
				m_HatRenderers.Add(refPlayer.HatRenderer.FrontLayer);
				m_HatRenderers.Add(refPlayer.HatRenderer.BackLayer);
			}

			if (refPlayer.CurrentPet != null)
			{
				_FadeRenderers.Add(refPlayer.CurrentPet.rend);
				_FadeRenderers.Add(refPlayer.CurrentPet.shadowRend);
			}

			if (refPlayer.NetTransform != null)
            {
				refPlayer.NetTransform.Halt();
            }
		}
		/// <summary>
		/// fadeTimeLeft restarts at full even if the hide fade was cut short. With the default of
		/// 1, the reveal therefore begins at alpha 0 and full grey.
		/// </summary>
		public static void ResetEveryone()
		{
			restoreDone = false;
			// A hide fade cut short leaves scrambled names; emptied, they are restored with the rest.
			if (fadeTimeLeft > 0f) for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++) if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull()) PlayerControl.AllPlayerControls[i].nameText.Text = "";
			fadeTimeLeft = m_FadeDuration;
		}
		/// <summary>
		/// Used by DisguiseState.ClearAllDisguises for restored pets; no duplicate check is made.
		/// </summary>
		public static void AddRenderer(SpriteRenderer sr)
        {
			_FadeRenderers.Add(sr);
        }

		public static void AddHatRenderer(SpriteRenderer sr)
        {
			m_HatRenderers.Add(sr);
        }
		/// <summary>
		/// Leaves the fade idle at 0. Because m_CommsSabotaged is false and restoreDone is false,
		/// the next Update runs the restore block once: empty names get their names back and the
		/// lists are cleared again.
		/// </summary>
		public static void Reset()
		{
			_FadeRenderers.Clear();
			m_HatRenderers.Clear();
			_Comparator.Clear();
			_BodyRenderers.Clear();

			m_CommsSabotaged = false;
			_AnonymityApplied = false;
			restoreDone = false;
			m_FadeDuration = 1f;
			fadeTimeLeft = 0f;
		}
	}
}
