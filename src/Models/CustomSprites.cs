/*
 * Builds the sprite table from images embedded in the assembly. For each entry in
 * SpriteResources._Textures, it reads the named manifest resource into a new texture and wraps
 * that texture in a sprite at the entry's pixels-per-unit. Each call of GenerateCustomSprites
 * rebuilds the table from scratch.
 */
using System.Collections.Generic;
using System.Linq;
using TownOfImpostors.Roles;
using TownOfImpostors.Shared;
using TownOfImpostors.Tasks;
using UnityEngine;

namespace TownOfImpostors.Models
{
    public static class CustomSprites
    {
        /// <summary>
        /// Filled only by GenerateCustomSprites and keyed by sprite name.
        /// </summary>
        public static Dictionary<SpriteName, Sprite> _Sprites = new Dictionary<SpriteName, Sprite>();

        public static void GenerateCustomSprites()
        {
            // The dictionary is replaced, not added to, so every HUD start yields a fresh set of
            // sprites.
            _Sprites = new Dictionary<SpriteName, Sprite>();
            var spriteKey = SpriteResources._Textures.Keys.ToList();
            for (int i = 0; i < spriteKey.Count; i++)
            {
                SpriteResources.TextureInfo spriteConfig = null;
                if (SpriteResources._Textures.TryGetValue(spriteKey[i], out spriteConfig))
                {
                    // The sprite rectangle below reads texture.width and height after loading, so
                    // it spans the loaded image rather than this 2x2 start size.
                    var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                    // using var disposes the resource stream at the end of each loop iteration.
                    using var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(spriteConfig.resourceName);
                    ImageLoader.LoadImage(texture, Helpers.ReadFully(stream), false);

                    // The progress bar sprite pivots at its left-centre point, so the bar fills from
                    // its left edge. Every other sprite pivots at its centre.
                    if (!_Sprites.ContainsKey(spriteKey[i]))
                        if (spriteKey[i] != SpriteName.ProgressBar)
                            _Sprites.Add(spriteKey[i], Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), spriteConfig.pixelsPerUnit));
                        else
                            _Sprites.Add(spriteKey[i], Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0, 0.5f), spriteConfig.pixelsPerUnit));
                }
            }
        }
    }
}
