/*
 * Scans the executing assembly's embedded PNG resources under the CustomHats prefix and builds
 * m_Hats, a lookup from CustomHatName values to HatInfo records. Each record holds the resource
 * name, two drawing flags, a display name and an author, all parsed from the file name.
 */
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using TownOfImpostors.Configurations;

namespace TownOfImpostors.Structs
{
    public static class CustomHatTable
    {
        /// <summary>
        /// Replaced as a whole by each call to SetTextureInformation, so entries found in an
        /// earlier call are dropped.
        /// </summary>
        public static Dictionary<CustomHatName, HatInfo> m_Hats = new();
        public class HatInfo
        {
            public string resourceName;
            public bool inFront;
            public bool _NoBounce;
            public string m_HatName;
            public string author;
        }

        /// <summary>
        /// Rebuilds m_Hats from the embedded PNGs under
        /// "&lt;AssemblyName&gt;.Resources.CustomHats".
        /// </summary>
        public static void SetTextureInformation()
        {
            m_Hats = new();
            Assembly assembly = Assembly.GetExecutingAssembly();
            string resourcePrefix = $"{assembly.GetName().Name}.Resources.CustomHats";
            var hats = assembly.GetManifestResourceNames().Where(r => r.StartsWith(resourcePrefix) && r.EndsWith(".png")).ToArray();
            for (int i = 0; i < hats.Length; i++)
            {
                // Dot segment 3 is the file stem only when the assembly name has no dots. For
                // example, "Asm.Resources.CustomHats.Top-Hat_Bob.png" gives the stem
                // "Top-Hat_Bob", the key "TopHat_Bob", the name "Top Hat" and the author "Bob".
                var stem = hats[i].Split('.')[3];
                var enumKey = stem.Replace("-", string.Empty);
                var stemParts = stem.Split('_');
                var name = stemParts[0].Replace("-", " ");
                // A stem with no underscore has no element 1, and this index throws.
                var hatAuthor = stemParts[1];
                // Both flags are true unless the stem contains the marker, so the stem
                // "Top-Hat_Bob_back" gives inFront false.
                var drawInFront = !stem.Contains("_back");
                var noBounce = !stem.Contains("_bounce");
                // Stems that match no CustomHatName name are skipped. Two files mapping to
                // the same key make Add throw.
                if (System.Enum.TryParse(enumKey, out CustomHatName type))
                    m_Hats.Add(type, new HatInfo()
                    {
                        resourceName = hats[i],
                        inFront = drawInFront,
                        _NoBounce = noBounce,
                        m_HatName = name,
                        author = hatAuthor
                    });
            }
        }
    }
}
