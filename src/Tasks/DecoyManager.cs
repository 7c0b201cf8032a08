/*
 * Creates decoys, which are visual copies of players, and runs their life cycle in shared static
 * state keyed by the owner's player id. Update first waits until Setup has recorded skin ids and
 * built the local arrow. After that it points the arrow at the local player's own decoy and ages
 * the smoke puffs. CreateDecoy needs Setup to have run first, because it reads m_SkinIds for the
 * player being copied. CheckDecoyTargets lets the kill button aim at another player's decoy, and
 * MurderDecoy plays the kill animation and then calls DestroyDecoy, which leaves smoke behind.
 * SwapDecoy exchanges an owner and its decoy, and Reset clears every reference.
 */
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
    public static class DecoyManager
    {
        /// <summary>
        /// A decoy's id is its owner's id plus this value, so any id of 200 or more marks a decoy
        /// in CheckDecoyTargets. In the default unchecked context, an owner id of 56 or more wraps
        /// in the byte cast.
        /// </summary>
        public static int m_DecoyIdOffset = 200;
        /// <summary>
        /// Holds one decoy per owner id. CreateDecoy's Add throws if the owner already has one.
        /// </summary>
        public static Dictionary<byte, DecoyInfo> _Decoys = new();
        /// <summary>
        /// Maps each player id to a skin id. Setup fills it and CreateDecoy reads it for the player
        /// being copied.
        /// </summary>
        public static Dictionary<byte, uint> m_SkinIds = new();
        public static List<SmokePuff> _SmokePuffs = new();
        public static ArrowBehaviour decoyArrow = null;
        public static SpriteRenderer _DecoyArrowRenderer = null;
        /// <summary>
        /// Set by Setup and cleared by Reset. While it is false, Update only checks whether to call
        /// Setup.
        /// </summary>
        public static bool setupDone = false;
        public class DecoyInfo
        {
            public PlayerControl _CloneSource;
            public PlayerControl m_DecoyPlayer;
            public SpriteRenderer m_BodyRenderer;
            public SpriteRenderer hatFrontRenderer;
            public SpriteRenderer _HatBackRenderer;
            public SpriteRenderer _SkinRenderer;
            public PetBehaviour _Pet;
            public SkinLayer _SkinLayer;
        }

        public class SmokePuff
        {
            public GameObject m_SmokeObject;
            public SpriteRenderer m_Renderer;
            public Vector3 _Direction;
            public float driftSpeed;
        }

        /// <summary>
        /// Builds a new arrow on every call, and Update calls it again after each Reset.
        /// </summary>
        public static void Setup()
        {
            // Cleared first because Add throws on a key that is already there. Players whose skin
            // layer is null get no entry.
            m_SkinIds.Clear();
            for (int z = 0; z < PlayerControl.AllPlayerControls.Count; z++)
                if (PlayerControl.AllPlayerControls[z].MyPhysics?.Skin?.layer != null)
                    m_SkinIds.Add(PlayerControl.AllPlayerControls[z].PlayerId, PlayerControl.AllPlayerControls[z].GetSkinId());

            SetupDecoyArrow();

            setupDone = true;
        }

        /// <summary>
        /// Meant to run every frame.
        /// </summary>
        public static void Update()
        {
            if (setupDone)
            {
                // Only local players who qualify use the arrow, and it targets only their own
                // decoy. The arrow stays hidden while they have none.
                if ((PlayerControl.LocalPlayer.IsImpostor() && (CustomOptionId.DecoySwapAbility.GetBoolFromReference())) || RoleRegistry.IsTrickster(PlayerControl.LocalPlayer.PlayerId))
                {
                    if (_Decoys.ContainsKey(PlayerControl.LocalPlayer.PlayerId))
                    {
                        decoyArrow.target = _Decoys[PlayerControl.LocalPlayer.PlayerId].m_DecoyPlayer.transform.position;
                        decoyArrow.gameObject.SetActive(true);
                    }
                    else
                    {
                        decoyArrow.gameObject.SetActive(false);
                    }
                }
                // Smoke drift speed is direction * alpha * 0.05 * driftSpeed. At full alpha with
                // driftSpeed 15 that is at most 0.75 units per second, because the direction has
                // length at most 1. The puff slows down as it fades.
                for (int i = 0; i < _SmokePuffs.Count; i++)
                {
                    _SmokePuffs[i].m_SmokeObject.transform.position += _SmokePuffs[i]._Direction * _SmokePuffs[i].m_Renderer.color.a * 0.05f * _SmokePuffs[i].driftSpeed * Time.deltaTime;
                    // Alpha falls by deltaTime each frame, so a puff that starts at alpha 1 is
                    // gone after about one second. The tint is reset to white at the same time.
                    _SmokePuffs[i].m_Renderer.color = new Color(1, 1, 1, _SmokePuffs[i].m_Renderer.color.a - Time.deltaTime);
                    if (_SmokePuffs[i].m_Renderer.color.a <= 0)
                    {
                        UnityEngine.Object.Destroy(_SmokePuffs[i].m_SmokeObject);
                        // The post-decrement revisits index i, so the puff that shifts into that
                        // slot is not skipped.
                        _SmokePuffs.RemoveAt(i--);
                    }
                }
            }
            else if (PlayerControl.LocalPlayer.IsImpostor() && (CustomOptionId.DecoySwapAbility.GetBoolFromReference()))
            {
                Setup();
            }
        }

        /// <summary>
        /// Parents the arrow to the local player so it travels with them. The arrow starts hidden
        /// and aimed at the player until Update retargets it.
        /// </summary>
        public static void SetupDecoyArrow()
        {
            var gameObject = new GameObject("TricksterDecoyArrowParent");
            gameObject.transform.SetParent(PlayerControl.LocalPlayer.transform, false);

            var iconGameObject = new GameObject("TricksterDecoyArrow");
            iconGameObject.transform.SetParent(gameObject.transform, false);
            var arrow = iconGameObject.AddComponent<ArrowBehaviour>();
            var decoyRenderer = iconGameObject.AddComponent<SpriteRenderer>();
            iconGameObject.layer = 5;

            decoyRenderer.sprite = CustomSprites._Sprites[SpriteName.DecoyArrow];
            decoyRenderer.sortingOrder = -5;
            decoyRenderer.flipX = true;
            decoyRenderer.flipY = true;

            decoyArrow = arrow;
            _DecoyArrowRenderer = decoyRenderer;

            arrow.gameObject.SetActive(false);
            arrow.image = decoyRenderer;
            arrow.target = PlayerControl.LocalPlayer.transform.position;
        }

        /// <summary>
        /// Uses the closest decoy that belongs to someone else and is not blocked by any object.
        /// </summary>
        public static void CheckDecoyTargets()
        {
            PlayerControl closestDecoy = GetClosestDecoy(PlayerControl.LocalPlayer, true);
            if (closestDecoy != null)
            {
                float distance = Vector3.Distance(closestDecoy.transform.position, PlayerControl.LocalPlayer.transform.position);
                if (HudManagerPatches._HudManager.KillButton.CurrentTarget != null)
                {
                    float targetDistance = Vector3.Distance(HudManagerPatches._HudManager.KillButton.CurrentTarget.transform.position, PlayerControl.LocalPlayer.transform.position);
                    // A decoy takes over only when it is strictly closer than the current target.
                    // For example, with a real target at 1.2 and a decoy at 0.8, the decoy is
                    // chosen if 0.8 is within the limit; otherwise the target is cleared.
                    if (distance < targetDistance)
                    {
                        if (distance <= IGDMNKLDEPI.FECFGOOCIJL[PlayerControl.GameOptions.MLLMFMOMIAC])
                            HudManagerPatches._HudManager.KillButton.SetTarget(closestDecoy);
                        else
                            HudManagerPatches._HudManager.KillButton.SetTarget(null);
                    }
                }
                else
                {
                    if (distance <= IGDMNKLDEPI.FECFGOOCIJL[PlayerControl.GameOptions.MLLMFMOMIAC])
                        HudManagerPatches._HudManager.KillButton.SetTarget(closestDecoy);
                    else
                        HudManagerPatches._HudManager.KillButton.SetTarget(null);
                }
            }
            else if ((HudManagerPatches._HudManager.KillButton.CurrentTarget != null) && HudManagerPatches._HudManager.KillButton.CurrentTarget.PlayerId >= m_DecoyIdOffset)
            {
                HudManagerPatches._HudManager.KillButton.SetTarget(null);
            }
        }

        /// <summary>
        /// Builds a visual copy of refPlayer at refPlayer's position. Colour, material, hat, pet
        /// and skin come from cloneRoot, which is the player refPlayer is disguised as when
        /// DisguiseState._DisguisedAs lists them. Sprite, name and facing come from refPlayer itself.
        /// </summary>
        public static void CreateDecoy(PlayerControl refPlayer)
        {
            // player's flip
            bool flip = refPlayer.GetPlayerRenderer().flipX;
            PlayerControl cloneRoot = refPlayer;
            if (DisguiseState._DisguisedAs.ContainsKey(refPlayer.PlayerId))
                cloneRoot = Helpers.GetPlayerById(DisguiseState._DisguisedAs[refPlayer.PlayerId]);

            // CLONE GENERAL

            var gameObject = new GameObject("Decoy");
            var decoy = gameObject.AddComponent<PlayerControl>();
            SpriteRenderer bodyRenderer = gameObject.AddComponent<SpriteRenderer>();

            // Puts refPlayer into its idle animation before its sprite is copied.
            refPlayer.MyPhysics.NDIJGONKPMC.Play(refPlayer.MyPhysics.IdleAnim, 1f);
            bodyRenderer.sprite = refPlayer.GetPlayerRenderer().sprite;
            // Colours follow cloneRoot, so a disguised owner's decoy shows the disguise. The
            // outline is switched off.
            bodyRenderer.material = cloneRoot.GetPlayerRenderer().material;
            bodyRenderer.material.SetFloat("_Outline", 0f);
            bodyRenderer.flipX = flip;

            // During the sabotage the body is painted in the anonymous grey.
            if (CommsAnonymity.m_CommsSabotaged)
            {
                bodyRenderer.material.SetColor("_BackColor", CommsAnonymity._AnonymousGrey);
                bodyRenderer.material.SetColor("_BodyColor", CommsAnonymity._AnonymousGrey);
            }

            // Decoy id is the owner's id plus m_DecoyIdOffset, so owner 3 gives decoy 203.
            decoy.PlayerId = (byte)(refPlayer.PlayerId + m_DecoyIdOffset);
            decoy.transform.position = refPlayer.transform.position;
            decoy.gameObject.name = "Decoy";
            decoy.JCLEEAHKPKG = new GameData.OFKOJOKOOAK(decoy);

            decoy.SetColorId(cloneRoot.GetColorId());
            decoy.SetHatId(cloneRoot.GetHatId());
            decoy.SetPetId(cloneRoot.GetPetId());
            decoy.SetSkinId(cloneRoot.GetSkinId());
            decoy.SetPlayerName(refPlayer.GetPlayerName());
            // The decoy id is set a second time, now through SetPlayerId, after the cosmetic ids
            // have been copied.
            decoy.SetPlayerId((byte)(refPlayer.PlayerId + m_DecoyIdOffset));

            // CLONE HAT FRONT

            var hat = new GameObject("HatParent");
            hat.transform.SetParent(decoy.transform, false);
            // The hat sits 0.05 to the right when flipped and 0.05 to the left otherwise.
            // SetDecoyFlip uses the same numbers.
            hat.transform.localPosition = new Vector3(flip ? 0.05f : -0.05f, 0.65f, 0f);
            hat.layer = 8;
            var hatFront = new GameObject("Front");
            hatFront.transform.SetParent(hat.transform, false);
            var hatFrontRenderer = hatFront.AddComponent<SpriteRenderer>();
            hatFrontRenderer.sprite = cloneRoot.HatRenderer.FrontLayer?.sprite;
            hatFrontRenderer.flipX = flip;
            hatFrontRenderer.enabled = cloneRoot.HatRenderer.FrontLayer.enabled;
            // While m_CommsSabotaged is set, the accessory renderers start transparent and are registered
            // with CommsAnonymity.
            if (CommsAnonymity.m_CommsSabotaged)
            {
                hatFrontRenderer.color = new Color(1, 1, 1, 0);
                CommsAnonymity.AddHatRenderer(hatFrontRenderer);
            }
            // The z offsets order the layers as hat front (-0.000002), skin (-0.000001), body (0)
            // and hat back (+0.000001).
            hatFront.transform.position += new Vector3(0, 0, -0.000002f);
            hatFront.layer = 8;

            // CLONE HAT BACK

            var hatBack = new GameObject("Back");
            hatBack.transform.SetParent(hat.transform, false);
            var hatBackRenderer = hatBack.AddComponent<SpriteRenderer>();
            hatBackRenderer.sprite = cloneRoot.HatRenderer.BackLayer?.sprite;
            hatBackRenderer.flipX = flip;
            hatBackRenderer.enabled = cloneRoot.HatRenderer.BackLayer.enabled;
            if (CommsAnonymity.m_CommsSabotaged)
            {
                hatBackRenderer.color = new Color(1, 1, 1, 0);
                CommsAnonymity.AddHatRenderer(hatBackRenderer);
            }
            hatBack.transform.position += new Vector3(0, 0, 0.000001f);
            hatBack.layer = 8;

            // CLONE SKIN

            var skinObject = new GameObject("Skin");
            skinObject.transform.SetParent(decoy.transform, false);
            var skinLayer = UnityEngine.Object.Instantiate(cloneRoot.MyPhysics.Skin, skinObject.transform);
            var skinRenderer = skinLayer.GetComponent<SpriteRenderer>();
            // Throws if Setup stored no skin id for cloneRoot, for example because its skin layer
            // was null at that time.
            skinLayer.MPEPCGDPFOD(m_SkinIds[cloneRoot.PlayerId], flip);

            if (CommsAnonymity.m_CommsSabotaged)
            {
                skinRenderer.color = new Color(1, 1, 1, 0);
                CommsAnonymity.AddRenderer(skinRenderer);
            }

            skinRenderer.enabled = true;
            skinObject.layer = 8;
            skinLayer.gameObject.layer = 8;

            skinObject.transform.position = decoy.transform.position + new Vector3(0, 0, -0.000001f);
            skinLayer.transform.
                position = decoy.transform.position + new Vector3(0, 0, -0.000001f);

            // Skin 18 keeps its flipX here. SetDecoyFlip also handles that skin through the skin
            // layer call instead of flipX.
            if (cloneRoot?.MyPhysics?.Skin?.layer?.sprite != null && cloneRoot.GetSkinId() != 18) // "Newman"
                skinRenderer.flipX = flip;

            // CLONE PET

            var petBehaviour = UnityEngine.Object.Instantiate(DestroyableSingleton<HatManager>.PNHJJOPNHNC.BIEOOOMIPCN(decoy.GetPetId()), decoy.transform);
            // The pet gets a random offset within ±0.45 in x and ±0.25 in y, and a random facing.
            petBehaviour.transform.localPosition = new Vector3(UnityEngine.Random.Range(-0.45f, 0.45f), UnityEngine.Random.Range(-0.25f, 0.25f), 0f);
            petBehaviour.transform.localScale = new Vector3(1f, 1f, 1f);
            petBehaviour.gameObject.layer = 8;
            SpriteRenderer petRenderer = petBehaviour.GetComponent<SpriteRenderer>();
            petRenderer.flipX = UnityEngine.Random.Range(0, 2) != 0;
            // When cloneRoot's pet has a material, it is copied so the colours match.
            if (cloneRoot.CurrentPet?.rend?.material != null)
                petRenderer.material = cloneRoot.CurrentPet.rend.material;

            if (CommsAnonymity.m_CommsSabotaged)
            {
                if (petBehaviour?.rend != null)
                {
                    petBehaviour.rend.color = new Color(1, 1, 1, 0);
                    CommsAnonymity.AddRenderer(petBehaviour.rend);
                }
                if (petBehaviour?.shadowRend != null)
                {
                    petBehaviour.shadowRend.color = new Color(1, 1, 1, 0);
                    CommsAnonymity.AddRenderer(petBehaviour.shadowRend);
                }
            }

            // DECOY PHYSICS

            var rigidbody2d = decoy.gameObject.AddComponent<Rigidbody2D>();
            // Gravity is switched off on the new Rigidbody2D.
            rigidbody2d.gravityScale = 0f;
            decoy.transform.localScale = refPlayer.transform.localScale;

            // ADD PLAYER NAME TAG

            var nameLabel = refPlayer.transform.GetComponentInChildren<TextRenderer>();
            // Copies the owner's name label, with its position, text and colour.
            var decoyNameLabel = UnityEngine.Object.Instantiate(nameLabel, decoy.transform);
            decoyNameLabel.transform.position = nameLabel.transform.position;
            decoyNameLabel.Text = (nameLabel).Text;
            decoyNameLabel.Color = (nameLabel).Color;

            // Taken out of both player lists, so loops over AllPlayerControls, such as the one in
            // Setup, do not see the decoy.
            PlayerControl.AllPlayerControls.Remove(decoy);
            GameData.Instance.AllPlayers.Remove(decoy.GetPlayerInfo());

            // The entry is keyed by the owner's id, not the decoy's id.
            _Decoys.Add(refPlayer.PlayerId, new DecoyInfo()
            {
                _CloneSource = cloneRoot,
                m_DecoyPlayer = decoy,
                m_BodyRenderer = bodyRenderer,
                hatFrontRenderer = hatFrontRenderer,
                _HatBackRenderer = hatBackRenderer,
                _SkinRenderer = skinRenderer,
                _Pet = petBehaviour,
                _SkinLayer = skinLayer
            });
        }

        /// <summary>
        /// Casts in 2D from refPlayer toward targetPlayer over the distance between them, against
        /// Helpers.ShipAndObjectsLayerMask. z is dropped. Returns false when either player
        /// is null.
        /// </summary>
        public static bool AnyObjectsBetween(PlayerControl refPlayer, PlayerControl targetPlayer)
        {
            if (refPlayer != null && targetPlayer!=null)
            {
                Vector2 origin = refPlayer.transform.position;
                Vector2 toTarget = new Vector2(targetPlayer.transform.position.x, targetPlayer.transform.position.y) - origin;
                return IEPBCHBGDOA.HKFKKEKGLHF(origin, toTarget.normalized, toTarget.magnitude, Helpers.ShipAndObjectsLayerMask);
            }
            return false;
        }
        /// <summary>
        /// Returns null when there are no other decoys or all of them are blocked. On a tie, the
        /// earlier entry wins.
        /// </summary>
        public static PlayerControl GetClosestDecoy(PlayerControl refplayer, bool raycastObjects)
        {
            double closestDistance = double.MaxValue;
            PlayerControl closestDecoy = null;

            // Keys and Values come out of the same Dictionary in the same order, so ownerIds[i]
            // owns decoys[i].
            List<byte> ownerIds = _Decoys.Keys.ToList();
            List<DecoyInfo> decoys = _Decoys.Values.ToList();

            for (int i = 0; i < decoys.Count; i++)
            {
                if (decoys[i] == null || ownerIds[i] == refplayer.PlayerId)
                    continue;

                if (raycastObjects && AnyObjectsBetween(refplayer, decoys[i].m_DecoyPlayer))
                    continue;

                double tempDistance = Vector3.Distance(decoys[i].m_DecoyPlayer.transform.position, refplayer.transform.position);
                if (tempDistance < closestDistance)
                {
                    closestDistance = tempDistance;
                    closestDecoy = decoys[i].m_DecoyPlayer;
                }
            }
            return closestDecoy;
        }

        public static void MurderDecoy(PlayerControl killer, byte refPlayerId)
        {
            PlayerControl queryPlayer = killer;
            byte cloneId = refPlayerId;
            // The decoy's position is read before the delay, so the killer later snaps to where
            // the decoy stood. The indexer throws if this owner has no decoy.
            Vector3 origin = _Decoys[cloneId].m_DecoyPlayer.transform.position;

            // LOCALPLAYER KILLSFX
            if (queryPlayer.PlayerId == PlayerControl.LocalPlayer.PlayerId && NFONDPLFBCP.IMDPNBBIMCH())
                SoundManager.FODPBCKIIOM.PlaySound(PlayerControl.LocalPlayer.KillSfx, false, 0.8f);

            // RESET KILL COOLDOWN
            if (queryPlayer.IsImpostor())
            {
                queryPlayer.SetKillTimer(GameValues.GetImpostorKillCooldownSetting());
            }
            else if (RoleRegistry.IsSheriff(queryPlayer.PlayerId) && queryPlayer.PlayerId == PlayerControl.LocalPlayer.PlayerId)
            {
                SheriffKillState.killCooldownStart = DateTime.UtcNow;
            }

            PlayerPhysics _playerPhysics = queryPlayer.MyPhysics;
            // The killer cannot move, and the local camera is locked, while the killer plays its
            // first kill animation's clip.
            KillAnimation.SetMovement(queryPlayer, false);
            if (queryPlayer.PlayerId == PlayerControl.LocalPlayer.PlayerId)
                Camera.main.GetComponent<FollowerCamera>().Locked = true;

            var killerAnim = queryPlayer.GetComponent<SpriteAnim>();
            var deathClip = queryPlayer.KillAnimations[0].BlurAnim;
            killerAnim.Play(deathClip, 1f);
            // Runs after the clip's length. The callback moves the killer to the decoy's spot,
            // returns it to idle, unlocks it and removes the decoy.
            HudManagerPatches.m_DelayedActions.Add(HudManagerPatches.m_DelayedActions.Count, new HudManagerPatches.DelayedAction()
            {
                m_Delay = deathClip.length,
                m_Callback = new Action(() =>
                {
                    queryPlayer.NetTransform.SnapTo(origin);
                    killerAnim.Play(_playerPhysics.IdleAnim, 1f);
                    KillAnimation.SetMovement(queryPlayer, true);
                    if (queryPlayer.PlayerId == PlayerControl.LocalPlayer.PlayerId)
                        Camera.main.GetComponent<FollowerCamera>().Locked = false;
                    DestroyDecoy(cloneId);
                })
            });
        }

        public static void DestroyDecoy(byte refPlayerId)
        {
            // Does nothing when the owner has no decoy.
            if (_Decoys.ContainsKey(refPlayerId))
            {
                // The integer Range excludes its maximum, so this makes 3 to 5 puffs, placed
                // before the object is destroyed.
                int smokeCount = UnityEngine.Random.Range(3, 6);
                for (int i = 0; i < smokeCount; i++)
                    CreateSmoke(_Decoys[refPlayerId].m_DecoyPlayer.transform.position);
                UnityEngine.Object.Destroy(_Decoys[refPlayerId].m_DecoyPlayer.gameObject);
                _Decoys.Remove(refPlayerId);
            }
        }

        private static void CreateSmoke(Vector3 origin)
        {
            GameObject gameObject = new GameObject("Smoke");
            SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = UnityEngine.Random.Range(0, 2) == 0 ? CustomSprites._Sprites[SpriteName.DecoySmoke0] : CustomSprites._Sprites[SpriteName.DecoySmoke1];
            // Uses a 2D direction with length up to 1 and z of 0. The drift speed runs from 10 to
            // 20, so the top starting speed is 1 × 1 × 0.05 × 20 = 1 unit per second.
            Vector3 direction = UnityEngine.Random.insideUnitCircle;
            gameObject.transform.position = origin;
            // Each puff gets a random scale from 0.7 to 1.3 and a random rotation.
            float puffScale = UnityEngine.Random.Range(0.7f, 1.3f);
            gameObject.transform.localScale = new Vector3(puffScale, puffScale, 1F);
            gameObject.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
            _SmokePuffs.Add(new SmokePuff()
            {
                m_SmokeObject = gameObject,
                m_Renderer = spriteRenderer,
                _Direction = direction,
                driftSpeed = UnityEngine.Random.Range(10f, 20f)
            });
        }

        /// <summary>
        /// Exchanges the owner and its decoy: their positions, their facings through SetDecoyFlip,
        /// and their pets.
        /// </summary>
        public static void SwapDecoy(byte refPlayerId)
        {
            PlayerControl CurrentPlayer = Helpers.GetPlayerById(refPlayerId); // THE ACTUAL PLAYER
            // Reads the pet from the disguise target when the owner is disguised. A pet id of 0
            // means no pet.
            uint playerPet = CurrentPlayer.GetPetId();
            // IF ACTUAL PLAYER HAS BEEN SWAPPED BY A TRICKSTER
            if (DisguiseState._DisguisedAs.ContainsKey(refPlayerId))
                playerPet = Helpers.GetPlayerById(DisguiseState._DisguisedAs[refPlayerId]).GetPetId();

            PlayerControl clonePlayer = _Decoys[refPlayerId].m_DecoyPlayer;
            Vector3 pos = CurrentPlayer.transform.position; // PLAYER POSITION
            Vector3 cpos = Vector3.zero; // CURRENT PLAYER PET POSITION
            Vector3 opos = Vector3.zero; // DECOY PLAYER PET POSITION
            Vector3 hpos = Vector3.zero; // DECOY PLAYER PET LOCAL POSITION
            bool cflip = false; // CURRENT PLAYER PET FLIP BOOL
            bool oflip = false; // OTHER (DECOY) PLAYER PET FLIP BOOL

            // Runs before the move, so each figure keeps the facing seen at its spot.
            SetDecoyFlip(refPlayerId);

            // CURRENT PLAYER HAS A PET
            if (playerPet != 0)
            {
                // Pet positions are read before anything moves.
                cflip = CurrentPlayer.CurrentPet.rend.flipX;
                cpos = CurrentPlayer.CurrentPet.transform.position;
            }
            // DECOY PLAYER HAS A PET
            if (_Decoys[refPlayerId]._Pet != null)
            {
                oflip = _Decoys[refPlayerId]._Pet.rend.flipX;
                opos = _Decoys[refPlayerId]._Pet.transform.position;
            }

            // Halt stops the owner's movement before SnapTo moves it to the decoy's spot.
            CurrentPlayer.NetTransform.Halt(); // STOP CURRENT PLAYER MOVEMENT
            CurrentPlayer.NetTransform.SnapTo(clonePlayer.transform.position); // TELEPORT THE CURRENT PLAYER

            // SWITCH PLAYER POSITIONS
            clonePlayer.transform.position = pos;

            hpos = _Decoys[refPlayerId]._Pet.transform.localPosition;

            // SWITCH PET POSITIONS
            if (playerPet != 0)
            {
                if (_Decoys[refPlayerId]._Pet != null)
                {
                    // SWITCH PET FLIP BOOLS
                    CurrentPlayer.CurrentPet.rend.flipX = oflip;
                    _Decoys[refPlayerId]._Pet.rend.flipX = cflip;
                    CurrentPlayer.CurrentPet.transform.position = opos;
                    _Decoys[refPlayerId]._Pet.transform.position = cpos;
                }
            }
            else if (_Decoys[refPlayerId]._Pet != null)
            {
                _Decoys[refPlayerId]._Pet.transform.localPosition = hpos;
            }
        }

        /// <summary>
        /// The decoy takes the owner's current facing, and the owner takes the decoy's old one. For
        /// example, an owner with flip false and a decoy with flip true end as true and false.
        /// </summary>
        public static void SetDecoyFlip(byte refPlayerId)
        {
            PlayerControl CurrentPlayer = Helpers.GetPlayerById(refPlayerId); // THE ACTUAL PLAYER
            bool flip = CurrentPlayer.GetPlayerRenderer().flipX; // CURRENT PLAYER FLIP BOOL
            bool prev_flip = _Decoys[refPlayerId].m_BodyRenderer.flipX; // DECOY PLAYER FLIP BOOL

            _Decoys[refPlayerId].m_BodyRenderer.flipX = flip;

            // These hat offsets must match those in CreateDecoy.
            _Decoys[refPlayerId].hatFrontRenderer.transform.parent.localPosition = new Vector3(flip ? 0.05f : -0.05f, 0.65f, 0f); // HAT X POSITION
            _Decoys[refPlayerId].hatFrontRenderer.flipX = flip;
            _Decoys[refPlayerId]._HatBackRenderer.flipX = flip;

            // SKIN POSITION (NEWMAN)
            if (_Decoys[refPlayerId]._CloneSource.GetSkinId() == 18) // NEWMAN
                _Decoys[refPlayerId]._SkinLayer.MPEPCGDPFOD(_Decoys[refPlayerId]._CloneSource.GetSkinId(), flip);
            else
                _Decoys[refPlayerId]._SkinRenderer.flipX = flip;

            CurrentPlayer.GetPlayerRenderer().flipX = prev_flip; // CURRENT PLAYER RESTORES FLIP BOOL

            CurrentPlayer.MyPhysics.ResetMoveState(true);
        }

        public static void DestroyAllDecoys()
        {
            // Keys are copied first, because DestroyDecoy removes entries, and changing a
            // Dictionary while it is being enumerated throws.
            List<byte> keyList = _Decoys.Keys.ToList();
            for (int i = 0; i < keyList.Count; i++)
                DestroyDecoy(keyList[i]);
        }

        /// <summary>
        /// Only drops references. Decoys, puffs and the arrow are not destroyed here. The next
        /// qualifying Update calls Setup again.
        /// </summary>
        public static void Reset()
        {
            _Decoys.Clear();
            m_SkinIds.Clear();
            _SmokePuffs.Clear();
            decoyArrow = null;
            _DecoyArrowRenderer = null;
            setupDone = false;
        }
    }
}
