/*
 * Returns the shadow and player colour arrays and the kill settings from game types, so callers
 * can read them through this one class.
 */
using UnityEngine;
using UnhollowerBaseLib;

namespace TownOfImpostors.Classes
{
    public static class GameValues
    {
        public static Il2CppStructArray<Color32> GetShadowColors() => GLNPIJPGGNJ.CHIIBPFJACF;
        public static Il2CppStructArray<Color32> GetPlayerColors() => GLNPIJPGGNJ.CALCLMEEPGL;
        /// <summary>
        /// The kill distance comes from a table, indexed by the current game option value.
        /// </summary>
        public static float GetKillDistanceSetting() => IGDMNKLDEPI.FECFGOOCIJL[PlayerControl.GameOptions.MLLMFMOMIAC];
        public static float GetImpostorKillCooldownSetting() => PlayerControl.GameOptions.ELBDIKIOHHH;
    }
}
