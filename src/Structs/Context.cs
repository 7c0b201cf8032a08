using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using TownOfImpostors.Configurations;

namespace TownOfImpostors.Structs
{
    public static class Context
    {
        public static Dictionary<RichTextBoxStreamType, TaskRegistrySerializer> m_Process = new();
        public class TaskRegistrySerializer
        {
            public string composerInitializer;
            public bool iteratorInitializer;
            public bool _MessageInitializer;
            public string m_CustomerInitializer;
            public string pageInitializer;
        }

        /// <summary>
        /// Rebuilds m_Process from the embedded PNGs under
        /// "&lt;AssemblyName&gt;.Resources.CustomHats".
        /// </summary>
        public static void SetTextureInformation()
        {
            m_Process = new();
            Assembly assembly = Assembly.GetExecutingAssembly();
            string resourcePrefix = $"{assembly.GetName().Name}.Resources.CustomHats";
            var hats = assembly.GetManifestResourceNames().Where(r => r.StartsWith(resourcePrefix) && r.EndsWith(".png")).ToArray();
            for (int i = 0; i < hats.Length; i++)
            {
                // Segment 3 is the file stem when the assembly name has no dot. For example,
                // "X.Resources.CustomHats.Red-Cap_hat.png" gives "Red-Cap_hat", the enum key
                // "RedCap_hat", the name "Red Cap" and the tag "hat".
                var split1 = hats[i].Split('.')[3];
                var split = split1.Replace("-", string.Empty);
                var names = split1.Split('_');
                var name = names[0].Replace("-", " ");
                // A stem without an underscore throws IndexOutOfRangeException here.
                var additionalTag = names[1];
                // Both flags are true when the suffix is absent.
                var isBackGo = !split1.Contains("_back");
                var isBounceGo = !split1.Contains("_bounce");
                // Stems that match no RichTextBoxStreamType name are skipped. Two files mapping to
                // the same key make Add throw.
                if (System.Enum.TryParse(split, out RichTextBoxStreamType type))
                    m_Process.Add(type, new TaskRegistrySerializer()
                    {
                        composerInitializer = hats[i],
                        iteratorInitializer = isBackGo,
                        _MessageInitializer = isBounceGo,
                        m_CustomerInitializer = name,
                        pageInitializer = additionalTag
                    });
            }
        }
    }
}
