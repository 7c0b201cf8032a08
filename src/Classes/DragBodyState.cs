using System.Collections.Generic;
using TownOfImpostors.Models;
using TownOfImpostors.Roles;
using TownOfImpostors.Shared;
using UnityEngine;

namespace TownOfImpostors.Classes
{
    /// <summary>
    /// Dragged bodies keyed by the dragging player's id, the body the local player could pick up,
    /// the blood splats left by disposed bodies, and whether the local player is inside a vent.
    /// </summary>
    public static class DragBodyState
    {
        public class DragInfo
        {
            /// <summary>The player dragging the body.</summary>
            public PlayerControl dragger;
            /// <summary>The dead player the body belongs to.</summary>
            public PlayerControl _DeadPlayer;
            public DeadBody m_Body;
        }

        public static Dictionary<byte, DragInfo> draggedBodies = new Dictionary<byte, DragInfo>();
        public static bool localPlayerInVent = false;
        public static DeadBody m_DragCandidate = null;
        private static List<GameObject> m_BloodSplats = new List<GameObject>();

        /// <summary>
        /// A player drags one body at a time, so a new entry replaces the old one. The body stays
        /// where it lay (bodyPosition) until the next frame moves it to the dragger.
        /// </summary>
        public static void AddDragBodyProperty(byte draggingPlayerId, PlayerControl draggingPlayer, PlayerControl deadPlayer, DeadBody deadBody, Vector3 bodyPosition)
        {
            draggedBodies[draggingPlayerId] = new DragInfo { dragger = draggingPlayer, _DeadPlayer = deadPlayer, m_Body = deadBody };
        }

        public static bool RemoveDragBodyProperty(byte draggingPlayerId) => draggedBodies.Remove(draggingPlayerId);

        public static void DropAllBodies() => draggedBodies.Clear();

        /// <summary>
        /// Runs every frame: each dragged body follows its dragger, and the local player's nearest
        /// body in sight becomes the drag candidate.
        /// </summary>
        public static void DragBodySearchUpdate()
        {
            foreach (DragInfo dragInfo in draggedBodies.Values)
                if (dragInfo.m_Body != null && dragInfo.dragger != null)
                    dragInfo.m_Body.transform.position = dragInfo.dragger.transform.position;

            m_DragCandidate = PlayerControl.LocalPlayer != null ? Helpers.GetClosestDeadBody(PlayerControl.LocalPlayer, true) : null;
        }

        /// <summary>
        /// A vent is near when the closest one is within its own usable distance.
        /// </summary>
        public static bool IsNearVent(PlayerControl refPlayer)
        {
            Vent vent = refPlayer.GetClosestVent();
            return vent != null && Vector2.Distance(refPlayer.GetTruePosition(), vent.transform.position) <= vent.UsableDistance;
        }

        public static void CreateBloodSplat(Vent vent)
        {
            if (vent == null) return;
            GameObject splat = new GameObject("BloodSplat");
            splat.transform.position = vent.transform.position;
            splat.AddComponent<SpriteRenderer>().sprite = CustomSprites._Sprites[SpriteName.BloodSplat];
            m_BloodSplats.Add(splat);
        }

        public static void ClearBloodSplats()
        {
            for (int i = 0; i < m_BloodSplats.Count; i++)
                if (m_BloodSplats[i] != null) Object.Destroy(m_BloodSplats[i]);
            m_BloodSplats.Clear();
        }

        public static void Reset()
        {
            draggedBodies.Clear();
            localPlayerInVent = false;
            m_DragCandidate = null;
            ClearBloodSplats();
        }
    }
}
