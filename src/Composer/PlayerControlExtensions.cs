/*
 * Extension methods that give named access to player state. Most come as a pair, with one overload
 * on PlayerControl and one on the GameData.OFKOJOKOOAK record. The PlayerControl overloads reach
 * the record through JCLEEAHKPKG, so both overloads of a pair read or write the same field, and a
 * value set through one is seen through the other. GetPlayerInfo and GetPlayerControl move between
 * the two types. The last two methods set the name label from a role's info and the stored name.
 */
using HarmonyLib;
using TownOfImpostors.Shared;
using UnityEngine;
using TownOfImpostors.Models;
using TownOfImpostors.Classes;
using TownOfImpostors.Tasks;
using TownOfImpostors.Properties;
using TownOfImpostors.Roles;
using TownOfImpostors.Configurations;
using TownOfImpostors.Writers;
using TownOfImpostors.Structs;
using TownOfImpostors.Consumers;
using Hazel;
using TownOfImpostors.Definitions;

namespace TownOfImpostors.Composer {
    public static class PlayerControlExtensions {
        /// <summary>
        /// Check this before calling the PlayerControl overloads below. They read JCLEEAHKPKG
        /// directly, so a null control or a null record throws a NullReferenceException. The
        /// &amp;&amp; order keeps JCLEEAHKPKG from being read on a null control.
        /// </summary>
        public static bool PlayerDataNotNull(this PlayerControl playerControl) {
            return playerControl != null && playerControl.JCLEEAHKPKG != null;
        }

        public static SpriteRenderer GetPlayerRenderer(this PlayerControl playerControl) => playerControl.LNMJKMLHMIM;

        public static GameData.OFKOJOKOOAK GetPlayerInfo(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG;

        /// <summary>
        /// The reverse of GetPlayerInfo: it follows the record's HGBCDDFNCAC back to a
        /// PlayerControl.
        /// </summary>
        public static PlayerControl GetPlayerControl(this GameData.OFKOJOKOOAK playerInfo) => playerInfo.HGBCDDFNCAC;

        public static bool IsDisconnected(this PlayerControl playerControl) {
            return playerControl.JCLEEAHKPKG.GBPMEHJFECK;
        }

        public static bool IsDisconnected(this GameData.OFKOJOKOOAK playerInfo) {
            return playerInfo.GBPMEHJFECK;
        }

        public static byte GetPlayerId(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.GMBAIPNOKLP;

        public static byte GetPlayerId(this GameData.OFKOJOKOOAK playerInfo) => playerInfo.GMBAIPNOKLP;

        /// <summary>
        /// The setters write straight into the record with no checks. The id is a byte, so its
        /// values run from 0 to 255.
        /// </summary>
        public static void SetPlayerId(this PlayerControl playerControl, byte value) => playerControl.JCLEEAHKPKG.GMBAIPNOKLP = value;
        public static void SetPlayerId(this GameData.OFKOJOKOOAK playerInfo, byte value) => playerInfo.GMBAIPNOKLP = value;

        public static string GetPlayerName(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.JCLLONBMJCP;

        public static string GetPlayerName(this GameData.OFKOJOKOOAK playerInfo) => playerInfo.JCLLONBMJCP;

        public static void SetPlayerName(this PlayerControl playerControl, string value) => playerControl.JCLEEAHKPKG.JCLLONBMJCP = value;
        public static void SetPlayerName(this GameData.OFKOJOKOOAK playerInfo, string value) => playerInfo.JCLLONBMJCP = value;

        public static uint GetPetId(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.GKFOHNJHFOE;

        public static uint GetPetId(this GameData.OFKOJOKOOAK playerInfo) => playerInfo.GKFOHNJHFOE;

        public static void SetPetId(this PlayerControl playerControl, uint value) => playerControl.JCLEEAHKPKG.GKFOHNJHFOE = value;
        public static void SetPetId(this GameData.OFKOJOKOOAK playerInfo, uint value) => playerInfo.GKFOHNJHFOE = value;

        public static uint GetHatId(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.MFIOGLKPMGD;

        public static uint GetHatId(this GameData.OFKOJOKOOAK playerInfo) => playerInfo.MFIOGLKPMGD;

        public static void SetHatId(this PlayerControl playerControl, uint value) => playerControl.JCLEEAHKPKG.MFIOGLKPMGD = value;
        public static void SetHatId(this GameData.OFKOJOKOOAK playerInfo, uint value) => playerInfo.MFIOGLKPMGD = value;

        public static uint GetSkinId(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.LFDAHOFPIAM;

        public static uint GetSkinId(this GameData.OFKOJOKOOAK playerInfo) => playerInfo.LFDAHOFPIAM;

        public static void SetSkinId(this PlayerControl playerControl, uint value) => playerControl.JCLEEAHKPKG.LFDAHOFPIAM = value;
        public static void SetSkinId(this GameData.OFKOJOKOOAK playerInfo, uint value) => playerInfo.LFDAHOFPIAM = value;

        /// <summary>
        /// The colour id is an int, unlike the uint pet, hat and skin ids, so the setter stores
        /// negative values as given.
        /// </summary>
        public static int GetColorId(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.JFHFMIKFHGG;

        public static int GetColorId(this GameData.OFKOJOKOOAK playerInfo) => playerInfo.JFHFMIKFHGG;

        public static void SetColorId(this PlayerControl playerControl, int value) => playerControl.JCLEEAHKPKG.JFHFMIKFHGG = value;
        public static void SetColorId(this GameData.OFKOJOKOOAK playerInfo, int value) => playerInfo.JFHFMIKFHGG = value;

        /// <summary>
        /// SetDead and IsDead share FGNJJFABIHJ, so IsDead returns whatever value was last written
        /// to that field.
        /// </summary>
        public static void SetDead(this PlayerControl playerControl, bool value) => playerControl.JCLEEAHKPKG.FGNJJFABIHJ = value;
        public static void SetDead(this GameData.OFKOJOKOOAK playerInfo, bool value) => playerInfo.FGNJJFABIHJ = value;

        public static bool IsDead(this PlayerControl playerControl) {
            return playerControl.JCLEEAHKPKG.FGNJJFABIHJ;
        }

        public static bool IsDead(this GameData.OFKOJOKOOAK playerInfo) {
            return playerInfo.FGNJJFABIHJ;
        }

        /// <summary>
        /// SetImpostor changes CIDDOFDJHJH on the record only. It leaves nameText and its colour as
        /// they are.
        /// </summary>
        public static void SetImpostor(this PlayerControl playerControl, bool value) => playerControl.JCLEEAHKPKG.CIDDOFDJHJH = value;
        public static void SetImpostor(this GameData.OFKOJOKOOAK playerInfo, bool value) => playerInfo.CIDDOFDJHJH = value;


        public static bool IsImpostor(this PlayerControl playerControl) {
            return playerControl.JCLEEAHKPKG.CIDDOFDJHJH;
        }

        public static bool IsImpostor(this GameData.OFKOJOKOOAK playerInfo) {
            return playerInfo.CIDDOFDJHJH;
        }
        /// <summary>
        /// Copies color into the name colour.
        /// </summary>
        public static void SetRoleNameColor(this PlayerControl playerControl, RoleRegistry.RoleInfo roleInfo) => playerControl.nameText.Color =roleInfo.color;

        /// <summary>
        /// The label is rebuilt from the stored name on each call, so repeated calls do not stack
        /// prefixes. For example, a role _Name of Arsonist and a player name of Blue give
        /// (Arsonist), a line break, then Blue.
        /// </summary>
        public static void SetRoleName(this PlayerControl playerControl, RoleRegistry.RoleInfo roleInfo) => playerControl.nameText.Text = "(" + roleInfo._Name + ")\n" + playerControl.GetPlayerName();
    }
}
