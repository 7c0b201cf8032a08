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
    public static class PropertyTokenModel
    {
        //The Arsonist
        public static bool _Global = false; //Global. When true, the arsonist is dousing
        public static PlayerControl m_Invocation = null; //Who the theoritical arsonist is dousing

        //The Dousing Target
        public static PlayerControl _Test = null; //Who the theoretical closest player to arsonist is dousing
        public static Dictionary<byte, PrinterOrder> map = new Dictionary<byte, PrinterOrder>(); //Player ID to the Reference Indicator
        public static float @object = 0f; //Dousing Time

        public static SpriteRenderer m_Role = null; //For the circle normal colour
        public static SpriteRenderer m_Decorator = null; //For the circle colour when dousing
        public static Sprite _Dispatcher = null; //Import : Imposter/Crewmate sprite
        public static Material _Exporter = null; //Import : Imposter/Crewmate material
        public static PlayerControl m_Queue;
        public static GameData.OFKOJOKOOAK m_Authentication;
        public static bool m_Reg;

        public class PrinterOrder //Reference Indicator
        {
            public GameObject _ModelOrder; //Master
            public SpriteRenderer tagOrder; //Reference Player Image
            public AspectPosition _SetterOrder; //Set Location
        }

        public static bool _Connection = false; //Allows dousing button to be pressed if dousing animation possibility exists
        public static int _Filter = 0;  //Douses left before refuelling
        /// <summary>
        /// Must run before any douse completes, because the doused icons use the sprite and
        /// material cached here.
        /// </summary>
        public static void Setup()
        {
            //player image
            _Dispatcher = PlayerControl.LocalPlayer.GetPlayerRenderer().sprite;
            _Exporter = PlayerControl.LocalPlayer.GetPlayerRenderer().material;

            // The douse count and the arrow apply only to a local arsonist with refuelling turned
            // on.
            if (AttrClass.IsArsonist(PlayerControl.LocalPlayer.PlayerId) && BaseInitializer.ArsonistMustRefuel.GetBoolFromReference())
            {
                _Filter = BaseInitializer.ArsonistDouseCount.GetValueFromReference();
                AddArrow();
            }


            m_Role = new GameObject("ProgressBarBack").AddComponent<SpriteRenderer>();
            m_Role.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
            m_Role.sprite = ParserTokenModel._Template[Reponse.WrapperConverter];
            m_Role.transform.position += new Vector3(0f, 0.8f, 0f);
            // Layer 5 is Unity's built-in UI layer.
            m_Role.gameObject.layer = 5;
            m_Role.sortingOrder = 0;

            m_Decorator = new GameObject("ProgressBar").AddComponent<SpriteRenderer>();
            m_Decorator.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
            m_Decorator.sprite = ParserTokenModel._Template[Reponse.ExporterConverter];
            m_Decorator.transform.position += new Vector3(-0.297f, 0.8f, 0f);
            m_Decorator.color = AttrClass.candidate[IgnoreDelimiterBehavior.ControlChanges].m_TaskOrder.attrInitializer;
            m_Decorator.gameObject.layer = 5;
            m_Decorator.sortingOrder = 1;

            // Both bars stay hidden until StartDousing.
            m_Role.gameObject.SetActive(false);
            m_Decorator.gameObject.SetActive(false);
        }

        public static void AddArrow()
        {
            if (BaseInitializer.ArsonistMustRefuel.GetBoolFromReference())
            {
                GameObject gascan = GameObject.Find("gasCanConsole");
                // A second object name is tried when the first is not found.
                if (gascan == null) gascan = GameObject.Find("panel_gascan");
                if (gascan != null) _Mock = gascan.transform;
                GameObject parent = new GameObject("ArsonistArrowParent");
                parent.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
                GameObject gameObject = new GameObject("ArsonistArrow");
                gameObject.transform.SetParent(parent.transform, false);
                var arrow = gameObject.AddComponent<ArrowBehaviour>();
                var renderr = gameObject.AddComponent<SpriteRenderer>();
                arrow.image = renderr;
                gameObject.layer = 5;
                renderr.sprite = ParserTokenModel._Template[Reponse.MessageParamRole];
                renderr.sortingOrder = -5;
                renderr.flipX = false;
                m_Database = arrow;
            }
        }

        public static ArrowBehaviour m_Database = null;
        public static Transform _Mock = null;

        public static void Update()
        {

            _Test = GetClosestPlayer(PlayerControl.LocalPlayer, true);
            DousingTargetUpdate();
            CheckDousedPlayers();

            if (BaseInitializer.ArsonistMustRefuel.GetBoolFromReference())
            {
                if (_Mock != null)
                {
                    m_Database.target = _Mock.transform.position;
                    // The arrow stays hidden while douses remain.
                    if (_Filter > 0)
                        m_Database.gameObject.SetActive(false);
                    else
                        m_Database.gameObject.SetActive(true);
                }
                else
                {
                    // The gas can may not exist when AddArrow runs, so each frame tries again,
                    // also checking "task_gas".
                    GameObject gascan = GameObject.Find("gasCanConsole");
                    if (gascan == null) gascan = GameObject.Find("panel_gascan");
                    if (gascan == null) gascan = GameObject.Find("task_gas");
                    if (gascan != null) _Mock = gascan.transform;
                }
            }
        }

        public static void ClearArsonistTasks()
        {
            if (m_Queue != null)
            {
                // Tasks whose type is not in MessageParamRole._FacadeInitializer are gathered
                // first and removed in a second loop, so myTasks is not changed while it is being
                // indexed.
                List<PlayerTask> notArsTasks = new List<PlayerTask>();
                for (int i = 0; i < m_Queue.myTasks.Count; i++)
                {
                    if (!MessageParamRole._FacadeInitializer.Contains(m_Queue.myTasks[i].TaskType))
                        notArsTasks.Add(m_Queue.myTasks[i]);
                }
                for (int i = 0; i < notArsTasks.Count; i++)
                {
                    m_Queue.RemoveTask(notArsTasks[i]);
                }
            }
        }

        public static void CheckDousedPlayers()
        {
            // Ends true only when every living player other than the local one is already in map.
            _Connection = true; //Assume dousing range is true, unless proven wrong below
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull() && PlayerControl.AllPlayerControls[i].PlayerId != PlayerControl.LocalPlayer.PlayerId) //Basic
                {
                    if (PlayerControl.AllPlayerControls[i].IsDead()) //Skip dead players
                    {
                        continue;
                    }
                    if (!map.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId)) //Don't have a player? dousing not possible
                        _Connection = false;
                }
            }

            // Keys are copied first so the loop works on a fixed list.
            List<byte> keys = map.Keys.ToList();

            //Make Redundant Incase Used To Be Larger
            //Update Reference Indicator Positions

            for (int i = 0; i < keys.Count; i++)
            {
                PrinterOrder t = null;
                if (map.TryGetValue(keys[i], out t))
                {
                    //Reconstruct
                    t._SetterOrder.DistanceFromEdge = new Vector3(0.25f + 0.2f * (i % 5), 1.3f + 0.25f * (i / 5), 0);
                    t._SetterOrder.AdjustPosition();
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
                        if (map.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))

                            map[PlayerControl.AllPlayerControls[i].PlayerId].tagOrder.color = new Color(1, 1, 1, 0.5f);
            }
        }
        public static void DousingTargetUpdate()
        {
            // Needs both the dousing flag and a target; otherwise any bar left showing is hidden.
            if (_Global && m_Invocation != null) //We're already dousing our target
            {
                @object -= Time.deltaTime; //Keep Track Of Time
                // Bar fills as time runs out: with a douse time of 3 and 1.5 left, the x scale is
                // 1 - 1.5/3 = 0.5.
                m_Decorator.transform.localScale = new Vector3(1f - @object / BaseInitializer.ArsonistDouseTime.GetValueFromReference(), 1, 1); //Progress bar

                // This can clear m_Invocation, which is why the completion check below tests it
                // for null again.
                if (m_Invocation.inVent || m_Invocation.IsDead() || MessageParamRole.GetTrueDistBetweenPlayers(PlayerControl.LocalPlayer, m_Invocation) > 1) //If they vent, die or run away
                    StopDousing(); //Stop dousing

                // The key check keeps a player from being doused twice; Dictionary.Add would throw
                // on a repeated id.
                if (@object <= 0 && m_Invocation != null && !map.ContainsKey(m_Invocation.PlayerId)) //The player's been doused enough
                {
                    // One douse is used per completed target; at zero the refuel arrow is shown.
                    _Filter--;
                    // The indicator is parented to the first TextRenderer under the player.
                    GameObject gameObject = m_Invocation.transform.transform.GetComponentInChildren<TextRenderer>().gameObject; //Gets the Player's name container
                    GameObject doused = new GameObject("DousedIndicator"); //New object
                    doused.transform.SetParent(gameObject.transform, false); //Make it a child of the player
                    SpriteRenderer spriteRenderer = doused.AddComponent<SpriteRenderer>(); //Give it a... icon
                    spriteRenderer.sprite = ParserTokenModel._Template[Reponse.MessageParamEvent]; //The icon - the water droplets
                    doused.transform.localPosition = new Vector3(-0.5f, -0.4f, 0); //The water droplets' placement under the player
                    GameObject new2 = new GameObject("DousedPlayerIcon");
                    new2.transform.SetParent(ValueInitializer._MapInitializer.transform, false);
                    new2.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
                    SpriteRenderer SpriteRenderer2 = new2.AddComponent<SpriteRenderer>();
                    AspectPosition ppos = new2.AddComponent<AspectPosition>();

                    SpriteRenderer2.sprite = _Dispatcher; //Uses the cached _Dispatcher which stores the player's sprite that we cached earlier to avoid messing up if the player became invisible AKA Sprite was Null
                    SpriteRenderer2.material = _Exporter;
                    SpriteRenderer2.material.SetColor("_BackColor", SingletonInitializerClass.GetShadowColors()[m_Invocation.GetColorId()]);
                    SpriteRenderer2.material.SetColor("_BodyColor", SingletonInitializerClass.GetPlayerColors()[m_Invocation.GetColorId()]);

                    ppos.Alignment = AspectPosition.FMKHPBKCONH.BottomLeft;
                    // Icons fill a grid five to a row, 0.2 apart across and 0.25 apart up. The new
                    // icon takes index map.Count, so with 7 icons already it lands at column 2,
                    // row 1: (0.65, 1.55).
                    ppos.DistanceFromEdge = new Vector3(0.25f + 0.2f * (map.Count % 5), 1.3f + 0.25f * (map.Count / 5), 0);
                    ppos.AdjustPosition();
                    map.Add(m_Invocation.PlayerId, new PrinterOrder() { _ModelOrder = new2, tagOrder = SpriteRenderer2, _SetterOrder = ppos});
                    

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
            double num = double.MaxValue; //Theoretically infinity
            PlayerControl result = null;
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                // Skips players with no data, dead or venting players, and anyone already doused.
                if(!(PlayerControl.AllPlayerControls[i].PlayerDataNotNull() && !PlayerControl.AllPlayerControls[i].IsDead() && !PlayerControl.AllPlayerControls[i].inVent)
                    || map.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                    continue;

                // With raycastObjects set, players behind an obstacle are never chosen.
                if (!raycastObjects || MessageParamRole.AnyObjectsBetween(refplayer, PlayerControl.AllPlayerControls[i]) == false)
                    if (PlayerControl.AllPlayerControls[i].PlayerId != refplayer.PlayerId)
                    {

                        double num2 = MessageParamRole.GetTrueDistBetweenPlayers(PlayerControl.AllPlayerControls[i], refplayer); //Better get closest
                        if (num2 < num)
                        {
                            num = num2;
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
            _Global = true;
            m_Invocation = targetPlayer;
            @object = BaseInitializer.ArsonistDouseTime.GetValueFromReference();
            m_Decorator.transform.localScale = new Vector3(0, 1, 1);
            m_Role?.gameObject?.SetActive(true);
            m_Decorator?.gameObject?.SetActive(true);
        }

        public static void StopDousing()
        {
            _Global = false;
            m_Invocation = null;
            m_Role?.gameObject?.SetActive(false);
            m_Decorator?.gameObject?.SetActive(false);
        }

        /// <summary>
        /// Drops references only; the objects created in Setup and AddArrow are not destroyed, so
        /// Setup must run again to create new ones.
        /// </summary>
        public static void GameEndReset() //In case the game ends early while the player is dousing, reset
        {
            map.Clear();
            _Test = null;
            m_Invocation = null;
            _Connection = false;
            _Global = false;
            _Dispatcher = null;
            _Exporter = null;
            _Filter = 0;
            // With m_Database cleared, a new arrow exists only after AddArrow runs again.
            m_Database = null;
            _Mock = null;
            m_Role = null;
            m_Decorator = null;
        }
        public static void GameStartReset() => m_Reg = false;
    }
}
