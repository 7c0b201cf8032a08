/*
 * Entry point of the BepInEx plug-in. Load stores the logger, wires the start and end handlers
 * into GameEvents, prepares sprite and hat textures, registers roles and modifiers, and applies
 * every Harmony patch in the assembly. The start handler restarts button cooldowns, clears
 * per-match role state and caches the first jester and arsonist found among the players. The end
 * handler resets the static state each feature keeps, clears buttons and roles, and drops pending
 * delayed HUD actions. A small patch also answers one string lookup itself.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.IL2CPP;
using HarmonyLib;
using System;
using TownOfImpostors.Shared;
using TownOfImpostors.Classes;
using UnityEngine;
using TownOfImpostors.Tasks;
using TownOfImpostors.Properties;
using TownOfImpostors.Models;
using TownOfImpostors.Definitions;
using TownOfImpostors.Composer;
using TownOfImpostors.Configurations;

namespace TownOfImpostors.Consumers {
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class TownOfImpostorsPlugin : BasePlugin {
        public const string PluginGuid    = "com.galvotix.townofimpostors";
        public const string PluginName    = "Town Of Impostors Mod";
        public const string PluginVersion = "1.7.1";

        /// <summary>
        /// The Harmony instance takes the plug-in GUID as its id, so PatchAll below registers every
        /// patch under that id.
        /// </summary>
        public Harmony Harmony { get; } = new Harmony(PluginGuid);

        public static  ConfigEntry<string>  CustomServerName { get; set; }
        public static  ConfigEntry<string>  CustomServerIp   { get; set; }
        public static  ConfigEntry<ushort>  CustomServerPort { get; set; }

        public override void Load() {
            // This is set before anything else so that the code called below can already write
            // through PluginLog.logger.
            PluginLog.logger = base.Log;

            SetupGameActions();

            SpriteResources.SetTextureInformation();
            Structs.CustomHatTable.SetTextureInformation();

            RoleRegistry.LoadCustomRoles();
            RoleRegistry.LoadModifiers();

            // Patching comes after textures, roles and modifiers are loaded, so patched game
            // methods first run once that data is in place.
            Harmony.PatchAll();
            base.Log.LogMessage("Town Of Impostors has successfully loaded.");
        }

        public static void SetupGameActions() {
            Definitions.GameEvents.onGameStart += () => {

                // Every registered button begins the match on cooldown.
                for (int i = 0; i < CustomButtonManager.m_AllButtons.Count; i++) CustomButtonManager.m_AllButtons[i].StartCooldown();
                JesterRole.Reset();
                LoverPair.GameStartReset();
                ArsonistRole.GameStartReset();
                JesterRole._Jester            = null;
                JesterRole.m_JesterInfo         = null;

                // The loop stops at the first player the registry marks as jester, so only the
                // lowest index is kept. With no jester, both fields stay null from the reset
                // above.
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (RoleRegistry.IsJester(PlayerControl.AllPlayerControls[i].PlayerId)) {
                        JesterRole._Jester            = PlayerControl.AllPlayerControls[i];
                        JesterRole.m_JesterInfo         = JesterRole._Jester.JCLEEAHKPKG;
                        break;
                    }
                }

                // Same rule for the arsonist. m_ArsonistInfo keeps the arsonist's JCLEEAHKPKG as
                // it was at match start.
                ArsonistRole.m_Arsonist  = null;
                ArsonistRole.m_ArsonistInfo  = null;
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (RoleRegistry.IsArsonist(PlayerControl.AllPlayerControls[i].PlayerId)) {
                        ArsonistRole.m_Arsonist  = PlayerControl.AllPlayerControls[i];
                        ArsonistRole.m_ArsonistInfo  = ArsonistRole.m_Arsonist.JCLEEAHKPKG;
                        break;
                    }
                }

                LobbySettingsButtons.DestroyLobbyButtons();
                Shared.AgentConsoles.TryGetConsolesAndButtons();
                // The start of the sheriff's kill cooldown is set 6 seconds after the current UTC
                // time, so a match starting at time t gives t + 6 s.
                SheriffKillState.killCooldownStart = DateTime.UtcNow;
                SheriffKillState.killCooldownStart = SheriffKillState.killCooldownStart.AddSeconds(6.0);
            };

            // Every feature's per-match static state is cleared here. Buttons, roles and delayed
            // HUD actions are cleared after the feature resets.
            Definitions.GameEvents.onGameEnd += () => {
                SheriffKillState.Reset();
                DoctorRevive.Reset();
                DragBodyState.Reset();
                DisguiseState.Reset();
                Shared.AgentConsoles.Reset();
                DetectiveClues.Reset();
                ArsonistRole.GameEndReset();
                CommsAnonymity.Reset();
                Shared.InformantReveal.Reset();
                DecoyManager.Reset();
                LoverPair.GameEndReset();
                CustomButtonManager.ClearButtons();
                RoleRegistry.ClearAllRoles();
                HudManagerPatches.m_DelayedActions.Clear();
            };
        }

        private static void SetupCustomServer() { }

        [HarmonyPatch(typeof(TranslationController), nameof(TranslationController.GetStringWithDefault))]
        private static class TranslationControllerGetStringWithDefaultPatch {
            /// <summary>
            /// For the StringNames value 6000, the enum's own ToString text becomes the result, and
            /// returning false skips the game's lookup. Every other value goes through
            /// GetStringWithDefault unchanged.
            /// </summary>
            public static bool Prefix([HarmonyArgument(0)]   StringNames   stringNames, ref string __result) {
                if ((int)stringNames == 6000) {
                    __result = stringNames.ToString();
                    return false;
                }
                return true;
            }
        }
    }
}
