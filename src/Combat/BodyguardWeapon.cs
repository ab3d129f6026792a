/*
 * Defines the weapons bodyguards can be given, grouped into three fixed lists. Each entry pairs a
 * display name with a WeaponHash and a prop position and rotation. Callers pick a list and look a
 * weapon up by its display name with FindByName, which returns null rather than throwing when
 * nothing matches. The name a caller passes must therefore equal an entry's Name exactly.
 */
using System.Collections.Generic;
using GTA.Math;
using GTA;

namespace BodyguardMod.Combat
{
    /// <summary>
    /// One weapon a bodyguard can be equipped with, plus the position and
    /// rotation of its prop.
    /// </summary>
    public class BodyguardWeapon
    {
        /// <summary>
        /// Display name that FindByName compares with ==, which is exact and case-sensitive, so
        /// each list should hold a given name once.
        /// </summary>
        public string Name { get; set; }
        public WeaponHash Hash { get; set; }
        public Vector3 PropPosition { get; set; }
        public Vector3 PropRotation { get; set; }

        public BodyguardWeapon(string name, WeaponHash hash, Vector3 propPos, Vector3 propRot)
        {
            Name = name;
            Hash = hash;
            PropPosition = propPos;
            PropRotation = propRot;
        }
    }

    /// <summary>
    /// Every weapon the mod lets you choose from, split into three tiers:
    /// VehicleWeapons (up to SMG), RifleWeapons (up to Combat MG) and
    /// SniperWeapons.
    /// </summary>
    public static class WeaponCatalog
    {
        /// <summary>
        /// Pistols and SMGs; unlike the other two lists, every entry here has a zero prop position
        /// and rotation.
        /// </summary>
        public static readonly List<BodyguardWeapon> VehicleWeapons = new List<BodyguardWeapon>
        {
            new BodyguardWeapon("Pistol",         WeaponHash.Pistol,      Vector3.Zero, Vector3.Zero),
            new BodyguardWeapon("Combat Pistol",  WeaponHash.CombatPistol, Vector3.Zero, Vector3.Zero),
            new BodyguardWeapon("Heavy Pistol",   WeaponHash.HeavyPistol, Vector3.Zero, Vector3.Zero),
            new BodyguardWeapon("Micro SMG",      WeaponHash.MicroSMG,    Vector3.Zero, Vector3.Zero),
            new BodyguardWeapon("SMG",            WeaponHash.SMG,         Vector3.Zero, Vector3.Zero),
        };

        /// <summary>
        /// The five rifles share one prop position; Combat MG sits slightly further out at (0.16,
        /// -0.2, -0.22). All six share a rotation of (10, 0, 0).
        /// </summary>
        public static readonly List<BodyguardWeapon> RifleWeapons = new List<BodyguardWeapon>
        {
            new BodyguardWeapon("Assault Rifle",   WeaponHash.AssaultRifle,   new Vector3(0.13f, -0.18f, -0.2f), new Vector3(10.0f, 0.0f, 0.0f)),
            new BodyguardWeapon("Carbine Rifle",   WeaponHash.CarbineRifle,   new Vector3(0.13f, -0.18f, -0.2f), new Vector3(10.0f, 0.0f, 0.0f)),
            new BodyguardWeapon("Special Carbine", WeaponHash.SpecialCarbine, new Vector3(0.13f, -0.18f, -0.2f), new Vector3(10.0f, 0.0f, 0.0f)),
            new BodyguardWeapon("Advanced Rifle",  WeaponHash.AdvancedRifle,  new Vector3(0.13f, -0.18f, -0.2f), new Vector3(10.0f, 0.0f, 0.0f)),
            new BodyguardWeapon("Bullpup Rifle",   WeaponHash.BullpupRifle,   new Vector3(0.13f, -0.18f, -0.2f), new Vector3(10.0f, 0.0f, 0.0f)),
            new BodyguardWeapon("Combat MG",       WeaponHash.CombatMG,       new Vector3(0.16f, -0.2f, -0.22f), new Vector3(10.0f, 0.0f, 0.0f)),
        };

        /// <summary>
        /// Sniper entries differ only in the Y of their prop position (-0.28 to -0.32) and share a
        /// rotation of (8, 0, 0).
        /// </summary>
        public static readonly List<BodyguardWeapon> SniperWeapons = new List<BodyguardWeapon>
        {
            new BodyguardWeapon("Sniper Rifle",       WeaponHash.SniperRifle,     new Vector3(0.02f, -0.3f, -0.18f),  new Vector3(8.0f, 0.0f, 0.0f)),
            new BodyguardWeapon("Heavy Sniper",       WeaponHash.HeavySniper,     new Vector3(0.02f, -0.32f, -0.18f), new Vector3(8.0f, 0.0f, 0.0f)),
            new BodyguardWeapon("Heavy Sniper Mk II", WeaponHash.HeavySniperMk2,  new Vector3(0.02f, -0.32f, -0.18f), new Vector3(8.0f, 0.0f, 0.0f)),
            new BodyguardWeapon("Marksman Rifle",     WeaponHash.MarksmanRifle,   new Vector3(0.02f, -0.28f, -0.18f), new Vector3(8.0f, 0.0f, 0.0f)),
        };

        /// <summary>
        /// Linear scan of the given list. A null or empty name returns null before the loop, and a
        /// null list throws when the loop starts.
        /// </summary>
        public static BodyguardWeapon FindByName(List<BodyguardWeapon> list, string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (var w in list)
            {
                // The first entry with an equal name wins: "SMG" in VehicleWeapons returns the
                // fifth entry, while "smg" finds nothing.
                if (w.Name == name) return w;
            }
            // No match returns null, so callers must check the result before reading its Hash.
            return null;
        }
    }
}
