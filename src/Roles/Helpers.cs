/*
 * Static helpers used by the role code: an arsonist win check, nearest-target searches, id
 * lookups, distance maths and two small utilities. The player, dead-player, body and vent searches
 * each scan a live collection, keep the smallest distance seen and return null when nothing
 * qualifies. When raycasting is on, each candidate first goes to AnyObjectsBetween and is skipped
 * if that reports a hit on the Ship and Objects layers.
 */
using System.Collections.Generic;
using System;
using System.IO;
using TownOfImpostors.Properties;
using TownOfImpostors.Models;
using TownOfImpostors.Classes;
using UnityEngine;
using TownOfImpostors.Tasks;
using TownOfImpostors.Consumers;
using TownOfImpostors.Definitions;
using System.Collections;
using System.Linq;
using TownOfImpostors.Composer;
using UnhollowerBaseLib;

namespace TownOfImpostors.Roles
{
    public static class Helpers
    {
        /// <summary>
        /// The lover check runs first. An arsonist win then needs the arsonist to have data and be
        /// alive and connected, with every other player dead or disconnected.
        /// </summary>
        public static void CheckWinConditions()
        {
            LoverPair.CheckLoverWin();
            

            if (PlayerControlExtensions.PlayerDataNotNull(ArsonistRole.m_Arsonist) && !PlayerControlExtensions.IsDead(ArsonistRole.m_Arsonist) && !PlayerControlExtensions.IsDisconnected(ArsonistRole.m_Arsonist))
            {
                // Any player who is not the arsonist and is still alive and connected ends the
                // check with no win. With three players and one crewmate still alive, for example,
                // the loop returns at that crewmate.
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (RoleRegistry.IsArsonist(PlayerControl.AllPlayerControls[i].PlayerId) || PlayerControlExtensions.IsDisconnected(PlayerControl.AllPlayerControls[i]) || PlayerControlExtensions.IsDead(PlayerControl.AllPlayerControls[i]))
                    {
                        continue;
                    }
                    return;
                }
        
                // Marks the arsonist as impostor and sets m_ArsonistWon, which the end-game patch checks
                // before it sets up a lover win.
                PlayerControlExtensions.SetImpostor(ArsonistRole.m_Arsonist, true);
                ArsonistRole.m_ArsonistWon = true;
            }
        }



        /// <summary>
        /// Copies a stream to its end in 16 KB chunks and returns every byte read. The loop stops
        /// only when Read returns 0, so a stream with no data gives an empty array.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16*1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
        /// <summary>
        /// Extension that picks one element at random. Unity's integer Range excludes its upper
        /// bound, so for Count 3 the index is 0, 1 or 2. An empty list returns default(T), which is
        /// null for reference types.
        /// </summary>
        public static T Random<T>(this IList<T> self)
        {
            return self.Count > 0 ? self[UnityEngine.Random.Range(0, self.Count)] : default(T);
        }
        
        /// <summary>
        /// Both AnyObjectsBetween overloads use this mask, so only colliders on the Ship and
        /// Objects layers count as being in the way.
        /// </summary>
        public static readonly int ShipAndObjectsLayerMask = UnityEngine.LayerMask.GetMask(new string[]
        {
            "Ship",
            "Objects"
        });

        /// <summary>
        /// Six CBFIAGIGOFA values grouped as sabotage tasks. The list is a mutable static field, so
        /// any change to it is seen by every reader.
        /// </summary>
        public static List<CBFIAGIGOFA> _SabotageTasks = new List<CBFIAGIGOFA>()
        {
            CBFIAGIGOFA.ResetReactor,
            CBFIAGIGOFA.FixLights,
            CBFIAGIGOFA.FixComms,
            CBFIAGIGOFA.RestoreOxy,
            CBFIAGIGOFA.ResetSeismic,
            CBFIAGIGOFA.StopCharles
            
        };

        /// <summary>
        /// Casts from the reference player's true position along the unit direction to the target,
        /// for exactly the distance between them. Those values and the layer mask are passed to
        /// IEPBCHBGDOA.HKFKKEKGLHF, and its result is returned. A null player on either side gives
        /// false.
        /// </summary>
        public static bool AnyObjectsBetween(PlayerControl refPlayer, PlayerControl targetPlayer)
        {
            if (refPlayer != null && targetPlayer != null)
            {
                Vector2 refPos = refPlayer.GetTruePosition();
                Vector2 dirVector = targetPlayer.GetTruePosition() - refPos;
                float distance = dirVector.magnitude;
                return IEPBCHBGDOA.HKFKKEKGLHF(refPos, dirVector.normalized, distance, ShipAndObjectsLayerMask);
            }
            return false;
        }
        /// <summary>
        /// The same test toward a fixed point, used for bodies and vents, whose positions come from
        /// transforms.
        /// </summary>
        public static bool AnyObjectsBetween(PlayerControl refPlayer, Vector2 targetPos)
        {
            if (refPlayer != null)
            {
                Vector2 refPos = refPlayer.GetTruePosition();
                Vector2 dirVector = targetPos - refPos;
                float distance = dirVector.magnitude;
                return IEPBCHBGDOA.HKFKKEKGLHF(refPos, dirVector.normalized, distance, ShipAndObjectsLayerMask);
            }
            return false;
        }

        /// <summary>
        /// Returns every player whose id matches no entry of infection, checking each player
        /// against the whole array. With 10 players and 2 entries that is at most 20 comparisons.
        /// The result keeps AllPlayerControls order.
        /// </summary>
        public static List<PlayerControl> GetCrewMates(Il2CppReferenceArray<GameData.OFKOJOKOOAK> infection)
        {
            List<PlayerControl> crewMates = new List<PlayerControl>();

            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                bool isImp = false;
                for (int j = 0; j < infection.Count; j++)
                {
                    if (PlayerControl.AllPlayerControls[i].PlayerId == infection[j].GetPlayerId())
                    {
                        isImp = true;
                        break;
                    }
                }
                if (!isImp)
                {
                    crewMates.Add(PlayerControl.AllPlayerControls[i]);
                }
            }

            return crewMates;
        }

        /// <summary>
        /// Gets the closest player to the reference player, using raycasting optionally 
        /// </summary>
        /// <param name="refplayer">The reference player to check</param>
        /// <param name="raycastObjects">whether to use raycasting or not</param>
        /// <returns>The closest player</returns>
        public static PlayerControl GetClosestPlayer(PlayerControl refplayer, bool raycastObjects)
        {
            double dist = Double.MaxValue;
            PlayerControl closestPlayer = null;
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                // Players without data, dead players and players inside a vent are never
                // candidates.
                if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull() && !PlayerControl.AllPlayerControls[i].IsDead() && !PlayerControl.AllPlayerControls[i].inVent)
                {
                    // The raycast runs before the distance check, so a blocked player is skipped
                    // even when it is the nearest.
                    if (raycastObjects && AnyObjectsBetween(refplayer, PlayerControl.AllPlayerControls[i]))
                    {
                        continue;
                    }
                    // The reference player is excluded by id. Because the comparison is strictly
                    // less-than, the first of two equal distances wins.
                    if(PlayerControl.AllPlayerControls[i].PlayerId != refplayer.PlayerId)
                    {
                        double currDist = GetTrueDistBetweenPlayers(PlayerControl.AllPlayerControls[i], refplayer);
                        if(currDist<dist)
                        {
                            dist = currDist;
                            closestPlayer = PlayerControl.AllPlayerControls[i];
                        }
                    }
                }
            }
            return closestPlayer;
        }

        /// <summary>
        /// Gets the closest dead player to the reference player, using raycasting optionally 
        /// </summary>
        /// <param name="refplayer">The reference player to check</param>
        /// <param name="raycastObjects">whether to use raycasting or not</param>
        /// <returns>The closest dead player</returns>
        public static PlayerControl GetClosestDeadPlayer(PlayerControl refplayer, bool raycastObjects)
        {
            double dist = Double.MaxValue;
            PlayerControl closestPlayer = null;
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                // Only players who have data and are dead count here; the other steps match
                // GetClosestPlayer.
                if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull() && PlayerControl.AllPlayerControls[i].IsDead())
                {
                    if (raycastObjects && AnyObjectsBetween(refplayer, PlayerControl.AllPlayerControls[i]))
                    {
                        continue;
                    }
                    if (PlayerControl.AllPlayerControls[i].PlayerId != refplayer.PlayerId)
                    {
                        double currDist = GetTrueDistBetweenPlayers(PlayerControl.AllPlayerControls[i], refplayer);
                        if (currDist < dist)
                        {
                            dist = currDist;
                            closestPlayer = PlayerControl.AllPlayerControls[i];
                        }
                    }
                }
            }
            return closestPlayer;
        }

        public static DeadBody GetClosestDeadBody(PlayerControl refPlayer, bool raycastObjects)
        {
            double dist = Double.MaxValue;
            DeadBody closestBody = null;

            // Bodies are found with a scene-wide search on each call.
            List<DeadBody> bodies = UnityEngine.Object.FindObjectsOfType<DeadBody>().ToList();
            if (bodies != null && bodies.Count > 0)
            {
                for (int i = 0; i < bodies.Count; i++)
                {
                    // Both the raycast and the distance use the body's localPosition, measured
                    // against the player's true position.
                    if (raycastObjects && AnyObjectsBetween(refPlayer, bodies[i].transform.localPosition))
                    {
                        continue;
                    }
                    // A body is kept only when its ParentId resolves to a player with data other
                    // than the reference player, so a player's own body is never returned to them.
                    PlayerControl bodyOwner = GetPlayerById(bodies[i].ParentId);
                    if (bodyOwner.PlayerDataNotNull() && bodyOwner.PlayerId != refPlayer.PlayerId)
                    {
                        double currDist = Vector2.Distance(bodies[i].transform.localPosition, refPlayer.GetTruePosition());
                        if (currDist < dist)
                        {
                            dist = currDist;
                            closestBody = bodies[i];
                        }
                    }
                }
            }

            return closestBody;
        }

        /// <summary>
        /// Extension on byte that scans AllPlayerControls in order and returns the first match, or
        /// null when no player has that id.
        /// </summary>
        public static PlayerControl GetPlayerById(this byte id)
        {
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                if (PlayerControl.AllPlayerControls[i].PlayerId == id)
                    return PlayerControl.AllPlayerControls[i];

            return null;
        }

        /// <summary>
        /// The same lookup over GameData.Instance.AllPlayers, returning the player's data entry or
        /// null.
        /// </summary>
        public static GameData.OFKOJOKOOAK GetPlayerInfoById(byte id)
        {
            for (int i = 0; i < GameData.Instance.AllPlayers.Count; i++)
                if (GameData.Instance.AllPlayers[i].GetPlayerId() == id)
                    return GameData.Instance.AllPlayers[i];

            return null;
        }

        /// <summary>
        /// Gets the closest vent to the reference player, using raycasting optionally
        /// </summary>
        /// <param name="refPlayer">The reference player to check</param>
        /// <param name="raycastObjects">whether to use raycasting or not</param>
        /// <returns>The closest vent</returns>
        public static Vent GetClosestVent(this PlayerControl refPlayer, bool raycastObjects = false)
        {
            double dist = Double.MaxValue;
            Vent closestVent = null;

            // No vent is excluded, and distances are taken from transform.position. With
            // raycasting off, the result is null only when the scene has no vents.
            List<Vent> vents = UnityEngine.Object.FindObjectsOfType<Vent>().ToList();
            if (vents != null && vents.Count > 0)
            {
                for (int i = 0; i < vents.Count; i++)
                {
                    if (raycastObjects && AnyObjectsBetween(refPlayer, vents[i].transform.position))
                        continue;
                    double currDist = Vector2.Distance(vents[i].transform.position, refPlayer.GetTruePosition());
                    
                    if (currDist < dist)
                    {
                        dist = currDist;
                        closestVent = vents[i];
                    }
                }
            }

            return closestVent;
        }

        /// <summary>
        /// Euclidean distance in the x-y plane; the body's z is ignored. A player at (0,0) and a
        /// body at (3,4,z) give 5. If either argument is null, the result is 0.
        /// </summary>
        public static double GetDistBetweenBodyAndPlayer(DeadBody body, PlayerControl refPlayer)
        {
            if (body != null && refPlayer != null)
            {
                Vector2 playerPos = refPlayer.GetTruePosition();
                
                Vector3 bodyPos = body.transform.localPosition;
                return Math.Sqrt(((playerPos[0] - bodyPos[0]) * (playerPos[0] - bodyPos[0])) + ((playerPos[1] - bodyPos[1]) * (playerPos[1] - bodyPos[1])));
            }
            return 0;
        }

        /// <summary>
        /// The same x-y distance between two players' true positions, with the same result
        /// whichever order they are passed in. A null player also gives 0.
        /// </summary>
        public static double GetTrueDistBetweenPlayers(PlayerControl player, PlayerControl refPlayer)
        {
            if (player != null && refPlayer != null)
            {
                Vector2 refPos = refPlayer.GetTruePosition();

                Vector2 otherPlayerPos = player.GetTruePosition();
                return Math.Sqrt(((refPos[0] - otherPlayerPos[0]) * (refPos[0] - otherPlayerPos[0])) + ((refPos[1] - otherPlayerPos[1]) * (refPos[1] - otherPlayerPos[1])));
            }
            return 0;
        }
    }
}
