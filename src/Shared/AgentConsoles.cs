/*
 * Finds the camera, door log, vitals and admin consoles in the loaded scene and stores each with
 * its PassiveButton, so agent buttons can fire them from anywhere. TryGetConsolesAndButtons fills
 * the static fields by icon and by scan index, and Reset nulls them all. A field the scan does not
 * match keeps whatever an earlier call stored unless Reset runs first.
 */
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
    public static class AgentConsoles
    {
        // CONSOLES
        public static SystemConsole camerasConsole = null;
        public static SystemConsole _DoorLogsConsole = null;
        public static SystemConsole vitalsConsole = null;
        public static MapConsole adminConsole = null;
        public static PassiveButton _CamerasButton = null;
        public static PassiveButton m_DoorLogsButton = null;
        public static PassiveButton _VitalsButton = null;
        public static PassiveButton _AdminButton = null;

        public static void TryGetConsolesAndButtons()
        {
            SystemConsole[] array = Object.FindObjectsOfType<SystemConsole>();
            // The index rules depend on the order Object.FindObjectsOfType returns. On map id 3,
            // the console at index 2 with the generic use icon counts as vitals. Vitals is tested
            // first, and each continue gives a console at most one role.
            for (int i = 0; i < array.Length; i++)
            {
                // VITALS CONSOLE
                if (array[i].useIcon == ImageNames.VitalsIcon || (i == 2 && array[i].useIcon == ImageNames.UseIcon && PlayerControl.GameOptions.MapId == 3))
                {
                    vitalsConsole = array[i];
                    _VitalsButton = array[i].gameObject.GetComponent<PassiveButton>();
                    continue;
                }

                // CAMERAS
                if (array[i].useIcon == ImageNames.CamerasIcon)
                {
                    camerasConsole = array[i];
                    _CamerasButton = array[i].gameObject.GetComponent<PassiveButton>();
                    continue;
                }

                // DOORLOG CONSOLE
                if (array[i].useIcon == ImageNames.DoorLogsIcon || (i == 1 && array[i].useIcon == ImageNames.UseIcon))
                {
                    // A generic-icon console at index 1 counts as door logs on any map. In this
                    // loop a later match overwrites an earlier one for the same role.
                    _DoorLogsConsole = array[i];
                    m_DoorLogsButton = array[i].gameObject.GetComponent<PassiveButton>();
                    continue;
                }
            }

            // ADMIN TABLE
            var array2 = Object.FindObjectsOfType<MapConsole>();
            for (int j = 0; j < array2.Length; j++)
            {
                if (array2[j].useIcon == ImageNames.AdminMapIcon || array2[j].useIcon == ImageNames.FungleSurveillanceIcon || array2[j].useIcon == ImageNames.FungleRecordsIcon || array2[j].useIcon == ImageNames.MiraCctvIcon)
                {
                    adminConsole = array2[j];
                    _AdminButton = array2[j].gameObject.GetComponent<PassiveButton>();
                    // Unlike the SystemConsole loop, the first matching MapConsole wins here and
                    // the scan stops.
                    break;
                }
            }
        }

        public static void Reset()
        {
            camerasConsole = null;
            _DoorLogsConsole = null;
            vitalsConsole = null;
            adminConsole = null;

            _CamerasButton = null;
            m_DoorLogsButton = null;
            _VitalsButton = null;
            _AdminButton = null;
        }
    }
}
