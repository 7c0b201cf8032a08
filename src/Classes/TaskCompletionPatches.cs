/*
 * Attaches a Harmony postfix to ShipStatus.AFELMHCCKCO, which runs after each call to that method,
 * and holds m_ThreadInitializer, a static byte list that other code can reach.
 */
using HarmonyLib;
using System.Collections.Generic;

namespace TownOfImpostors.Classes
{
    public static class TaskCompletionPatches
    {
        public static List<byte> m_ThreadInitializer = new List<byte>();

        [HarmonyPatch(typeof(ShipStatus), "AFELMHCCKCO")]
        public static class ShipStatusCheckTaskCompletionPatch
        {
            public static void Postfix()
            {

            }
        }
    }
}
