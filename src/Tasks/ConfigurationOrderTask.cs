using System.Collections.Generic;
using UnityEngine;
using TownOfImpostors.Shared;

namespace TownOfImpostors.Tasks
{
    public static class ConfigurationOrderTask
    {
        /// <summary>
        /// Starts out empty, so lookups made before SetTextureInformation runs find no entries
        /// rather than hitting a null field. Its indexer throws KeyNotFoundException for any
        /// Reponse value not added below, so TryGetValue is the safe way to read it.
        /// </summary>
        public static Dictionary<Reponse, ConfigInitializer> _Predicate = new Dictionary<Reponse, ConfigInitializer>();

        /// <summary>
        /// Describes one drawable entry, the resource to load and the scale to show it at.
        /// </summary>
        public class ConfigInitializer
        {
            /// <summary>
            /// Full embedded resource name, written as the default namespace, then the folder, then
            /// the file name, with dots between them. A file named Foo.png in the Resources folder
            /// becomes "TownOfImpostors.Resources.Foo.png". If the name does not match a resource
            /// in the assembly exactly, that image cannot be found.
            /// </summary>
            public string consumerInitializer;
            /// <summary>
            /// Display scale for this image. The value is stored as given, and no range is checked
            /// here. Most buttons use 150, while markers and settings buttons differ.
            /// </summary>
            public float instanceInitializer;
        }

        /// <summary>
        /// Rebuilds the whole image table from scratch. Readers that keep a reference to the old
        /// dictionary still see the old table. Only readers that read _Predicate again see the new
        /// one. If any Add below throws, _Predicate is left holding a partly filled table.
        /// </summary>
        public static void SetTextureInformation()
        {
            // A fresh dictionary is built on every call so that repeated calls start empty.
            // Without this line, a second call would throw ArgumentException on the first Add,
            // because that key is already present.
            _Predicate = new Dictionary<Reponse, ConfigInitializer>();
            // Every Reponse value may be added only once, because Dictionary.Add throws on a
            // duplicate key. A new button or marker therefore needs its own Reponse value and
            // exactly one Add here.
            _Predicate.Add(Reponse.DRAG_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Drag_Icon.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.DROP_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Drop_Icon.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.DISPOSE_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Dispose.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.REVIVE_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Revive.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.DISGUISE_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Disguise.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.UNVEIL_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Unveil.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.COLLECT_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Sample_DNA.png",
                instanceInitializer = 150f
            });
            // This entry and the arrow and fire entries use 100 instead of the usual 150.
            _Predicate.Add(Reponse.SHOOT_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Shoot.png",
                instanceInitializer = 100f
            });
            _Predicate.Add(Reponse.CAMS_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.AgentCams.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.RADAR_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.AgentRadar.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.VITALS_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.AgentVitals.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.LOGS_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.AgentLogs.png",
                instanceInitializer = 150f
            });
            // The Doctor's drag and drop use their own keys and images, separate from
            // DRAG_RESPONSE and DROP_RESPONSE.
            _Predicate.Add(Reponse.DRAG_RESPONSE_DOC, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.DoctorDrag.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.DROP_RESPONSE_DOC, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.DoctorDrop.png",
                instanceInitializer = 150f
            });
            // Track markers (footprint, bloodprint, oil droplet, lover heart) all use 400.
            _Predicate.Add(Reponse.TRACK_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Footprint.png",
                instanceInitializer = 400f
            });
            _Predicate.Add(Reponse.TRACK_RESPONSEB, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Bloodprint.png",
                instanceInitializer = 400f
            });
            _Predicate.Add(Reponse.DOUSEICO_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Douse.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.IGNITEICO_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Ignite.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.DOUSERESPONSE_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Oil_Droplet.png",
                instanceInitializer = 400f
            });
            // The five sample images each have their own key. Adding a sixth stage means adding a
            // new Reponse value and a new entry.
            _Predicate.Add(Reponse.SAMPLE_ZERO_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Sample_0.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.SAMPLE_ONE_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Sample_1.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.SAMPLE_TWO_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Sample_2.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.SAMPLE_THREE_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Sample_3.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.SAMPLE_FOUR_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Sample_4.png",
                instanceInitializer = 150f
            });
            // The reset, next and previous settings buttons share a scale of 200.
            _Predicate.Add(Reponse.RESET_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.ResetSettings.png",
                instanceInitializer = 200f
            });
            _Predicate.Add(Reponse.NEXT_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.NextSettings.png",
                instanceInitializer = 200f
            });
            _Predicate.Add(Reponse.PREV_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.PrevSettings.png",
                instanceInitializer = 200f
            });
            _Predicate.Add(Reponse.BLOOD_SPLAT_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.BloodSplat.png",
                instanceInitializer = 250f
            });
            _Predicate.Add(Reponse.INFORMANT_ARROW_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.InformantArrow.png",
                instanceInitializer = 100f
            });
            _Predicate.Add(Reponse.ARSONIST_ARROW_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Arsonist_Arrow.png",
                instanceInitializer = 100f
            });
            _Predicate.Add(Reponse.FIRE_BURN_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Fire_Burn.png",
                instanceInitializer = 100f
            });
            _Predicate.Add(Reponse.DECOY_ARROW_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.DecoyArrow.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.DECOY_IMPOSTOR_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Decoy_Impostor.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.DECOY_TRICKSTER_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Decoy_Trickster.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.DESTROY_DECOY_IMPOSTOR_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Destroy_Decoy_Impostor.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.DESTROY_DECOY_TRICKSTER_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Destroy_Decoy_Trickster.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.SWAP_DECOY_IMPOSTOR_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Swap_Decoy_Impostor.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.SWAP_DECOY_TRICKSTER_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Swap_Decoy_Trickster.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.ANIMATE_FIRE_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Decoy_Smoke_0.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.ANIMATE_SMOKE_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.Decoy_Smoke_1.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.PROGRESS_BAR_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.ProgressBar.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.PROGRESS_BAR_BACKGROUND_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.ProgressBarBack.png",
                instanceInitializer = 150f
            });
            _Predicate.Add(Reponse.TRACK_RESPONSE_LOVER, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.LoversHeart.png",
                instanceInitializer = 400f
            });
            _Predicate.Add(Reponse.LOVER_TOGGLE_RESPONSE, new ConfigInitializer()
            {
                consumerInitializer = "TownOfImpostors.Resources.LoverToggleButton.png",
                instanceInitializer = 175f
            });
        }
    }
}
