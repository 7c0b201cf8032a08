/*
 * Shared start and end hooks; the plug-in subscribes its handlers.
 */
using System;

namespace TownOfImpostors.Definitions
{
    public static class GameEvents
    {
        public static Action onGameStart;
        public static Action onGameEnd;
    }
}
