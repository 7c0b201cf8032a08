/*
 * Holds the table that maps each SpriteName to the embedded image it uses and to that image's
 * pixels-per-unit value. The table lives in the static _Textures field. SetTextureInformation
 * replaces it with a freshly filled dictionary, so lookups find entries only after that method has
 * run. TextureInfo is a plain holder of the two values and loads nothing itself.
 */
using System.Collections.Generic;
using UnityEngine;
using TownOfImpostors.Shared;

namespace TownOfImpostors.Tasks
{
    public static class SpriteResources
    {
        /// <summary>
        /// Starts out empty, so lookups made before SetTextureInformation runs find no entries
        /// rather than hitting a null field. Its indexer throws KeyNotFoundException for any
        /// SpriteName value not added below, so TryGetValue is the safe way to read it.
        /// </summary>
        public static Dictionary<SpriteName, TextureInfo> _Textures = new Dictionary<SpriteName, TextureInfo>();

        /// <summary>
        /// Entries are shared objects, so changing a field on one changes it for every reader that
        /// fetched it from the same table.
        /// </summary>
        public class TextureInfo
        {
            /// <summary>
            /// The full dotted resource path is stored exactly as written; nothing here checks that
            /// such a resource exists.
            /// </summary>
            public string resourceName;
            /// <summary>
            /// Not checked here; the values below range from 100 to 400. Under Unity's
            /// pixels-per-unit rule, a 300-pixel image spans 2 world units at 150 but only 0.75 at
            /// 400, so a larger number draws the same image smaller.
            /// </summary>
            public float pixelsPerUnit;
        }

        /// <summary>
        /// Rebuilds the whole image table from scratch. Readers that keep a reference to the old
        /// dictionary still see the old table. Only readers that read _Textures again see the new
        /// one. If any Add below throws, _Textures is left holding a partly filled table.
        /// </summary>
        public static void SetTextureInformation()
        {
            // Because a new dictionary is created first, this method can run more than once:
            // repeat Adds go into an empty table instead of throwing on keys left from the
            // previous run.
            _Textures = new Dictionary<SpriteName, TextureInfo>();
            // Every SpriteName value may be added only once, because Dictionary.Add throws on a
            // duplicate key. A new button or marker therefore needs its own SpriteName value and
            // exactly one Add here.
            _Textures.Add(SpriteName.Drag, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Drag_Icon.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.Drop, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Drop_Icon.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.Dispose, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Dispose.png",
                pixelsPerUnit = 150f
            });
            // Revive, Disguise, Unveil and SampleDna keep the 150 density that most button entries
            // share.
            _Textures.Add(SpriteName.Revive, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Revive.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.Disguise, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Disguise.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.Unveil, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Unveil.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.SampleDna, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Sample_DNA.png",
                pixelsPerUnit = 150f
            });
            // Shoot uses 100 rather than the usual 150, so under the rule above it comes out
            // larger than a 150 image of the same pixel size.
            _Textures.Add(SpriteName.Shoot, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Shoot.png",
                pixelsPerUnit = 100f
            });
            // The four Agent entries share one density and differ only in key and file.
            _Textures.Add(SpriteName.AgentCams, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.AgentCams.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.AgentRadar, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.AgentRadar.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.AgentVitals, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.AgentVitals.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.AgentLogs, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.AgentLogs.png",
                pixelsPerUnit = 150f
            });
            // The Doctor's drag and drop use their own keys and images, separate from
            // Drag and Drop.
            _Textures.Add(SpriteName.DoctorDrag, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.DoctorDrag.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.DoctorDrop, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.DoctorDrop.png",
                pixelsPerUnit = 150f
            });
            // Footprint and Bloodprint use 400, so their images are drawn far smaller than buttons
            // of equal pixel size.
            _Textures.Add(SpriteName.Footprint, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Footprint.png",
                pixelsPerUnit = 400f
            });
            _Textures.Add(SpriteName.Bloodprint, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Bloodprint.png",
                pixelsPerUnit = 400f
            });
            _Textures.Add(SpriteName.Douse, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Douse.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.Ignite, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Ignite.png",
                pixelsPerUnit = 150f
            });
            // OilDroplet shares the 400 density of the print markers rather than the 150 used by
            // Douse and Ignite.
            _Textures.Add(SpriteName.OilDroplet, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Oil_Droplet.png",
                pixelsPerUnit = 400f
            });
            // The five sample images each have their own key. Adding a sixth stage means adding a
            // new SpriteName value and a new entry.
            _Textures.Add(SpriteName.Sample0, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Sample_0.png",
                pixelsPerUnit = 150f
            });
            // Key names don't follow the file numbers from here on: DNAFrameOutline loads
            // Sample_1, DNAFrameLayer Sample_2, DNALiquid Sample_3 and DNASampleText Sample_4.
            // Changing one stage's image means editing the entry for its key.
            _Textures.Add(SpriteName.DNAFrameOutline, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Sample_1.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.DNAFrameLayer, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Sample_2.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.DNALiquid, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Sample_3.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.DNASampleText, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Sample_4.png",
                pixelsPerUnit = 150f
            });
            // The three settings entries share 200, a value between the button density and the
            // marker density.
            _Textures.Add(SpriteName.ResetSettings, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.ResetSettings.png",
                pixelsPerUnit = 200f
            });
            _Textures.Add(SpriteName.NextSettings, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.NextSettings.png",
                pixelsPerUnit = 200f
            });
            _Textures.Add(SpriteName.PrevSettings, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.PrevSettings.png",
                pixelsPerUnit = 200f
            });
            // BloodSplat is the only entry at 250.
            _Textures.Add(SpriteName.BloodSplat, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.BloodSplat.png",
                pixelsPerUnit = 250f
            });
            // InformantArrow, ArsonistArrow and FireBurn use 100, while DecoyArrow below uses 150,
            // so arrows of equal pixel size do not come out the same size.
            _Textures.Add(SpriteName.InformantArrow, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.InformantArrow.png",
                pixelsPerUnit = 100f
            });
            _Textures.Add(SpriteName.ArsonistArrow, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Arsonist_Arrow.png",
                pixelsPerUnit = 100f
            });
            _Textures.Add(SpriteName.FireBurn, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Fire_Burn.png",
                pixelsPerUnit = 100f
            });
            _Textures.Add(SpriteName.DecoyArrow, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.DecoyArrow.png",
                pixelsPerUnit = 150f
            });
            // Impostor and Trickster variants of each decoy action are separate keys with separate
            // files, so each variant needs its own key and entry.
            _Textures.Add(SpriteName.DecoyImpostor, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Decoy_Impostor.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.DecoyTrickster, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Decoy_Trickster.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.DestroyDecoyImpostor, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Destroy_Decoy_Impostor.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.DestroyDecoyTrickster, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Destroy_Decoy_Trickster.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.SwapDecoyImpostor, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Swap_Decoy_Impostor.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.SwapDecoyTrickster, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Swap_Decoy_Trickster.png",
                pixelsPerUnit = 150f
            });
            // The two smoke frames are distinct keys; code that steps through them must name each
            // key, since nothing here groups them.
            _Textures.Add(SpriteName.DecoySmoke0, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Decoy_Smoke_0.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.DecoySmoke1, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.Decoy_Smoke_1.png",
                pixelsPerUnit = 150f
            });
            // ProgressBar and ProgressBarBack are separate entries with the same density.
            _Textures.Add(SpriteName.ProgressBar, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.ProgressBar.png",
                pixelsPerUnit = 150f
            });
            _Textures.Add(SpriteName.ProgressBarBack, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.ProgressBarBack.png",
                pixelsPerUnit = 150f
            });
            // LoversHeart uses the 400 marker density.
            _Textures.Add(SpriteName.LoversHeart, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.LoversHeart.png",
                pixelsPerUnit = 400f
            });
            // LoverToggleButton is the only entry at 175 and the last Add; once it returns, the
            // table holds every key added above.
            _Textures.Add(SpriteName.LoverToggleButton, new TextureInfo()
            {
                resourceName = "TownOfImpostors.Resources.LoverToggleButton.png",
                pixelsPerUnit = 175f
            });
        }
    }
}
