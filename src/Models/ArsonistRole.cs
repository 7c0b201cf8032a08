using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TownOfImpostors.Classes;
using TownOfImpostors.Roles;
using TownOfImpostors.Writers;
using TownOfImpostors.Composer;
using TownOfImpostors.Shared;
using TownOfImpostors.Exporters;

namespace TownOfImpostors.Models
{
    public static class ArsonistRole
    {
        //The Arsonist
        public static bool _IsDousing = false; //Global. When true, the arsonist is dousing
        public static PlayerControl m_DousingTarget = null; //Who the theoritical arsonist is dousing

        //The Dousing Target
        public static PlayerControl _ClosestTarget = null; //Who the theoretical closest player to arsonist is dousing
        public static Dictionary<byte, DousedIcon> dousedPlayers = new Dictionary<byte, DousedIcon>(); //Player ID to the Reference Indicator
        public static float douseTimeLeft = 0f; //Dousing Time

        public static SpriteRenderer m_ProgressBarBack = null; //For the circle normal colour
        public static SpriteRenderer m_ProgressBar = null; //For the circle colour when dousing
        public static Sprite _PlayerSprite = null; //Import : Imposter/Crewmate sprite
        public static Material _PlayerMaterial = null; //Import : Imposter/Crewmate material
        public static PlayerControl m_Arsonist;
        public static GameData.OFKOJOKOOAK m_ArsonistInfo;
        public static bool m_ArsonistWon;

        public class DousedIcon //Reference Indicator
        {
            public GameObject _IconObject; //Master
            public SpriteRenderer iconRenderer; //Reference Player Image
            public AspectPosition _IconPosition; //Set Location
        }

        public static bool _AllDoused = false; //Allows dousing button to be pressed if dousing animation possibility exists
        public static int _DousesLeft = 0;  //Douses left before refuelling
        /// <summary>
        /// Must run before any douse completes, because the doused icons use the sprite and
        /// material cached here.
        /// </summary>
        public static void Setup()
        {
            //player image
            _PlayerSprite = PlayerControl.LocalPlayer.GetPlayerRenderer().sprite;
            _PlayerMaterial = PlayerControl.LocalPlayer.GetPlayerRenderer().material;

            // The douse count and the arrow apply only to a local arsonist with refuelling turned
            // on.
            if (RoleRegistry.IsArsonist(PlayerControl.LocalPlayer.PlayerId) && CustomOptionId.ArsonistMustRefuel.GetBoolFromReference())
            {
                _DousesLeft = CustomOptionId.ArsonistDouseCount.GetValueFromReference();
                AddArrow();
            }


            m_ProgressBarBack = new GameObject("ProgressBarBack").AddComponent<SpriteRenderer>();
            m_ProgressBarBack.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
            m_ProgressBarBack.sprite = CustomSprites._Sprites[SpriteName.ProgressBarBack];
            m_ProgressBarBack.transform.position += new Vector3(0f, 0.8f, 0f);
            // Layer 5 is Unity's built-in UI layer.
            m_ProgressBarBack.gameObject.layer = 5;
            m_ProgressBarBack.sortingOrder = 0;

            m_ProgressBar = new GameObject("ProgressBar").AddComponent<SpriteRenderer>();
            m_ProgressBar.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
            m_ProgressBar.sprite = CustomSprites._Sprites[SpriteName.ProgressBar];
            m_ProgressBar.transform.position += new Vector3(-0.297f, 0.8f, 0f);
            m_ProgressBar.color = RoleRegistry.roles[RoleId.Arsonist].m_Info.color;
            m_ProgressBar.gameObject.layer = 5;
            m_ProgressBar.sortingOrder = 1;

            // Both bars stay hidden until StartDousing.
            m_ProgressBarBack.gameObject.SetActive(false);
            m_ProgressBar.gameObject.SetActive(false);
        }

        public static void AddArrow()
        {
            if (CustomOptionId.ArsonistMustRefuel.GetBoolFromReference())
            {
                GameObject gascan = GameObject.Find("gasCanConsole");
                // A second object name is tried when the first is not found.
                if (gascan == null) gascan = GameObject.Find("panel_gascan");
                if (gascan != null) _GasCan = gascan.transform;
                GameObject parent = new GameObject("ArsonistArrowParent");
                parent.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
                GameObject arrowObject = new GameObject("ArsonistArrow");
                arrowObject.transform.SetParent(parent.transform, false);
                var arrow = arrowObject.AddComponent<ArrowBehaviour>();
                var arrowRenderer = arrowObject.AddComponent<SpriteRenderer>();
                arrow.image = arrowRenderer;
                arrowObject.layer = 5;
                arrowRenderer.sprite = CustomSprites._Sprites[SpriteName.ArsonistArrow];
                arrowRenderer.sortingOrder = -5;
                arrowRenderer.flipX = false;
                m_GasCanArrow = arrow;
            }
        }

        public static ArrowBehaviour m_GasCanArrow = null;
        public static Transform _GasCan = null;

        public static void Update()
        {

            _ClosestTarget = GetClosestPlayer(PlayerControl.LocalPlayer, true);
            DousingTargetUpdate();
            CheckDousedPlayers();

            if (CustomOptionId.ArsonistMustRefuel.GetBoolFromReference())
            {
                if (_GasCan != null)
                {
                    m_GasCanArrow.target = _GasCan.transform.position;
                    // The arrow stays hidden while douses remain.
                    if (_DousesLeft > 0)
                        m_GasCanArrow.gameObject.SetActive(false);
                    else
                        m_GasCanArrow.gameObject.SetActive(true);
                }
                else
                {
                    // The gas can may not exist when AddArrow runs, so each frame tries again,
                    // also checking "task_gas".
                    GameObject gascan = GameObject.Find("gasCanConsole");
                    if (gascan == null) gascan = GameObject.Find("panel_gascan");
                    if (gascan == null) gascan = GameObject.Find("task_gas");
                    if (gascan != null) _GasCan = gascan.transform;
                }
            }
        }

        public static void ClearArsonistTasks()
        {
            if (m_Arsonist != null)
            {
                // Tasks whose type is not in Helpers._SabotageTasks are gathered
                // first and removed in a second loop, so myTasks is not changed while it is being
                // indexed.
                List<PlayerTask> notArsTasks = new List<PlayerTask>();
                for (int i = 0; i < m_Arsonist.myTasks.Count; i++)
                {
                    if (!Helpers._SabotageTasks.Contains(m_Arsonist.myTasks[i].TaskType))
                        notArsTasks.Add(m_Arsonist.myTasks[i]);
                }
                for (int i = 0; i < notArsTasks.Count; i++)
                {
                    m_Arsonist.RemoveTask(notArsTasks[i]);
                }
            }
        }

        public static void CheckDousedPlayers()
        {
            // Ends true only when every living player other than the local one is already in dousedPlayers.
            _AllDoused = true; //Assume dousing range is true, unless proven wrong below
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull() && PlayerControl.AllPlayerControls[i].PlayerId != PlayerControl.LocalPlayer.PlayerId) //Basic
                {
                    if (PlayerControl.AllPlayerControls[i].IsDead()) //Skip dead players
                    {
                        continue;
                    }
                    if (!dousedPlayers.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId)) //Don't have a player? dousing not possible
                        _AllDoused = false;
                }
            }

            // Keys are copied first so the loop works on a fixed list.
            List<byte> keys = dousedPlayers.Keys.ToList();

            //Make Redundant Incase Used To Be Larger
            //Update Reference Indicator Positions

            for (int i = 0; i < keys.Count; i++)
            {
                DousedIcon icon = null;
                if (dousedPlayers.TryGetValue(keys[i], out icon))
                {
                    //Reconstruct
                    icon._IconPosition.DistanceFromEdge = new Vector3(0.25f + 0.2f * (i % 5), 1.3f + 0.25f * (i / 5), 0);
                    icon._IconPosition.AdjustPosition();
                }
            }

        }
        /// <summary>
        /// Only doused players who have died are faded, to half alpha; living doused players keep
        /// full colour.
        /// </summary>
        public static void ShowDeadPlayers()
        {
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull())
                    if (PlayerControl.AllPlayerControls[i].IsDead())
                        if (dousedPlayers.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))

                            dousedPlayers[PlayerControl.AllPlayerControls[i].PlayerId].iconRenderer.color = new Color(1, 1, 1, 0.5f);
            }
        }
        public static void DousingTargetUpdate()
        {
            // Needs both the dousing flag and a target; otherwise any bar left showing is hidden.
            if (_IsDousing && m_DousingTarget != null) //We're already dousing our target
            {
                douseTimeLeft -= Time.deltaTime; //Keep Track Of Time
                // Bar fills as time runs out: with a douse time of 3 and 1.5 left, the x scale is
                // 1 - 1.5/3 = 0.5.
                m_ProgressBar.transform.localScale = new Vector3(1f - douseTimeLeft / CustomOptionId.ArsonistDouseTime.GetValueFromReference(), 1, 1); //Progress bar

                // This can clear m_DousingTarget, which is why the completion check below tests it
                // for null again.
                if (m_DousingTarget.inVent || m_DousingTarget.IsDead() || Helpers.GetTrueDistBetweenPlayers(PlayerControl.LocalPlayer, m_DousingTarget) > 1) //If they vent, die or run away
                    StopDousing(); //Stop dousing

                // The key check keeps a player from being doused twice; Dictionary.Add would throw
                // on a repeated id.
                if (douseTimeLeft <= 0 && m_DousingTarget != null && !dousedPlayers.ContainsKey(m_DousingTarget.PlayerId)) //The player's been doused enough
                {
                    // One douse is used per completed target; at zero the refuel arrow is shown.
                    _DousesLeft--;
                    // The indicator is parented to the first TextRenderer under the player.
                    GameObject nameObject = m_DousingTarget.transform.transform.GetComponentInChildren<TextRenderer>().gameObject; //Gets the Player's name container
                    GameObject dousedIndicator = new GameObject("DousedIndicator"); //New object
                    dousedIndicator.transform.SetParent(nameObject.transform, false); //Make it a child of the player
                    SpriteRenderer dropletRenderer = dousedIndicator.AddComponent<SpriteRenderer>(); //Give it a... icon
                    dropletRenderer.sprite = CustomSprites._Sprites[SpriteName.OilDroplet]; //The icon - the water droplets
                    dousedIndicator.transform.localPosition = new Vector3(-0.5f, -0.4f, 0); //The water droplets' placement under the player
                    GameObject iconObject = new GameObject("DousedPlayerIcon");
                    iconObject.transform.SetParent(HudManagerPatches._HudManager.transform, false);
                    iconObject.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
                    SpriteRenderer iconRenderer = iconObject.AddComponent<SpriteRenderer>();
                    AspectPosition iconPosition = iconObject.AddComponent<AspectPosition>();

                    iconRenderer.sprite = _PlayerSprite; //Uses the cached _PlayerSprite which stores the player's sprite that we cached earlier to avoid messing up if the player became invisible AKA Sprite was Null
                    iconRenderer.material = _PlayerMaterial;
                    iconRenderer.material.SetColor("_BackColor", GameValues.GetShadowColors()[m_DousingTarget.GetColorId()]);
                    iconRenderer.material.SetColor("_BodyColor", GameValues.GetPlayerColors()[m_DousingTarget.GetColorId()]);

                    iconPosition.Alignment = AspectPosition.FMKHPBKCONH.BottomLeft;
                    // Icons fill a grid five to a row, 0.2 apart across and 0.25 apart up. The new
                    // icon takes index dousedPlayers.Count, so with 7 icons already it lands at column 2,
                    // row 1: (0.65, 1.55).
                    iconPosition.DistanceFromEdge = new Vector3(0.25f + 0.2f * (dousedPlayers.Count % 5), 1.3f + 0.25f * (dousedPlayers.Count / 5), 0);
                    iconPosition.AdjustPosition();
                    dousedPlayers.Add(m_DousingTarget.PlayerId, new DousedIcon() { _IconObject = iconObject, iconRenderer = iconRenderer, _IconPosition = iconPosition});
                    

                    StopDousing(); //After the player's been doused, make sure to stop dousing
                }
            }
            else //If no player target
                StopDousing();

        }

        public static PlayerControl GetClosestPlayer(PlayerControl refplayer, bool raycastObjects)
        {
            // Starting at the largest double lets the first candidate always win; null is returned
            // when nobody qualifies.
            double closestDistance = double.MaxValue; //Theoretically infinity
            PlayerControl result = null;
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                // Skips players with no data, dead or venting players, and anyone already doused.
                if(!(PlayerControl.AllPlayerControls[i].PlayerDataNotNull() && !PlayerControl.AllPlayerControls[i].IsDead() && !PlayerControl.AllPlayerControls[i].inVent)
                    || dousedPlayers.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                    continue;

                // With raycastObjects set, players behind an obstacle are never chosen.
                if (!raycastObjects || Helpers.AnyObjectsBetween(refplayer, PlayerControl.AllPlayerControls[i]) == false)
                    if (PlayerControl.AllPlayerControls[i].PlayerId != refplayer.PlayerId)
                    {

                        double distance = Helpers.GetTrueDistBetweenPlayers(PlayerControl.AllPlayerControls[i], refplayer); //Better get closest
                        if (distance < closestDistance)
                        {
                            closestDistance = distance;
                            result = PlayerControl.AllPlayerControls[i];
                        }
                    }
            }
            return result;
        }
        /// <summary>
        /// Resets the timer to the full douse time and the bar to zero width, so each douse starts
        /// over.
        /// </summary>
        public static void StartDousing(PlayerControl targetPlayer)
        {
            _IsDousing = true;
            m_DousingTarget = targetPlayer;
            douseTimeLeft = CustomOptionId.ArsonistDouseTime.GetValueFromReference();
            m_ProgressBar.transform.localScale = new Vector3(0, 1, 1);
            m_ProgressBarBack?.gameObject?.SetActive(true);
            m_ProgressBar?.gameObject?.SetActive(true);
        }

        public static void StopDousing()
        {
            _IsDousing = false;
            m_DousingTarget = null;
            m_ProgressBarBack?.gameObject?.SetActive(false);
            m_ProgressBar?.gameObject?.SetActive(false);
        }

        /// <summary>
        /// Drops references only; the objects created in Setup and AddArrow are not destroyed, so
        /// Setup must run again to create new ones.
        /// </summary>
        public static void GameEndReset() //In case the game ends early while the player is dousing, reset
        {
            dousedPlayers.Clear();
            _ClosestTarget = null;
            m_DousingTarget = null;
            _AllDoused = false;
            _IsDousing = false;
            _PlayerSprite = null;
            _PlayerMaterial = null;
            _DousesLeft = 0;
            // With m_GasCanArrow cleared, a new arrow exists only after AddArrow runs again.
            m_GasCanArrow = null;
            _GasCan = null;
            m_ProgressBarBack = null;
            m_ProgressBar = null;
        }
        public static void GameStartReset() => m_ArsonistWon = false;
    }
}
