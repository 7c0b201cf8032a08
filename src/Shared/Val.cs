using System;
using TownOfImpostors.Composer;
using TownOfImpostors.Classes;
using TownOfImpostors.Writers;
using TownOfImpostors.Properties;
using TownOfImpostors.Roles;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using HarmonyLib;
using PowerTools;
using UnityEngine;

namespace TownOfImpostors.Shared
{
    /// <summary>
    /// Holds the security consoles found on the current map and their PassiveButtons. Each is null
    /// until found, and again after Reset.
    /// </summary>
    public static class Val
    {
        // CONSOLES
        public static SystemConsole annotation = null;
        public static SystemConsole _Writer = null;
        public static SystemConsole composer = null;
        public static MapConsole iterator = null;
        public static PassiveButton _Message = null;
        public static PassiveButton m_Customer = null;
        public static PassiveButton _Page = null;
        public static PassiveButton _Mapper = null;

        /// <summary>
        /// Consoles are matched by use icon. For system consoles a later match overwrites an
        /// earlier one, while the map-console search stops at the first match.
        /// </summary>
        public static void TryGetConsolesAndButtons()
        {
            SystemConsole[] array = Object.FindObjectsOfType<SystemConsole>();
            for (int i = 0; i < array.Length; i++)
            {
                // VITALS CONSOLE
                if (array[i].useIcon == ImageNames.VitalsIcon || (i == 2 && array[i].useIcon == ImageNames.UseIcon && PlayerControl.GameOptions.MapId == 3))
                {
                    composer = array[i];
                    // GetComponent gives null when the console has no PassiveButton.
                    _Page = array[i].gameObject.GetComponent<PassiveButton>();
                    continue;
                }

                // CAMERAS
                if (array[i].useIcon == ImageNames.CamerasIcon)
                {
                    annotation = array[i];
                    _Message = array[i].gameObject.GetComponent<PassiveButton>();
                    continue;
                }

                // DOORLOG CONSOLE
                if (array[i].useIcon == ImageNames.DoorLogsIcon || (i == 1 && array[i].useIcon == ImageNames.UseIcon))
                {
                    _Writer = array[i];
                    m_Customer = array[i].gameObject.GetComponent<PassiveButton>();
                    continue;
                }
            }

            // ADMIN TABLE
            var array2 = Object.FindObjectsOfType<MapConsole>();
            for (int j = 0; j < array2.Length; j++)
            {
                if (array2[j].useIcon == ImageNames.AdminMapIcon || array2[j].useIcon == ImageNames.FungleSurveillanceIcon || array2[j].useIcon == ImageNames.FungleRecordsIcon || array2[j].useIcon == ImageNames.MiraCctvIcon)
                {
                    iterator = array2[j];
                    _Mapper = array2[j].gameObject.GetComponent<PassiveButton>();
                    break;
                }
            }
        }

        public static void Reset()
        {
            annotation = null;
            _Writer = null;
            composer = null;
            iterator = null;

            _Message = null;
            m_Customer = null;
            _Page = null;
            _Mapper = null;
        }
    }
}
