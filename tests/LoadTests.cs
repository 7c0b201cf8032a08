/*
 * Creates a lobby and checks that the plug-in loaded. Its success line must be logged, and every
 * class with a Harmony patch attribute naming a method must have a prefix or postfix applied. Its
 * role, modifier, sprite and hat tables must also have fixed sizes.
 */
using System.Linq;
using HarmonyLib;
using TownOfImpostors.Classes;
using TownOfImpostors.Consumers;
using TownOfImpostors.Example;
using TownOfImpostors.Models;
using TownOfImpostors.Shared;
using TownOfImpostors.Tasks;
using Xunit;

namespace TownOfImpostors.Tests
{
    public class LoadTests
    {
        [Fact]
        public void LoadPatchesTheGameAndFillsTheTables()
        {
            Host.CreateLobby(3);

            Assert.Contains("[Message:Town Of Impostors Mod] Town Of Impostors has successfully loaded.", Lobby.Plugin.Log.Lines);
            // Every patch class of the plug-in has its patches applied.
            var applied = Lobby.Plugin.Harmony.GetPatchedMethods().Select(Harmony.GetPatchInfo)
                .SelectMany(info => info.Prefixes.Concat(info.Postfixes)).Select(patch => patch.PatchMethod.DeclaringType).ToHashSet();
            // Classes whose patch attributes name no method are left out of the count.
            var patchClasses = typeof(TownOfImpostorsPlugin).Assembly.GetTypes()
                .Where(t => t.GetCustomAttributes(typeof(HarmonyPatch), false).Any(a => ((HarmonyPatch)a).info.methodName != null)).ToList();
            // These counts are pinned, so adding or removing a patch class, role, sprite or hat
            // changes them.
            Assert.Equal(65, patchClasses.Count);
            Assert.All(patchClasses, t => Assert.Contains(t, applied));
            Assert.Equal(9, RoleRegistry.roles.Count);
            Assert.Single(RoleRegistry.m_Modifiers);
            Assert.Equal(44, SpriteResources._Textures.Count);
            Assert.Equal(44, CustomSprites._Sprites.Count);
            Assert.Equal(45, Structs.CustomHatTable.m_Hats.Count);
        }
    }
}
