using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

using InnerNet;

namespace TownOfImpostors.Properties
{
    /// <summary>
    /// exception keeps each player's original look by player id. _Factory maps each player id to an
    /// id, and ResetCurrentDisguises sets every value back to its own key.
    /// </summary>
    public static class Producer
    {
        public static Dictionary<byte, BaseOrderTask> exception = new Dictionary<byte, BaseOrderTask>();
        public static Dictionary<byte, byte> _Factory = new Dictionary<byte, byte>();
        public static PlayerControl _Request = null;
        public static bool publisher = false;

        /// <summary>
        /// An existing entry is never overwritten, so the first look recorded for a player is the
        /// one that is restored later.
        /// </summary>
        public static void AddOriginalLook(PlayerControl refPlayer)
        {
            if (exception != null && !exception.ContainsKey(refPlayer.PlayerId))
                exception.Add(refPlayer.PlayerId, new BaseOrderTask
                {
                    visitorOrder = Composer.ListenerErrorComp.GetColorId(refPlayer),
                    m_ListenerOrder = Composer.ListenerErrorComp.GetSkinId(refPlayer),
                    _CodeOrder = Composer.ListenerErrorComp.GetHatId(refPlayer),
                    serverOrder = Composer.ListenerErrorComp.GetPetId(refPlayer),
                    m_BridgeOrder = Composer.ListenerErrorComp.GetPlayerName(refPlayer),
                    _BroadcasterOrder = refPlayer.nameText.Color
                });
        }

        /// <summary>
        /// Null controls and ids already stored are skipped. The second loop seeds _Factory with
        /// each id mapped to itself.
        /// </summary>
        public static void StoreOriginalLooks()
        {
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i] != null && !exception.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                    exception.Add(PlayerControl.AllPlayerControls[i].PlayerId, new BaseOrderTask
                    {
                        visitorOrder = Composer.ListenerErrorComp.GetColorId(PlayerControl.AllPlayerControls[i]),
                        m_ListenerOrder = Composer.ListenerErrorComp.GetSkinId(PlayerControl.AllPlayerControls[i]),
                        _CodeOrder = Composer.ListenerErrorComp.GetHatId(PlayerControl.AllPlayerControls[i]),
                        serverOrder = Composer.ListenerErrorComp.GetPetId(PlayerControl.AllPlayerControls[i]),
                        m_BridgeOrder = Composer.ListenerErrorComp.GetPlayerName(PlayerControl.AllPlayerControls[i]),
                        _BroadcasterOrder = PlayerControl.AllPlayerControls[i].nameText.Color
                    });
            }    
       
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i] != null && !_Factory.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                    _Factory.Add(PlayerControl.AllPlayerControls[i].PlayerId, PlayerControl.AllPlayerControls[i].PlayerId);
                
            }              
        }

        /// <summary>
        /// Restores every stored look. A stored id with no matching control that has player data is
        /// skipped.
        /// </summary>
        public static void ClearAllDisguises()
        {
            publisher = false;

            if (exception != null)
            {
                var keyList = exception.Keys.ToList();
                for (int i = 0; i < keyList.Count; i++)
                {
                    for (int j = 0; j < PlayerControl.AllPlayerControls.Count; j++)
                    {
                        if (Composer.ListenerErrorComp.PlayerDataNotNull(PlayerControl.AllPlayerControls[j]) && PlayerControl.AllPlayerControls[j].PlayerId == keyList[i])
                        {
                            PlayerControl.AllPlayerControls[j].SetColor(exception[keyList[i]].visitorOrder);
                            PlayerControl.AllPlayerControls[j].SetSkin(exception[keyList[i]].m_ListenerOrder);
                            // The hat is set with the stored colour id as well.
                            PlayerControl.AllPlayerControls[j].SetHat(exception[keyList[i]]._CodeOrder, exception[keyList[i]].visitorOrder);
                            PlayerControl.AllPlayerControls[j].SetPet(exception[keyList[i]].serverOrder);
                            PlayerControl.AllPlayerControls[j].SetName(exception[keyList[i]].m_BridgeOrder, false);
                            PlayerControl.AllPlayerControls[j].nameText.Color = exception[keyList[i]]._BroadcasterOrder;

                            // While m_Model is set, restored pets are registered through
                            // AddRenderer and kept at alpha 0, the same as on vent exit.
                            if (PlayerControl.AllPlayerControls[j].CurrentPet != null && AuthenticationParserProperty.m_Model)
                            {
                                if (PlayerControl.AllPlayerControls[j].CurrentPet.rend != null)
                                {
                                    AuthenticationParserProperty.AddRenderer(PlayerControl.AllPlayerControls[j].CurrentPet.rend);
                                    PlayerControl.AllPlayerControls[j].CurrentPet.rend.color = new Color(1, 1, 1, 0);
                                }
                                  
                                if (PlayerControl.AllPlayerControls[j].CurrentPet.shadowRend != null)
                                {
                                    AuthenticationParserProperty.AddRenderer(PlayerControl.AllPlayerControls[j].CurrentPet.shadowRend);
                                    PlayerControl.AllPlayerControls[j].CurrentPet.shadowRend.color = new Color(1, 1, 1, 0);
                                }
                                    
                            }
                            // Only the first control with this id is restored.
                            break;
                        }
                    }
                }
                
            }
            ResetCurrentDisguises();
        }

        public static void ResetCurrentDisguises()
        {
            if (_Factory != null)
            {
                // Keys are copied first because setting a value through the indexer while
                // enumerating Keys throws InvalidOperationException on .NET Framework.
                var keyList = _Factory.Keys.ToList();
                for (int i = 0; i < keyList.Count; i++)
                {
                    _Factory[keyList[i]] = keyList[i];
                }
            }
        }

        /// <summary>
        /// Looks must be restored before the dictionaries are cleared, or nothing is left to
        /// restore.
        /// </summary>
        public static void Reset()
        {
            ClearAllDisguises();
            _Request = null;
            exception.Clear();
            _Factory.Clear();
            publisher = false;
        }
        
        /// <summary>
        /// One stored look: colour, skin, hat and pet ids, name and name colour.
        /// </summary>
        public class BaseOrderTask
        {
            public int visitorOrder;
            public uint m_ListenerOrder;
            public uint _CodeOrder;
            public uint serverOrder;
            public string m_BridgeOrder;
            public Color _BroadcasterOrder;
        }
    }
}
