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
    public static class MerchantClass
    {
        public class RecordOrderTask
        {
            /// <summary>The player dragging the body.</summary>
            public PlayerControl invocationOrder;
            /// <summary>The dead player the body belongs to.</summary>
            public PlayerControl _TestOrder;
            public DeadBody m_ValueOrder;
        }

        public static Dictionary<byte, RecordOrderTask> wrapperInitializer = new Dictionary<byte, RecordOrderTask>();
        public static bool attributeInitializer = false;
        public static DeadBody m_DefinitionInitializer = null;
        private static List<GameObject> m_BloodSplats = new List<GameObject>();

        /// <summary>
        /// A player drags one body at a time, so a new entry replaces the old one. The body stays
        /// where it lay (bodyPosition) until the next frame moves it to the dragger.
        /// </summary>
        public static void AddDragBodyProperty(byte draggingPlayerId, PlayerControl draggingPlayer, PlayerControl deadPlayer, DeadBody deadBody, Vector3 bodyPosition)
        {
            wrapperInitializer[draggingPlayerId] = new RecordOrderTask { invocationOrder = draggingPlayer, _TestOrder = deadPlayer, m_ValueOrder = deadBody };
        }

        public static bool RemoveDragBodyProperty(byte draggingPlayerId) => wrapperInitializer.Remove(draggingPlayerId);

        public static void DropAllBodies() => wrapperInitializer.Clear();

        /// <summary>
        /// Runs every frame: each dragged body follows its dragger, and the local player's nearest
        /// body in sight becomes the drag candidate.
        /// </summary>
        public static void DragBodySearchUpdate()
        {
            foreach (RecordOrderTask dragInfo in wrapperInitializer.Values)
                if (dragInfo.m_ValueOrder != null && dragInfo.invocationOrder != null)
                    dragInfo.m_ValueOrder.transform.position = dragInfo.invocationOrder.transform.position;

            m_DefinitionInitializer = PlayerControl.LocalPlayer != null ? MessageParamRole.GetClosestDeadBody(PlayerControl.LocalPlayer, true) : null;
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
            splat.AddComponent<SpriteRenderer>().sprite = ParserTokenModel._Template[Reponse.BLOOD_SPLAT_RESPONSE];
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
            wrapperInitializer.Clear();
            attributeInitializer = false;
            m_DefinitionInitializer = null;
            ClearBloodSplats();
        }
    }
}
