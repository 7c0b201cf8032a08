using HarmonyLib;
using UnityEngine;
using TownOfImpostors.Properties;
using TownOfImpostors.Composer;

namespace TownOfImpostors.Roles
{
    /// <summary>
    /// Patches the kill animation so a disguised killer appears in someone else's outfit.
    /// </summary>
    public static class Resolver
    {
        public static byte _Dic;

        [HarmonyPatch(typeof(OverlayKillAnimation), nameof(OverlayKillAnimation.Begin))]
        public static class CodeErrorComp
        {
            /// <summary>
            /// If the killer has an entry in Producer._Factory, that player's colour, hat, skin and
            /// pet are written onto the killer's data before Begin reads it. Both infos must be
            /// non-null.
            /// </summary>
            public static void Prefix(OverlayKillAnimation __instance, [HarmonyArgument(0)] GameData.OFKOJOKOOAK kInfo, [HarmonyArgument(1)] GameData.OFKOJOKOOAK vInfo)
            {
                if (Producer._Factory != null && kInfo != null && vInfo != null && Producer._Factory.ContainsKey(ListenerErrorComp.GetPlayerId(kInfo)))
                {
                    PlayerControl client = MessageParamRole.GetPlayerById(Producer._Factory[ListenerErrorComp.GetPlayerId(kInfo)]);
                    // The looked-up player may be gone, in which case the killer keeps their own
                    // look.
                    if (client != null)
                    {
                        ListenerErrorComp.SetColorId(kInfo, ListenerErrorComp.GetColorId(client));
                        ListenerErrorComp.SetHatId(kInfo, ListenerErrorComp.GetHatId(client));
                        ListenerErrorComp.SetSkinId(kInfo, ListenerErrorComp.GetSkinId(client));
                        ListenerErrorComp.SetPetId(kInfo, ListenerErrorComp.GetPetId(client));
                    }
                }
            }

            /// <summary>
            /// After Begin, the killer's colour, hat, skin and pet are set to the values stored for
            /// them in Producer.exception. This happens only when such an entry exists.
            /// </summary>
            public static void Postfix(OverlayKillAnimation __instance, [HarmonyArgument(0)] GameData.OFKOJOKOOAK kInfo, [HarmonyArgument(1)] GameData.OFKOJOKOOAK vInfo)
            {
                if (Producer.exception != null && kInfo != null && vInfo != null && Producer.exception.ContainsKey(ListenerErrorComp.GetPlayerId(kInfo)))
                {
                    Producer.BaseOrderTask player = Producer.exception[ListenerErrorComp.GetPlayerId(kInfo)];
                    if (player != null)
                    {
                        ListenerErrorComp.SetColorId(kInfo, player.visitorOrder);
                        ListenerErrorComp.SetHatId(kInfo, player._CodeOrder);
                        ListenerErrorComp.SetSkinId(kInfo, player.m_ListenerOrder);
                        ListenerErrorComp.SetPetId(kInfo, player.serverOrder);
                    }
                }
            }
        }
    }
}
