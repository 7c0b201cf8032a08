/*
 * Records each player's starting look (colour, skin, hat, pet, name and name colour) by player id
 * and later writes those looks back onto the live player controls. StoreOriginalLooks takes
 * snapshots of all players and maps each id to itself in _DisguisedAs. CommsAnonymity reads that
 * map for every frame of its fades. ClearAllDisguises reapplies the snapshots and then resets the
 * map to identity. While comms anonymity is on, it also hands the restored pet renderers to
 * CommsAnonymity and hides them. Entries are only added when missing, so a later store call never
 * overwrites the look recorded first.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

using InnerNet;

namespace TownOfImpostors.Properties
{
    /// <summary>
    /// originalLooks keeps each player's original look by player id. _DisguisedAs maps each player id to an
    /// id, and ResetCurrentDisguises sets every value back to its own key.
    /// </summary>
    public static class DisguiseState
    {
        /// <summary>
        /// Filled by AddOriginalLook and StoreOriginalLooks, read by ClearAllDisguises, and emptied
        /// only by Reset.
        /// </summary>
        public static Dictionary<byte, PlayerLook> originalLooks = new Dictionary<byte, PlayerLook>();
        /// <summary>
        /// CommsAnonymity indexes this map directly for every player whose data is present, so each
        /// such id must have an entry before a fade runs. SetEveryPlayerAnonymous makes sure of
        /// this by calling StoreOriginalLooks first.
        /// </summary>
        public static Dictionary<byte, byte> _DisguisedAs = new Dictionary<byte, byte>();
        public static PlayerControl _SampledPlayer = null;
        /// <summary>
        /// Set to false by ClearAllDisguises and by Reset.
        /// </summary>
        public static bool disguiseActive = false;

        /// <summary>
        /// Takes a snapshot of one player. refPlayer must be non-null because its PlayerId is read.
        /// If the id is already stored, the call does nothing, so the first recorded look is the
        /// one that gets restored.
        /// </summary>
        public static void AddOriginalLook(PlayerControl refPlayer)
        {
            if (originalLooks != null && !originalLooks.ContainsKey(refPlayer.PlayerId))
                originalLooks.Add(refPlayer.PlayerId, new PlayerLook
                {
                    colorId = Composer.PlayerControlExtensions.GetColorId(refPlayer),
                    m_SkinId = Composer.PlayerControlExtensions.GetSkinId(refPlayer),
                    _HatId = Composer.PlayerControlExtensions.GetHatId(refPlayer),
                    petId = Composer.PlayerControlExtensions.GetPetId(refPlayer),
                    m_Name = Composer.PlayerControlExtensions.GetPlayerName(refPlayer),
                    _NameColor = refPlayer.nameText.Color
                });
        }

        /// <summary>
        /// Null controls and ids already stored are skipped. The second loop seeds _DisguisedAs with
        /// each id mapped to itself.
        /// </summary>
        public static void StoreOriginalLooks()
        {
            // First pass: snapshot every non-null control whose id is not yet stored.
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i] != null && !originalLooks.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                    originalLooks.Add(PlayerControl.AllPlayerControls[i].PlayerId, new PlayerLook
                    {
                        colorId = Composer.PlayerControlExtensions.GetColorId(PlayerControl.AllPlayerControls[i]),
                        m_SkinId = Composer.PlayerControlExtensions.GetSkinId(PlayerControl.AllPlayerControls[i]),
                        _HatId = Composer.PlayerControlExtensions.GetHatId(PlayerControl.AllPlayerControls[i]),
                        petId = Composer.PlayerControlExtensions.GetPetId(PlayerControl.AllPlayerControls[i]),
                        m_Name = Composer.PlayerControlExtensions.GetPlayerName(PlayerControl.AllPlayerControls[i]),
                        _NameColor = PlayerControl.AllPlayerControls[i].nameText.Color
                    });
            }    
       
            // Second pass: ids that are already mapped keep their current target. A player mapped
            // to someone else therefore stays mapped that way until ResetCurrentDisguises runs.
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i] != null && !_DisguisedAs.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                    _DisguisedAs.Add(PlayerControl.AllPlayerControls[i].PlayerId, PlayerControl.AllPlayerControls[i].PlayerId);
                
            }              
        }

        /// <summary>
        /// For each stored id, the first live control that has player data and that id gets its
        /// whole look reapplied. Ids with no such control are skipped.
        /// </summary>
        public static void ClearAllDisguises()
        {
            disguiseActive = false;

            if (originalLooks != null)
            {
                var keyList = originalLooks.Keys.ToList();
                for (int i = 0; i < keyList.Count; i++)
                {
                    for (int j = 0; j < PlayerControl.AllPlayerControls.Count; j++)
                    {
                        if (Composer.PlayerControlExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[j]) && PlayerControl.AllPlayerControls[j].PlayerId == keyList[i])
                        {
                            // SetHat is given the stored colour id as well, so the hat is drawn
                            // with the original colour and not the current one.
                            PlayerControl.AllPlayerControls[j].SetColor(originalLooks[keyList[i]].colorId);
                            PlayerControl.AllPlayerControls[j].SetSkin(originalLooks[keyList[i]].m_SkinId);
                            PlayerControl.AllPlayerControls[j].SetHat(originalLooks[keyList[i]]._HatId, originalLooks[keyList[i]].colorId);
                            PlayerControl.AllPlayerControls[j].SetPet(originalLooks[keyList[i]].petId);
                            PlayerControl.AllPlayerControls[j].SetName(originalLooks[keyList[i]].m_Name, false);
                            PlayerControl.AllPlayerControls[j].nameText.Color = originalLooks[keyList[i]]._NameColor;

                            // While m_CommsSabotaged is set, restored pets are registered through
                            // AddRenderer and kept at alpha 0, the same as on vent exit.
                            if (PlayerControl.AllPlayerControls[j].CurrentPet != null && CommsAnonymity.m_CommsSabotaged)
                            {
                                if (PlayerControl.AllPlayerControls[j].CurrentPet.rend != null)
                                {
                                    CommsAnonymity.AddRenderer(PlayerControl.AllPlayerControls[j].CurrentPet.rend);
                                    PlayerControl.AllPlayerControls[j].CurrentPet.rend.color = new Color(1, 1, 1, 0);
                                }
                                  
                                if (PlayerControl.AllPlayerControls[j].CurrentPet.shadowRend != null)
                                {
                                    CommsAnonymity.AddRenderer(PlayerControl.AllPlayerControls[j].CurrentPet.shadowRend);
                                    PlayerControl.AllPlayerControls[j].CurrentPet.shadowRend.color = new Color(1, 1, 1, 0);
                                }
                                    
                            }
                            // Only the first control with a matching id is restored; the search
                            // then moves on to the next stored id.
                            break;
                        }
                    }
                }
                
            }
            // Runs after the looks are restored. Every id maps back to itself, so the
            // CommsAnonymity colour lerps use each player's own colour again.
            ResetCurrentDisguises();
        }

        /// <summary>
        /// Only existing keys are rewritten; ids missing from the map are not added. With an empty
        /// or fresh map this does nothing.
        /// </summary>
        public static void ResetCurrentDisguises()
        {
            if (_DisguisedAs != null)
            {
                var keyList = _DisguisedAs.Keys.ToList();
                for (int i = 0; i < keyList.Count; i++)
                {
                    _DisguisedAs[keyList[i]] = keyList[i];
                }
            }
        }

        /// <summary>
        /// ClearAllDisguises runs before the dictionaries are cleared, because restoring needs the
        /// snapshots. Clearing _DisguisedAs afterwards means the next StoreOriginalLooks call seeds
        /// it again from the current players.
        /// </summary>
        public static void Reset()
        {
            ClearAllDisguises();
            _SampledPlayer = null;
            originalLooks.Clear();
            _DisguisedAs.Clear();
            disguiseActive = false;
        }
        
        /// <summary>
        /// Snapshot type. _NameColor holds a copy, because Unity's Color is a struct, so later
        /// changes to nameText.Color do not alter the stored value.
        /// </summary>
        public class PlayerLook
        {
            public int colorId;
            public uint m_SkinId;
            public uint _HatId;
            public uint petId;
            public string m_Name;
            public Color _NameColor;
        }
    }
}
