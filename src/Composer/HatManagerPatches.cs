/*
 * Adds custom hats to the game's hat list the first time HatManager.GetHatById is called. The
 * Prefix builds one HatBehaviour for each PNG in a TownOfImpostors_CustomHats folder under the
 * current directory, and one for each entry in CustomHatTable.m_Hats, loaded from embedded
 * resources. It appends them all to AllHats and then sorts the list by ProductId in descending
 * order. It returns true, so the original GetHatById then runs against the extended list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using UnityEngine;
using TownOfImpostors.Consumers;
using TownOfImpostors.Roles;
using TownOfImpostors.Exporters;
using TownOfImpostors.Shared;
using TownOfImpostors.Structs;

namespace TownOfImpostors.Composer
{
    public static class HatManagerPatches
    {
        [HarmonyPatch(typeof(HatManager), nameof(HatManager.GetHatById))]
        public static class HatManagerGetHatByIdPatch
        {
            /// <summary>
            /// This is set before loading starts, so loading is tried at most once even if it
            /// throws part way through.
            /// </summary>
            public static bool _HatsLoaded = false;
            private static HatBehaviour CreateHat(Stream texture, string id, bool inFront, bool noBounce)
            {
                // Create the new hat behaviour
                HatBehaviour hat = new HatBehaviour();
                Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                byte[] buffer = new byte[texture.Length];
                texture.Read(buffer, 0, (int)texture.Length);

                // Load the texture and set the info as needed
                ImageLoader.LoadImage(tex, buffer, false);
                // Pixels per unit scale with the width, so every hat is about 1.33 units wide at
                // any resolution. For example, a 400 px image gets 300 ppu, and 400/300 ≈ 1.33.
                // The pivot (0.5, 0.8) centres the sprite horizontally and sits 80% of the way up
                // it.
                float pixelsPerUnit = tex.width * 0.75f;
                hat.MainImage = Sprite.Create(tex, new UnityEngine.Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.8f), pixelsPerUnit);
                hat.name = id;
                hat.Order = 99;
                // The ProductId is the id with '+' in front, so id crown gives +crown. This string
                // is the key of the descending sort in Prefix.
                hat.ProductId = "+" + id;
                hat.InFront = inFront;
                hat.NoBounce = noBounce;
                hat.ChipOffset = new Vector2(0f, 0.35f);
                return hat;
            }

            private static HatBehaviour CreateHat(string name, CustomHatTable.HatInfo hatInfo)
            {
                // Create the new hat behaviour
                HatBehaviour hat = new HatBehaviour();
                Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);

                Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                var stream = thisExe.GetManifestResourceStream(hatInfo.resourceName);
                byte[] buffer = Helpers.ReadFully(stream);
                
                // Load the texture and set the info as needed
                ImageLoader.LoadImage(tex, buffer, false);
                float pixelsPerUnit = tex.width * 0.75f;
                hat.MainImage = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.8f), pixelsPerUnit);
                hat.name = name;
                hat.Order = 99;
                hat.ProductId = "+" + name;
                hat.InFront = hatInfo.inFront;
                hat.NoBounce = hatInfo._NoBounce;
                hat.ChipOffset = new Vector2(0f, 0.35f);
                return hat;
            }

            private static HatBehaviour CreateHatFromFile(string filePath)
            {
                try
                {
                    using (var stream = new System.IO.StreamReader(filePath))
                    {
                        // The flags come from the file name. crown_back.png gives the name
                        // crown_back, InFront false because it contains _back, and NoBounce true
                        // because it lacks _bounce. A plain crown.png gives InFront true and
                        // NoBounce true.
                        return CreateHat(stream.BaseStream, Path.GetFileNameWithoutExtension(filePath), !filePath.Split(Path.DirectorySeparatorChar).Last().Contains("_back"), !filePath.Split(Path.DirectorySeparatorChar).Last().Contains("_bounce"));
                    }
                }
                catch (IOException e)
                {
                    // The error is logged and rethrown, so one unreadable file stops the whole
                    // Select in CreateHatsFromFile, and no file hats are added.
                    PluginLog.logger.LogError(e.Message);
                    throw e;
                }
            }


            private static List<HatBehaviour> CreateHatsFromFile()
            {
                string directory = Path.Combine(Directory.GetCurrentDirectory(), "TownOfImpostors_CustomHats");
                // Creates the folder if it is missing, so GetFiles finds an empty folder instead
                // of failing.
                Directory.CreateDirectory(directory);
                return Directory.GetFiles(directory, "*.png").Select(CreateHatFromFile).ToList();
            }

            public static bool Prefix(HatManager __instance)
            {
                try
                {
                    if (!_HatsLoaded)
                    {
                        _HatsLoaded = true;
                        var hats = CreateHatsFromFile();
                        for (int i = 0; i < hats.Count; i++)
                            __instance.AllHats.Add(hats[i]);
                        var keys = CustomHatTable.m_Hats.Keys.ToList();
                        for (int i = 0; i < keys.Count; i++)
                            __instance.AllHats.Add(CreateHat(keys[i].ToString(), CustomHatTable.m_Hats[keys[i]]));

                        // Comparing h2 to h1 gives descending ProductId order. The lambda is cast
                        // through Func to Il2CppSystem.Comparison because AllHats.Sort takes that
                        // IL2CPP delegate type.
                        __instance.AllHats.Sort((Il2CppSystem.Comparison<HatBehaviour>)(Func<HatBehaviour, HatBehaviour, int>)((h1, h2) => h2.ProductId.CompareTo(h1.ProductId)));
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    PluginLog.logger.LogError(ex);
                    throw ex;
                }
            }
        }
    }
}
