using System;
using System.IO;
using GTA.UI;
using Newtonsoft.Json;

namespace BodyguardMod.Data
{
    public class BodyguardSaveData
    {
        // 保鏢基本狀態
        public bool DoesBodyguardExist { get; set; } = false;
        public int BodyguardRank { get; set; } = 0;
        public string BodyguardName { get; set; } = null;
        public uint BodyguardModelHash { get; set; } = 0;
        public long DeadTime { get; set; } = 0;

        // 裝備字串存檔
        public string VehicleWeaponName { get; set; } = null;
        public string RifleWeaponName { get; set; } = null;
        public string SniperWeaponName { get; set; } = null;

        // 武器熟練度與進階屬性
        public int VehicleWeaponAccuracy { get; set; } = 0;
        public int RifleWeaponAccuracy { get; set; } = 0;
        public int SniperWeaponAccuracy { get; set; } = 0;
        public int ShootRate { get; set; } = 0;
        public float FightProficiency { get; set; } = 0f;
        public int CombatRange { get; set; } = 2;
        public int CombatAbility { get; set; } = 2;
        public float DriverAbility { get; set; } = 0f;
        public float DriverRaceModifier { get; set; } = 0f;
        public int KnockOffVehicleType { get; set; } = 0;

        // 生命與防禦
        public int Health { get; set; } = 0;
        public int Armour { get; set; } = 0;
        public bool BulletRagdoll { get; set; } = true;

        // 擊殺數據
        public int TotalKillCount { get; set; } = 0;
        public int CombatKillCount { get; set; } = 0;

        // 裝扮與特權
        public int Apartment { get; set; } = -1;
        public int[] OutfitDrawables { get; set; } = new int[12];
        public int[] OutfitTextures { get; set; } = new int[12];
        public int VehicleWeaponTint { get; set; } = 0;
        public int RifleWeaponTint { get; set; } = 0;
        public int SniperWeaponTint { get; set; } = 0;
    }

    public class SaveDataRoot
    {
        [JsonProperty("Data")]
        public BodyguardSaveData Data { get; set; } = new BodyguardSaveData();
    }

    public static class SaveManager
    {
        /// <summary>
        /// Relative path, so it resolves against the process's current directory, not against this
        /// assembly's location.
        /// </summary>
        private static readonly string FolderPath = Path.Combine("scripts", "BodyGuard");
        private static readonly string FilePath = Path.Combine(FolderPath, "data.json");

        /// <summary>
        /// Never throws: it creates the folder if needed and writes a default file on first run,
        /// and it returns a fresh default root when the file is unreadable or malformed, without
        /// telling the player.
        /// </summary>
        public static SaveDataRoot Load()
        {
            try
            {
                if (!Directory.Exists(FolderPath)) Directory.CreateDirectory(FolderPath);

                if (!File.Exists(FilePath))
                {
                    SaveDataRoot defaultData = new SaveDataRoot();
                    // Save catches its own errors, so a failed first write still returns the
                    // defaults in memory.
                    Save(defaultData);
                    return defaultData;
                }

                string json = File.ReadAllText(FilePath);
                var root = JsonConvert.DeserializeObject<SaveDataRoot>(json);
                // Json.NET yields null for an empty file or a literal null, and keys missing from
                // the file keep the initializer defaults in the classes above.
                return root ?? new SaveDataRoot();
            }
            catch
            {
                // A corrupt file stays on disk untouched until the next Save overwrites it with
                // whatever state is then passed in.
                return new SaveDataRoot();
            }
        }

        /// <summary>
        /// Rewrites the whole file as indented JSON on each call, and a null root is written as
        /// null, which Load turns back into defaults.
        /// </summary>
        public static void Save(SaveDataRoot root)
        {
            try
            {
                if (!Directory.Exists(FolderPath)) Directory.CreateDirectory(FolderPath);

                string json = JsonConvert.SerializeObject(root, Formatting.Indented);
                // A failed write leaves the previous file, and the player is told.
                File.WriteAllText(FilePath, json);
            }
            catch (Exception ex)
            {
                // The ~r~ prefix is a game text-format code; the game is not stopped, so unsaved
                // changes stay only in memory.
                Notification.Show("~r~Bodyguard save failed: " + ex.Message);
            }
        }
    }
}
