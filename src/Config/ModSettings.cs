/*
 * Holds the mod's user settings in memory and maps them to sections and keys of BodyGuard.ini
 * through ScriptHookVDotNet's ScriptSettings. The constructor loads the file once and fills every
 * property through Reload. Save copies every property back under the same section and key names
 * and then writes the file. Each read passes a default, so a missing key yields that default
 * instead of failing. Reload and Save must name the same keys, or a value saved under one name is
 * never read back.
 */
using System.Windows.Forms;
using GTA;

namespace BodyguardMod.Config
{
    /// <summary>
    /// Wraps BodyGuard.ini. Every read falls back to a default, so a
    /// missing key (or no ini at all) still gives working settings.
    /// </summary>
    public class ModSettings
    {
        /// <summary>
        /// Loaded once in the constructor; Reload and Save both work on this one object.
        /// </summary>
        private readonly ScriptSettings _settings;
        private const string IniName = "BodyGuard.ini";

        /// <summary>
        /// Setters are private, so callers can change only the outfit arrays' elements; Save
        /// persists those edits along with the loaded values.
        /// </summary>
        public Keys MenuKey { get; private set; }
        public Keys DragPedKey { get; private set; }
        public Keys AssassinateTargetKey { get; private set; }
        public bool MenuSounds { get; private set; }
        public bool EnableMpMapsOnStartup { get; private set; }

        public string Voice { get; private set; }
        public bool RagdollsOnPlayerBump { get; private set; }
        public bool RagdollsOnPlayerImpact { get; private set; }
        public bool DrivesReckless { get; private set; }
        public bool DriveAssist { get; private set; }
        public bool ClimbAssist { get; private set; }
        public bool SpawnNearPlayer { get; private set; }
        public bool FollowPlayerInOtherVehicle { get; private set; }
        public bool Assassination { get; private set; }
        public bool AngryBodyguard { get; private set; }
        public bool AngryBodyguardBox { get; private set; }
        public bool DragPed { get; private set; }
        public bool ShowStats { get; private set; }

        /// <summary>
        /// Twelve slots, indexed 0 to 11, matching the Drawable_i and Texture_i keys; a slot with
        /// no key reads as 0.
        /// </summary>
        public int[] OutfitDrawables { get; private set; } = new int[12];
        public int[] OutfitTextures { get; private set; } = new int[12];
        public int VehicleWeaponTint { get; private set; }
        public int RifleWeaponTint { get; private set; }
        public int SniperWeaponTint { get; private set; }

        public ModSettings()
        {
            _settings = ScriptSettings.Load(IniName);
            // Reload runs here so that every property holds an ini value or its default before any
            // caller reads it.
            Reload();
        }

        /// <summary>
        /// Reads from the in-memory _settings object; no new Load happens here.
        /// </summary>
        public void Reload()
        {
            // Without a MenuKey entry the menu key is F11.
            MenuKey = _settings.GetValue("Settings", "MenuKey", Keys.F11);
            DragPedKey = _settings.GetValue("Settings", "DragPedKey", Keys.O);
            // The key string AssasinateTargetKey is spelled the same way here and in Save, and
            // must stay identical to the key the ini holds.
            AssassinateTargetKey = _settings.GetValue("Settings", "AssasinateTargetKey", Keys.ShiftKey);
            MenuSounds = _settings.GetValue("Misc", "MenuSounds", true);
            EnableMpMapsOnStartup = _settings.GetValue("Misc", "EnableMPMapsOnStartUp", false);

            Voice = _settings.GetValue("BodyguardSettings", "Voice", string.Empty);
            RagdollsOnPlayerBump = _settings.GetValue("BodyguardSettings", "RagdollsOnPlayerBump", true);
            RagdollsOnPlayerImpact = _settings.GetValue("BodyguardSettings", "RagdollsOnPlayerImpact", true);
            DrivesReckless = _settings.GetValue("BodyguardSettings", "DrivesReckless", false);
            DriveAssist = _settings.GetValue("BodyguardSettings", "DriveAssist", false);
            ClimbAssist = _settings.GetValue("BodyguardSettings", "ClimbAssist", false);
            SpawnNearPlayer = _settings.GetValue("BodyguardSettings", "SpawnNearPlayer", true);
            FollowPlayerInOtherVehicle = _settings.GetValue("BodyguardSettings", "FollowPlayerInOtherVehicle", true);
            Assassination = _settings.GetValue("BodyguardSettings", "Assasination", false);
            AngryBodyguard = _settings.GetValue("BodyguardSettings", "AngryBodyguard", false);
            AngryBodyguardBox = _settings.GetValue("BodyguardSettings", "AngryBodyguardBox", false);
            DragPed = _settings.GetValue("BodyguardSettings", "DragPed", false);
            ShowStats = _settings.GetValue("BodyguardSettings", "ShowStats", true);

            VehicleWeaponTint = _settings.GetValue("WeaponTints", "VehicleWeaponTint", 0);
            RifleWeaponTint = _settings.GetValue("WeaponTints", "RifleWeaponTint", 0);
            SniperWeaponTint = _settings.GetValue("WeaponTints", "SniperWeaponTint", 0);

            // Fills the existing arrays in place, so an array a caller already holds sees the
            // reloaded values; for example, i = 3 reads Drawable_3 and Texture_3.
            for (int i = 0; i < 12; i++)
            {
                OutfitDrawables[i] = _settings.GetValue("Outfit", $"Drawable_{i}", 0);
                OutfitTextures[i] = _settings.GetValue("Outfit", $"Texture_{i}", 0);
            }
        }

        /// <summary>
        /// Writes every property under the key names Reload reads, so a later Reload returns the
        /// same values.
        /// </summary>
        public void Save()
        {
            _settings.SetValue("Settings", "MenuKey", MenuKey);
            _settings.SetValue("Settings", "DragPedKey", DragPedKey);
            _settings.SetValue("Settings", "AssasinateTargetKey", AssassinateTargetKey);
            _settings.SetValue("Misc", "MenuSounds", MenuSounds);
            _settings.SetValue("Misc", "EnableMPMapsOnStartUp", EnableMpMapsOnStartup);

            _settings.SetValue("BodyguardSettings", "Voice", Voice);
            _settings.SetValue("BodyguardSettings", "RagdollsOnPlayerBump", RagdollsOnPlayerBump);
            _settings.SetValue("BodyguardSettings", "RagdollsOnPlayerImpact", RagdollsOnPlayerImpact);
            _settings.SetValue("BodyguardSettings", "DrivesReckless", DrivesReckless);
            _settings.SetValue("BodyguardSettings", "DriveAssist", DriveAssist);
            _settings.SetValue("BodyguardSettings", "ClimbAssist", ClimbAssist);
            _settings.SetValue("BodyguardSettings", "SpawnNearPlayer", SpawnNearPlayer);
            _settings.SetValue("BodyguardSettings", "FollowPlayerInOtherVehicle", FollowPlayerInOtherVehicle);
            _settings.SetValue("BodyguardSettings", "Assasination", Assassination);
            _settings.SetValue("BodyguardSettings", "AngryBodyguard", AngryBodyguard);
            _settings.SetValue("BodyguardSettings", "AngryBodyguardBox", AngryBodyguardBox);
            _settings.SetValue("BodyguardSettings", "DragPed", DragPed);
            _settings.SetValue("BodyguardSettings", "ShowStats", ShowStats);

            _settings.SetValue("WeaponTints", "VehicleWeaponTint", VehicleWeaponTint);
            _settings.SetValue("WeaponTints", "RifleWeaponTint", RifleWeaponTint);
            _settings.SetValue("WeaponTints", "SniperWeaponTint", SniperWeaponTint);

            // Writes all twelve outfit slots, so the ini ends up with Drawable_0 to Drawable_11
            // and Texture_0 to Texture_11.
            for (int i = 0; i < 12; i++)
            {
                _settings.SetValue("Outfit", $"Drawable_{i}", OutfitDrawables[i]);
                _settings.SetValue("Outfit", $"Texture_{i}", OutfitTextures[i]);
            }

            // Only this call writes the file. The SetValue calls above change the in-memory
            // settings only, so returning before this point would lose them.
            _settings.Save();
        }
    }
}
