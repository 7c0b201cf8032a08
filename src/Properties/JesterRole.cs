/*
 * Holds the jester's control, its info object and a win flag, and strips non-sabotage tasks from
 * the jester. ClearJesterTasks first collects the tasks to drop and then removes them in a
 * separate pass.
 */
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
    public static class JesterRole
    {
        public static PlayerControl _Jester = null;
        public static GameData.OFKOJOKOOAK m_JesterInfo = null;
        public static bool jesterWon;

        /// <summary>
        /// Removes every task of _Jester whose type is not in Helpers._SabotageTasks.
        /// Does nothing when _Jester is null.
        /// </summary>
        public static void ClearJesterTasks()
        {
            if (_Jester != null)
            {
                // Removal happens in a second loop, so the first loop walks myTasks while nothing
                // is removing from it.
                List<PlayerTask> taskToRemove = new List<PlayerTask>();
                for (int i = 0; i < _Jester.myTasks.Count; i++)
                    if (!Helpers._SabotageTasks.Contains(_Jester.myTasks[i].TaskType))
                        taskToRemove.Add(_Jester.myTasks[i]);
                for (int j = 0; j < taskToRemove.Count; j++)
                    _Jester.RemoveTask(taskToRemove[j]);
            }
        }

        /// <summary>
        /// Only the win flag is cleared; _Jester and m_JesterInfo keep their values.
        /// </summary>
        public static void Reset() => jesterWon = false;
    }
}
