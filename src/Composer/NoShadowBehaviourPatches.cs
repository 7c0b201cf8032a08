/*
 * Hooks a Harmony postfix onto NoShadowBehaviour.LateUpdate, so Postfix runs after every
 * LateUpdate with that instance; adapter is a static Transform held by the outer class.
 */
using HarmonyLib;
using UnityEngine;
using TownOfImpostors.Models;
using TownOfImpostors.Shared;
namespace TownOfImpostors.Composer
{
    public static class NoShadowBehaviourPatches
    { 
        public static Transform adapter;
        [HarmonyPatch(typeof(NoShadowBehaviour), nameof(NoShadowBehaviour.LateUpdate))]
        public static class NoShadowBehaviourLateUpdatePatch
        {
            public static void Postfix(NoShadowBehaviour __instance)
            {
          
            }
        }
    }
}
