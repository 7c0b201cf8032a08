using HarmonyLib;
using UnityEngine;
using TownOfImpostors.Properties;
using TownOfImpostors.Composer;

namespace TownOfImpostors.Roles
{
    /// <summary>
    /// Patches the kill animation so a disguised killer appears in someone else's outfit.
    /// </summary>
    public static class KillAnimationPatches
    {
        public static byte _Dic;

        [HarmonyPatch(typeof(OverlayKillAnimation), nameof(OverlayKillAnimation.Begin))]
        public static class OverlayKillAnimationBeginPatch
        {
            /// <summary>
            /// If the killer has an entry in DisguiseState._DisguisedAs, that player's colour, hat, skin and
            /// pet are written onto the killer's data before Begin reads it. Both infos must be
            /// non-null.
            /// </summary>
            public static void Prefix(OverlayKillAnimation __instance, [HarmonyArgument(0)] GameData.OFKOJOKOOAK kInfo, [HarmonyArgument(1)] GameData.OFKOJOKOOAK vInfo)
            {
                if (DisguiseState._DisguisedAs != null && kInfo != null && vInfo != null && DisguiseState._DisguisedAs.ContainsKey(PlayerControlExtensions.GetPlayerId(kInfo)))
                {
                    PlayerControl disguiseTarget = Helpers.GetPlayerById(DisguiseState._DisguisedAs[PlayerControlExtensions.GetPlayerId(kInfo)]);
                    // The looked-up player may be gone, in which case the killer keeps their own
                    // look.
                    if (disguiseTarget != null)
                    {
                        PlayerControlExtensions.SetColorId(kInfo, PlayerControlExtensions.GetColorId(disguiseTarget));
                        PlayerControlExtensions.SetHatId(kInfo, PlayerControlExtensions.GetHatId(disguiseTarget));
                        PlayerControlExtensions.SetSkinId(kInfo, PlayerControlExtensions.GetSkinId(disguiseTarget));
                        PlayerControlExtensions.SetPetId(kInfo, PlayerControlExtensions.GetPetId(disguiseTarget));
                    }
                }
            }

            /// <summary>
            /// After Begin, the killer's colour, hat, skin and pet are set to the values stored for
            /// them in DisguiseState.originalLooks. This happens only when such an entry exists.
            /// </summary>
            public static void Postfix(OverlayKillAnimation __instance, [HarmonyArgument(0)] GameData.OFKOJOKOOAK kInfo, [HarmonyArgument(1)] GameData.OFKOJOKOOAK vInfo)
            {
                if (DisguiseState.originalLooks != null && kInfo != null && vInfo != null && DisguiseState.originalLooks.ContainsKey(PlayerControlExtensions.GetPlayerId(kInfo)))
                {
                    DisguiseState.PlayerLook originalLooks = DisguiseState.originalLooks[PlayerControlExtensions.GetPlayerId(kInfo)];
                    if (originalLooks != null)
                    {
                        PlayerControlExtensions.SetColorId(kInfo, originalLooks.colorId);
                        PlayerControlExtensions.SetHatId(kInfo, originalLooks._HatId);
                        PlayerControlExtensions.SetSkinId(kInfo, originalLooks.m_SkinId);
                        PlayerControlExtensions.SetPetId(kInfo, originalLooks.petId);
                    }
                }
            }
        }
    }
}
