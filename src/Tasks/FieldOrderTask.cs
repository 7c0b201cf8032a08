using System;
using System.Collections.Generic;
using System.Linq;
using PowerTools;
using UnityEngine;
using HarmonyLib;
using Hazel;
using TownOfImpostors.Writers;
using TownOfImpostors.Classes;
using TownOfImpostors.Composer;
using TownOfImpostors.Properties;
using TownOfImpostors.Models;
using TownOfImpostors.Roles;
using TownOfImpostors.Shared;

namespace TownOfImpostors.Tasks
{
    /// <summary>
    /// Keeps the decoy state for this client: one decoy per owner keyed by the owner's PlayerId,
    /// skin ids captured at setup, the smoke puffs still fading, and the arrow that points to the
    /// local player's decoy. All of it is static, and only Reset clears it.
    /// </summary>
    public static class FieldOrderTask
    {
        /// <summary>
        /// Offset added to an owner's PlayerId to get the decoy's id, so owner 4 gets decoy 204.
        /// CheckDecoyTargets treats any kill target with an id of 200 or more as a decoy.
        /// </summary>
        public static int m_Class = 200;
        /// <summary>
        /// One decoy per owner. CreateDecoy uses Dictionary.Add, so an owner's existing decoy has
        /// to be destroyed before a new one is made, or Add throws.
        /// </summary>
        public static Dictionary<byte, InfoOrder> _Thread = new();
        /// <summary>
        /// Skin id per PlayerId, taken in Setup. CreateDecoy reads it with the indexer, so a player
        /// left out here makes it throw KeyNotFoundException.
        /// </summary>
        public static Dictionary<byte, uint> m_Creator = new();
        /// <summary>
        /// Smoke puffs that Update moves, fades and destroys.
        /// </summary>
        public static List<MapperParamRole> _Struct = new();
        public static ArrowBehaviour service = null;
        public static SpriteRenderer _Schema = null;
        /// <summary>
        /// Becomes true once Setup has run. While it is false, Update calls Setup for impostors who
        /// have the swap option.
        /// </summary>
        public static bool proccesor = false;
        public class InfoOrder
        {
            public PlayerControl _RepositoryOrder;
            public PlayerControl m_ComparatorOrder;
            public SpriteRenderer m_RuleOrder;
            public SpriteRenderer itemOrder;
            public SpriteRenderer _GetterOrder;
            public SpriteRenderer _AdvisorOrder;
            public PetBehaviour _ParamsOrder;
            public SkinLayer _ImporterOrder;
        }

        public class MapperParamRole
        {
            public GameObject m_AlgoOrder;
            public SpriteRenderer m_ResolverOrder;
            public Vector3 _ConfigurationOrder;
            public float dicOrder;
        }

        public static void Setup()
        {
            m_Creator.Clear();
            // A player is recorded only when the skin layer exists. The null-conditional chain
            // skips players whose physics or skin is not built yet instead of throwing.
            for (int z = 0; z < PlayerControl.AllPlayerControls.Count; z++)
                if (PlayerControl.AllPlayerControls[z].MyPhysics?.Skin?.layer != null)
                    m_Creator.Add(PlayerControl.AllPlayerControls[z].PlayerId, PlayerControl.AllPlayerControls[z].GetSkinId());

            // Each call builds a new arrow object under the local player.
            SetupDecoyArrow();

            proccesor = true;
        }

        /// <summary>
        /// Per-frame driver. Setup runs lazily on the first frame the local player is an impostor
        /// with DecoySwapAbility on.
        /// </summary>
        public static void Update()
        {
            if (proccesor)
            {
                // Impostors with the swap option, and the trickster, see the arrow while their own
                // decoy exists. Otherwise it is hidden.
                if ((PlayerControl.LocalPlayer.IsImpostor() && (BaseInitializer.DecoySwapAbility.GetBoolFromReference())) || AttrClass.IsTrickster(PlayerControl.LocalPlayer.PlayerId))
                {
                    if (_Thread.ContainsKey(PlayerControl.LocalPlayer.PlayerId))
                    {
                        service.target = _Thread[PlayerControl.LocalPlayer.PlayerId].m_ComparatorOrder.transform.position;
                        service.gameObject.SetActive(true);
                    }
                    else
                    {
                        service.gameObject.SetActive(false);
                    }
                }
                // Smoke drift speed is direction * alpha * 0.05 * dicOrder. At full alpha with
                // dicOrder 15 that is at most 0.75 units per second, because the direction has
                // length at most 1. The puff slows down as it fades.
                for (int i = 0; i < _Struct.Count; i++)
                {
                    _Struct[i].m_AlgoOrder.transform.position += _Struct[i]._ConfigurationOrder * _Struct[i].m_ResolverOrder.color.a * 0.05f * _Struct[i].dicOrder * Time.deltaTime;
                    // Alpha drops by 1 per second, so a puff that starts fully opaque is gone
                    // after about one second. The colour stays white.
                    _Struct[i].m_ResolverOrder.color = new Color(1, 1, 1, _Struct[i].m_ResolverOrder.color.a - Time.deltaTime);
                    if (_Struct[i].m_ResolverOrder.color.a <= 0)
                    {
                        UnityEngine.Object.Destroy(_Struct[i].m_AlgoOrder);
                        _Struct.RemoveAt(i--);
                    }
                }
            }
            else if (PlayerControl.LocalPlayer.IsImpostor() && (BaseInitializer.DecoySwapAbility.GetBoolFromReference()))
            {
                Setup();
            }
        }

        public static void SetupDecoyArrow()
        {
            var gameObject = new GameObject("TricksterDecoyArrowParent");
            gameObject.transform.SetParent(PlayerControl.LocalPlayer.transform, false);

            var iconGameObject = new GameObject("TricksterDecoyArrow");
            iconGameObject.transform.SetParent(gameObject.transform, false);
            var arrow = iconGameObject.AddComponent<ArrowBehaviour>();
            var decoyRenderer = iconGameObject.AddComponent<SpriteRenderer>();
            // Layer 5 is Unity's built-in UI layer.
            iconGameObject.layer = 5;

            decoyRenderer.sprite = ParserTokenModel._Template[Reponse.TricksterDecoy];
            decoyRenderer.sortingOrder = -5;
            decoyRenderer.flipX = true;
            decoyRenderer.flipY = true;

            service = arrow;
            _Schema = decoyRenderer;

            // The arrow starts hidden. Update shows it once the local player has a decoy.
            arrow.gameObject.SetActive(false);
            arrow.image = decoyRenderer;
            arrow.target = PlayerControl.LocalPlayer.transform.position;
        }

        /// <summary>
        /// Lets the kill button target the nearest decoy that has a clear line to the local player.
        /// The decoy replaces the current target only when it is nearer than that target.
        /// </summary>
        public static void CheckDecoyTargets()
        {
            PlayerControl closestPlayer = GetClosestDecoy(PlayerControl.LocalPlayer, true);
            if (closestPlayer != null)
            {
                float distance = Vector3.Distance(closestPlayer.transform.position, PlayerControl.LocalPlayer.transform.position);
                if (ValueInitializer._MapInitializer.KillButton.CurrentTarget != null)
                {
                    float oldTarget = Vector3.Distance(ValueInitializer._MapInitializer.KillButton.CurrentTarget.transform.position, PlayerControl.LocalPlayer.transform.position);
                    if (distance < oldTarget)
                    {
                        // The limit is the distance looked up from the table, indexed by the
                        // current game option.
                        if (distance <= IGDMNKLDEPI.FECFGOOCIJL[PlayerControl.GameOptions.MLLMFMOMIAC])
                            ValueInitializer._MapInitializer.KillButton.SetTarget(closestPlayer);
                        else
                            ValueInitializer._MapInitializer.KillButton.SetTarget(null);
                    }
                }
                else
                {
                    if (distance <= IGDMNKLDEPI.FECFGOOCIJL[PlayerControl.GameOptions.MLLMFMOMIAC])
                        ValueInitializer._MapInitializer.KillButton.SetTarget(closestPlayer);
                    else
                        ValueInitializer._MapInitializer.KillButton.SetTarget(null);
                }
            }
            else if ((ValueInitializer._MapInitializer.KillButton.CurrentTarget != null) && ValueInitializer._MapInitializer.KillButton.CurrentTarget.PlayerId >= 200)
            {
                ValueInitializer._MapInitializer.KillButton.SetTarget(null);
            }
        }

        /// <summary>
        /// Builds a visual copy of refPlayer at refPlayer's position. Colour, material, hat, pet
        /// and skin come from cloneRoot, which is the player refPlayer is disguised as when
        /// Producer._Factory lists them. Sprite, name and facing come from refPlayer itself.
        /// </summary>
        public static void CreateDecoy(PlayerControl refPlayer)
        {
            // player's flip
            bool flip = refPlayer.GetPlayerRenderer().flipX;
            PlayerControl cloneRoot = refPlayer;
            if (Producer._Factory.ContainsKey(refPlayer.PlayerId))
                cloneRoot = MessageParamRole.GetPlayerById(Producer._Factory[refPlayer.PlayerId]);

            // CLONE GENERAL

            var gameObject = new GameObject("Decoy");
            var player = gameObject.AddComponent<PlayerControl>();
            SpriteRenderer sprite = gameObject.AddComponent<SpriteRenderer>();

            refPlayer.MyPhysics.NDIJGONKPMC.Play(refPlayer.MyPhysics.IdleAnim, 1f);
            sprite.sprite = refPlayer.GetPlayerRenderer().sprite;
            sprite.material = cloneRoot.GetPlayerRenderer().material;
            sprite.material.SetFloat("_Outline", 0f);
            sprite.flipX = flip;

            if (AuthenticationParserProperty.m_Model)
            {
                sprite.material.SetColor("_BackColor", AuthenticationParserProperty._Printer);
                sprite.material.SetColor("_BodyColor", AuthenticationParserProperty._Printer);
            }

            // Decoy id is the owner's id plus m_Class, so owner 3 gives decoy 203.
            player.PlayerId = (byte)(refPlayer.PlayerId + m_Class);
            player.transform.position = refPlayer.transform.position;
            player.gameObject.name = "Decoy";
            player.JCLEEAHKPKG = new GameData.OFKOJOKOOAK(player);

            player.SetColorId(cloneRoot.GetColorId());
            player.SetHatId(cloneRoot.GetHatId());
            player.SetPetId(cloneRoot.GetPetId());
            player.SetSkinId(cloneRoot.GetSkinId());
            // The name is taken from refPlayer, not from the disguise source.
            player.SetPlayerName(refPlayer.GetPlayerName());
            player.SetPlayerId((byte)(refPlayer.PlayerId + m_Class));

            // CLONE HAT FRONT

            var hat = new GameObject("HatParent");
            hat.transform.SetParent(player.transform, false);
            // The hat's x offset mirrors with facing: +0.05 when flipped, -0.05 otherwise.
            // SetDecoyFlip uses the same values, so the two have to stay in step.
            hat.transform.localPosition = new Vector3(flip ? 0.05f : -0.05f, 0.65f, 0f);
            hat.layer = 8;
            var gameObject3 = new GameObject("Front");
            gameObject3.transform.SetParent(hat.transform, false);
            var spriteRenderer3 = gameObject3.AddComponent<SpriteRenderer>();
            spriteRenderer3.sprite = cloneRoot.HatRenderer.FrontLayer?.sprite;
            spriteRenderer3.flipX = flip;
            spriteRenderer3.enabled = cloneRoot.HatRenderer.FrontLayer.enabled;
            // While m_Model is set, the accessory renderers start transparent and are registered
            // with AuthenticationParserProperty.
            if (AuthenticationParserProperty.m_Model)
            {
                spriteRenderer3.color = new Color(1, 1, 1, 0);
                AuthenticationParserProperty.AddHatRenderer(spriteRenderer3);
            }
            // The tiny z offsets stack the layers: hat front at -0.000002 in front of the skin
            // (-0.000001), and hat back at +0.000001 behind the body.
            gameObject3.transform.position += new Vector3(0, 0, -0.000002f);
            gameObject3.layer = 8;

            // CLONE HAT BACK

            var gameObject2 = new GameObject("Back");
            gameObject2.transform.SetParent(hat.transform, false);
            var spriteRenderer2 = gameObject2.AddComponent<SpriteRenderer>();
            spriteRenderer2.sprite = cloneRoot.HatRenderer.BackLayer?.sprite;
            spriteRenderer2.flipX = flip;
            spriteRenderer2.enabled = cloneRoot.HatRenderer.BackLayer.enabled;
            if (AuthenticationParserProperty.m_Model)
            {
                spriteRenderer2.color = new Color(1, 1, 1, 0);
                AuthenticationParserProperty.AddHatRenderer(spriteRenderer2);
            }
            gameObject2.transform.position += new Vector3(0, 0, 0.000001f);
            gameObject2.layer = 8;

            // CLONE SKIN

            var gameObject4 = new GameObject("Skin");
            gameObject4.transform.SetParent(player.transform, false);
            var skinLayer = UnityEngine.Object.Instantiate(cloneRoot.MyPhysics.Skin, gameObject4.transform);
            var spriteRenderer4 = skinLayer.GetComponent<SpriteRenderer>();
            // The skin is built from the id that Setup captured for cloneRoot.
            skinLayer.MPEPCGDPFOD(m_Creator[cloneRoot.PlayerId], flip);

            if (AuthenticationParserProperty.m_Model)
            {
                spriteRenderer4.color = new Color(1, 1, 1, 0);
                AuthenticationParserProperty.AddRenderer(spriteRenderer4);
            }

            spriteRenderer4.enabled = true;
            gameObject4.layer = 8;
            skinLayer.gameObject.layer = 8;

            gameObject4.transform.position = player.transform.position + new Vector3(0, 0, -0.000001f);
            skinLayer.transform.
                position = player.transform.position + new Vector3(0, 0, -0.000001f);

            // Skin id 18 is not flipped here. SetDecoyFlip rebuilds that skin through MPEPCGDPFOD
            // instead.
            if (cloneRoot?.MyPhysics?.Skin?.layer?.sprite != null && cloneRoot.GetSkinId() != 18) // "Newman"
                spriteRenderer4.flipX = flip;

            // CLONE PET

            var petBehaviour = UnityEngine.Object.Instantiate(DestroyableSingleton<HatManager>.PNHJJOPNHNC.BIEOOOMIPCN(player.GetPetId()), player.transform);
            // The pet sits at a random spot within ±0.45 in x and ±0.25 in y of the decoy, and
            // faces a random way.
            petBehaviour.transform.localPosition = new Vector3(UnityEngine.Random.Range(-0.45f, 0.45f), UnityEngine.Random.Range(-0.25f, 0.25f), 0f);
            petBehaviour.transform.localScale = new Vector3(1f, 1f, 1f);
            petBehaviour.gameObject.layer = 8;
            SpriteRenderer spriteRenderer5 = petBehaviour.GetComponent<SpriteRenderer>();
            spriteRenderer5.flipX = UnityEngine.Random.Range(0, 2) != 0;
            if (cloneRoot.CurrentPet?.rend?.material != null)
                spriteRenderer5.material = cloneRoot.CurrentPet.rend.material;

            if (AuthenticationParserProperty.m_Model)
            {
                if (petBehaviour?.rend != null)
                {
                    petBehaviour.rend.color = new Color(1, 1, 1, 0);
                    AuthenticationParserProperty.AddRenderer(petBehaviour.rend);
                }
                if (petBehaviour?.shadowRend != null)
                {
                    petBehaviour.shadowRend.color = new Color(1, 1, 1, 0);
                    AuthenticationParserProperty.AddRenderer(petBehaviour.shadowRend);
                }
            }

            // DECOY PHYSICS

            var rigidbody2d = player.gameObject.AddComponent<Rigidbody2D>();
            // Zero gravity keeps the Rigidbody2D from pulling the decoy downward on a top-down
            // map.
            rigidbody2d.gravityScale = 0f;
            player.transform.localScale = refPlayer.transform.localScale;

            // ADD PLAYER NAME TAG

            var component3 = refPlayer.transform.GetComponentInChildren<TextRenderer>();
            // The name tag is copied from the first TextRenderer found under refPlayer.
            var new_txt = UnityEngine.Object.Instantiate(component3, player.transform);
            new_txt.transform.position = component3.transform.position;
            new_txt.Text = (component3).Text;
            new_txt.Color = (component3).Color;

            // Taking the decoy out of the global player lists keeps code that walks those lists
            // from seeing it as a player.
            PlayerControl.AllPlayerControls.Remove(player);
            GameData.Instance.AllPlayers.Remove(player.GetPlayerInfo());

            // Throws if refPlayer already has a decoy.
            _Thread.Add(refPlayer.PlayerId, new InfoOrder()
            {
                _RepositoryOrder = cloneRoot,
                m_ComparatorOrder = player,
                m_RuleOrder = sprite,
                itemOrder = spriteRenderer3,
                _GetterOrder = spriteRenderer2,
                _AdvisorOrder = spriteRenderer4,
                _ParamsOrder = petBehaviour,
                _ImporterOrder = skinLayer
            });
        }

        /// <summary>
        /// Casts in 2D from refPlayer toward targetPlayer over the distance between them, against
        /// MessageParamRole.ShipAndObjectsLayerMask. z is dropped. Returns false when either player
        /// is null.
        /// </summary>
        public static bool AnyObjectsBetween(PlayerControl refPlayer, PlayerControl targetPlayer)
        {
            if (refPlayer != null && targetPlayer!=null)
            {
                Vector2 vector = refPlayer.transform.position;
                Vector2 vector2 = new Vector2(targetPlayer.transform.position.x, targetPlayer.transform.position.y) - vector;
                float magnitude = vector2.magnitude;
                return IEPBCHBGDOA.HKFKKEKGLHF(vector, vector2.normalized, magnitude, MessageParamRole.ShipAndObjectsLayerMask);
            }
            return false;
        }
        /// <summary>
        /// Returns the nearest decoy not owned by refplayer, or null when there is none. Keys and
        /// Values of one Dictionary come out in the same order, so index i pairs an owner with its
        /// decoy.
        /// </summary>
        public static PlayerControl GetClosestDecoy(PlayerControl refplayer, bool raycastObjects)
        {
            double notFound = double.MaxValue;
            PlayerControl closestPlayer = null;

            List<byte> keyList = _Thread.Keys.ToList();
            List<InfoOrder> infoOrders = _Thread.Values.ToList();

            for (int i = 0; i < infoOrders.Count; i++)
            {
                if (infoOrders[i] == null || keyList[i] == refplayer.PlayerId)
                    continue;

                // With raycastObjects, a decoy behind an obstacle is skipped even when it is the
                // closest.
                if (raycastObjects && AnyObjectsBetween(refplayer, infoOrders[i].m_ComparatorOrder))
                    continue;

                double tempDistance = Vector3.Distance(infoOrders[i].m_ComparatorOrder.transform.position, refplayer.transform.position);
                if (tempDistance < notFound)
                {
                    notFound = tempDistance;
                    closestPlayer = infoOrders[i].m_ComparatorOrder;
                }
            }
            return closestPlayer;
        }

        /// <summary>
        /// Plays the killer's kill animation at the killer's current spot. After the clip length,
        /// it snaps the killer to where the decoy stood and destroys the decoy. Throws if
        /// refPlayerId has no decoy.
        /// </summary>
        public static void MurderDecoy(PlayerControl killer, byte refPlayerId)
        {
            PlayerControl queryPlayer = killer;
            byte cloneId = refPlayerId;
            // The decoy's position is read now, so the later snap uses it even after the decoy is
            // destroyed.
            Vector3 origin = _Thread[cloneId].m_ComparatorOrder.transform.position;

            // LOCALPLAYER KILLSFX
            if (queryPlayer.PlayerId == PlayerControl.LocalPlayer.PlayerId && NFONDPLFBCP.IMDPNBBIMCH())
                SoundManager.FODPBCKIIOM.PlaySound(PlayerControl.LocalPlayer.KillSfx, false, 0.8f);

            // RESET KILL COOLDOWN
            if (queryPlayer.IsImpostor())
            {
                // Impostors get the full impostor cooldown. A local sheriff only records the time
                // of the kill.
                queryPlayer.SetKillTimer(SingletonInitializerClass.GetImpostorKillCooldownSetting());
            }
            else if (AttrClass.IsSheriff(queryPlayer.PlayerId) && queryPlayer.PlayerId == PlayerControl.LocalPlayer.PlayerId)
            {
                Proc.initializerInitializer = DateTime.UtcNow;
            }

            PlayerPhysics _playerPhysics = queryPlayer.MyPhysics;
            // The killer is frozen, and the local camera is locked, until the delayed callback
            // undoes both.
            KillAnimation.SetMovement(queryPlayer, false);
            if (queryPlayer.PlayerId == PlayerControl.LocalPlayer.PlayerId)
                Camera.main.GetComponent<FollowerCamera>().Locked = true;

            var component = queryPlayer.GetComponent<SpriteAnim>();
            var deathClip = queryPlayer.KillAnimations[0].BlurAnim;
            component.Play(deathClip, 1f);
            ValueInitializer.m_ParameterInitializer.Add(ValueInitializer.m_ParameterInitializer.Count, new ValueInitializer.IteratorOrder()
            {
                m_MessageOrder = deathClip.length,
                m_CustomerOrder = new Action(() =>
                {
                    queryPlayer.NetTransform.SnapTo(origin);
                    component.Play(_playerPhysics.IdleAnim, 1f);
                    KillAnimation.SetMovement(queryPlayer, true);
                    if (queryPlayer.PlayerId == PlayerControl.LocalPlayer.PlayerId)
                        Camera.main.GetComponent<FollowerCamera>().Locked = false;
                    // DestroyDecoy checks the key, so a decoy that was already removed makes this
                    // a no-op.
                    DestroyDecoy(cloneId);
                })
            });
        }

        /// <summary>
        /// Does nothing for an id without a decoy. Otherwise it spawns 3 to 5 smoke puffs (the int
        /// Range upper bound is exclusive), then destroys the decoy and forgets it.
        /// </summary>
        public static void DestroyDecoy(byte refPlayerId)
        {
            if (_Thread.ContainsKey(refPlayerId))
            {
                int random = UnityEngine.Random.Range(3, 6);
                for (int i = 0; i < random; i++)
                    CreateSmoke(_Thread[refPlayerId].m_ComparatorOrder.transform.position);
                UnityEngine.Object.Destroy(_Thread[refPlayerId].m_ComparatorOrder.gameObject);
                _Thread.Remove(refPlayerId);
            }
        }

        /// <summary>
        /// Each puff gets scale 0.7–1.3, a random rotation, a random direction with z = 0 and a
        /// speed factor of 10–20. Update takes it from there.
        /// </summary>
        private static void CreateSmoke(Vector3 origin)
        {
            GameObject gameObject = new GameObject("Smoke");
            SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = UnityEngine.Random.Range(0, 2) == 0 ? ParserTokenModel._Template[Reponse.TricksterSmoke1] : ParserTokenModel._Template[Reponse.TricksterSmoke2];
            Vector3 configuration = UnityEngine.Random.insideUnitCircle;
            gameObject.transform.position = origin;
            float rand = UnityEngine.Random.Range(0.7f, 1.3f);
            gameObject.transform.localScale = new Vector3(rand, rand, 1F);
            gameObject.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
            _Struct.Add(new MapperParamRole()
            {
                m_AlgoOrder = gameObject,
                m_ResolverOrder = spriteRenderer,
                _ConfigurationOrder = configuration,
                dicOrder = UnityEngine.Random.Range(10f, 20f)
            });
        }

        /// <summary>
        /// Exchanges the places of the owner and their decoy, and of their pets. Throws if
        /// refPlayerId has no decoy.
        /// </summary>
        public static void SwapDecoy(byte refPlayerId)
        {
            PlayerControl CurrentPlayer = MessageParamRole.GetPlayerById(refPlayerId); // THE ACTUAL PLAYER
            // When the owner is disguised, the pet id comes from the disguise source, the same way
            // CreateDecoy picked the pet.
            uint playerPet = CurrentPlayer.GetPetId();
            // IF ACTUAL PLAYER HAS BEEN SWAPPED BY A TRICKSTER
            if (Producer._Factory.ContainsKey(refPlayerId))
                playerPet = MessageParamRole.GetPlayerById(Producer._Factory[refPlayerId]).GetPetId();

            PlayerControl clonePlayer = _Thread[refPlayerId].m_ComparatorOrder;
            Vector3 pos = CurrentPlayer.transform.position; // PLAYER POSITION
            Vector3 cpos = Vector3.zero; // CURRENT PLAYER PET POSITION
            Vector3 opos = Vector3.zero; // DECOY PLAYER PET POSITION
            Vector3 hpos = Vector3.zero; // DECOY PLAYER PET LOCAL POSITION
            bool cflip = false; // CURRENT PLAYER PET FLIP BOOL
            bool oflip = false; // OTHER (DECOY) PLAYER PET FLIP BOOL

            // Facing is exchanged before anything moves.
            SetDecoyFlip(refPlayerId);

            // CURRENT PLAYER HAS A PET
            if (playerPet != 0)
            {
                cflip = CurrentPlayer.CurrentPet.rend.flipX;
                cpos = CurrentPlayer.CurrentPet.transform.position;
            }
            // DECOY PLAYER HAS A PET
            if (_Thread[refPlayerId]._ParamsOrder != null)
            {
                oflip = _Thread[refPlayerId]._ParamsOrder.rend.flipX;
                opos = _Thread[refPlayerId]._ParamsOrder.transform.position;
            }

            // Movement is halted before the owner is teleported to the decoy's spot.
            CurrentPlayer.NetTransform.Halt(); // STOP CURRENT PLAYER MOVEMENT
            CurrentPlayer.NetTransform.SnapTo(clonePlayer.transform.position); // TELEPORT THE CURRENT PLAYER

            // SWITCH PLAYER POSITIONS
            clonePlayer.transform.position = pos;

            hpos = _Thread[refPlayerId]._ParamsOrder.transform.localPosition;

            // SWITCH PET POSITIONS
            if (playerPet != 0)
            {
                // Pet positions and facings are exchanged only when both the owner and the decoy
                // have a pet.
                if (_Thread[refPlayerId]._ParamsOrder != null)
                {
                    // SWITCH PET FLIP BOOLS
                    CurrentPlayer.CurrentPet.rend.flipX = oflip;
                    _Thread[refPlayerId]._ParamsOrder.rend.flipX = cflip;
                    CurrentPlayer.CurrentPet.transform.position = opos;
                    _Thread[refPlayerId]._ParamsOrder.transform.position = cpos;
                }
            }
            else if (_Thread[refPlayerId]._ParamsOrder != null)
            {
                _Thread[refPlayerId]._ParamsOrder.transform.localPosition = hpos;
            }
        }

        /// <summary>
        /// Exchanges facing: the decoy takes the owner's current flip, and the owner takes the
        /// decoy's previous flip. Hat offsets match those in CreateDecoy.
        /// </summary>
        public static void SetDecoyFlip(byte refPlayerId)
        {
            PlayerControl CurrentPlayer = MessageParamRole.GetPlayerById(refPlayerId); // THE ACTUAL PLAYER
            bool flip = CurrentPlayer.GetPlayerRenderer().flipX; // CURRENT PLAYER FLIP BOOL
            bool prev_flip = _Thread[refPlayerId].m_RuleOrder.flipX; // DECOY PLAYER FLIP BOOL

            _Thread[refPlayerId].m_RuleOrder.flipX = flip;

            _Thread[refPlayerId].itemOrder.transform.parent.localPosition = new Vector3(flip ? 0.05f : -0.05f, 0.65f, 0f); // HAT X POSITION
            _Thread[refPlayerId].itemOrder.flipX = flip;
            _Thread[refPlayerId]._GetterOrder.flipX = flip;

            // SKIN POSITION (NEWMAN)
            if (_Thread[refPlayerId]._RepositoryOrder.GetSkinId() == 18) // NEWMAN
                _Thread[refPlayerId]._ImporterOrder.MPEPCGDPFOD(_Thread[refPlayerId]._RepositoryOrder.GetSkinId(), flip);
            else
                _Thread[refPlayerId]._AdvisorOrder.flipX = flip;

            CurrentPlayer.GetPlayerRenderer().flipX = prev_flip; // CURRENT PLAYER RESTORES FLIP BOOL

            CurrentPlayer.MyPhysics.ResetMoveState(true);
        }

        public static void DestroyAllDecoys()
        {
            // Keys are copied first because DestroyDecoy removes entries, and changing a
            // Dictionary while enumerating its Keys throws.
            List<byte> keyList = _Thread.Keys.ToList();
            for (int i = 0; i < keyList.Count; i++)
                DestroyDecoy(keyList[i]);
        }

        /// <summary>
        /// Only drops references. It destroys none of the decoy, smoke or arrow GameObjects.
        /// </summary>
        public static void Reset()
        {
            _Thread.Clear();
            m_Creator.Clear();
            _Struct.Clear();
            service = null;
            _Schema = null;
            proccesor = false;
        }
    }
}
