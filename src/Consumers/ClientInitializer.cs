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
    /// <summary>
    /// Plugin entry point. The GUID also names the Harmony instance, so its patches can be told
    /// apart from other plugins' patches.
    /// </summary>
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class ClientInitializer : BasePlugin {
        public const string PluginGuid    = "com.galvotix.townofimpostors";
        public const string PluginName    = "Town Of Impostors Mod";
        public const string PluginVersion = "1.7.1";

        public Harmony Harmony { get; } = new Harmony(PluginGuid);

        public static  ConfigEntry<string>  CustomServerName { get; set; }
        public static  ConfigEntry<string>  CustomServerIp   { get; set; }
        public static  ConfigEntry<ushort>  CustomServerPort { get; set; }

        public override void Load() {
            // Assigned first, before any of the setup below runs.
            FilterInitializerConsumer.descriptorInitializer = base.Log;

            // Handlers are attached before PatchAll, so the Start and OnDestroy patches never fire
            // into empty events.
            SetupGameActions();

            ConfigurationOrderTask.SetTextureInformation();
            Structs.Context.SetTextureInformation();

            // Roles and modifiers are loaded before patching, so no patched game method runs
            // without them.
            AttrClass.LoadCustomRoles();
            AttrClass.LoadModifiers();

            // Applies every HarmonyPatch class in this assembly, nested ones included.
            Harmony.PatchAll();
            base.Log.LogMessage("Town Of Impostors has successfully loaded.");
        }

        public static void SetupGameActions() {
            // Match-start handler, invoked after ShipStatus.Start.
            Definitions.Event.tests += () => {

                for (int i = 0; i < ServerInitializer.m_BroadcasterInitializer.Count; i++) ServerInitializer.m_BroadcasterInitializer[i].StartCooldown();
                GlobalParserProperty.Reset();
                QueueParserProperty.GameStartReset();
                PropertyTokenModel.GameStartReset();
                // Cleared before the scan so that a match without a jester keeps no player from
                // the previous match. Only the first jester found is kept.
                GlobalParserProperty._List            = null;
                GlobalParserProperty.m_Facade         = null;

                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (AttrClass.IsJester(PlayerControl.AllPlayerControls[i].PlayerId)) {
                        GlobalParserProperty._List            = PlayerControl.AllPlayerControls[i];
                        GlobalParserProperty.m_Facade         = GlobalParserProperty._List.JCLEEAHKPKG;
                        break;
                    }
                }

                // Same rule for the arsonist. m_Authentication keeps the arsonist's JCLEEAHKPKG as
                // it was at match start.
                PropertyTokenModel.m_Queue  = null;
                PropertyTokenModel.m_Authentication  = null;
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (AttrClass.IsArsonist(PlayerControl.AllPlayerControls[i].PlayerId)) {
                        PropertyTokenModel.m_Queue  = PlayerControl.AllPlayerControls[i];
                        PropertyTokenModel.m_Authentication  = PropertyTokenModel.m_Queue.JCLEEAHKPKG;
                        break;
                    }
                }

                Item.DestroyLobbyButtons();
                Shared.Val.TryGetConsolesAndButtons();
                // Stored in UTC, six seconds after this handler runs.
                Proc.initializerInitializer = DateTime.UtcNow;
                Proc.initializerInitializer = Proc.initializerInitializer.AddSeconds(6.0);
            };

            // Match-end handler, invoked before ShipStatus.OnDestroy. It clears per-match state so
            // the next match starts from empty.
            Definitions.Event.utils += () => {
                Proc.Reset();
                TaskInitializer.Reset();
                MerchantClass.Reset();
                Producer.Reset();
                Shared.Val.Reset();
                StructTokenDef.Reset();
                PropertyTokenModel.GameEndReset();
                AuthenticationParserProperty.Reset();
                Shared.System.Reset();
                FieldOrderTask.Reset();
                QueueParserProperty.GameEndReset();
                ServerInitializer.ClearButtons();
                AttrClass.ClearAllRoles();
                ValueInitializer.m_ParameterInitializer.Clear();
            };
        }

        private static void SetupCustomServer() { }

        [HarmonyPatch(typeof(TranslationController), nameof(TranslationController.GetStringWithDefault))]
        private static class TokenRegistrySerializer {
            public static bool Prefix([HarmonyArgument(0)]   StringNames   stringNames, ref string __result) {
                // For the value 6000 the translation lookup is skipped and the enum's own ToString
                // is returned. Every other value goes to the original.
                if ((int)stringNames == 6000) {
                    __result = stringNames.ToString();
                    return false;
                }
                return true;
            }
        }
    }
}
