using System.Collections.Generic;
using System.Linq;
using TownOfImpostors.Roles;
using TownOfImpostors.Shared;
using TownOfImpostors.Tasks;
using UnityEngine;

namespace TownOfImpostors.Models
{
    public static class ParserTokenModel
    {
        public static Dictionary<Reponse, Sprite> _Template = new Dictionary<Reponse, Sprite>();

        /// <summary>
        /// Rebuilds the sprite map from scratch on every call, so repeated loads do not pile up
        /// entries. Each sprite comes from the embedded resource named in its config entry.
        /// </summary>
        public static void GenerateCustomSprites()
        {
            _Template = new Dictionary<Reponse, Sprite>();
            var spriteKey = ConfigurationOrderTask._Predicate.Keys.ToList();
            for (int i = 0; i < spriteKey.Count; i++)
            {
                ConfigurationOrderTask.ConfigInitializer configInitializer = null;
                if (ConfigurationOrderTask._Predicate.TryGetValue(spriteKey[i], out configInitializer))
                {
                    var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                    var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    using var stream = assembly.GetManifestResourceStream(configInitializer.consumerInitializer);
                    var byteArray = MessageParamRole.ReadFully(stream);
                    TokenizerInitializer.LoadImage(texture, byteArray, false);

                    // The Arrow sprite pivots at its left-centre point, which suits an arrow drawn
                    // out from a point. Every other sprite pivots at its centre.
                    if (!_Template.ContainsKey(spriteKey[i]))
                        if (spriteKey[i] != Reponse.Arrow)
                            _Template.Add(spriteKey[i], Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), configInitializer.instanceInitializer));
                        else
                            _Template.Add(spriteKey[i], Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0, 0.5f), configInitializer.instanceInitializer));
                }
            }
        }
    }
}
