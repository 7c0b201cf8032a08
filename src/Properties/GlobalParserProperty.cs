using System;
using System.Linq;
using HarmonyLib;
using System.Collections.Generic;
using TownOfImpostors.Composer;
using TownOfImpostors.Roles;
using TownOfImpostors.Classes;
using TownOfImpostors.Writers;

namespace TownOfImpostors.Properties
{
    public static class GlobalParserProperty
    {
        public static PlayerControl _List = null;
        public static GameData.OFKOJOKOOAK m_Facade = null;
        public static bool account;

        /// <summary>
        /// Removes every task of _List whose type is not in MessageParamRole._FacadeInitializer.
        /// Does nothing when _List is null.
        /// </summary>
        public static void ClearJesterTasks()
        {
            if (_List != null)
            {
                // Removals are collected first, so myTasks is not changed while it is being
                // walked.
                List<PlayerTask> taskToRemove = new List<PlayerTask>();
                for (int i = 0; i < _List.myTasks.Count; i++)
                    if (!MessageParamRole._FacadeInitializer.Contains(_List.myTasks[i].TaskType))
                        taskToRemove.Add(_List.myTasks[i]);
                for (int j = 0; j < taskToRemove.Count; j++)
                    _List.RemoveTask(taskToRemove[j]);
            }
        }

        public static void Reset() => account = false;
    }
}
