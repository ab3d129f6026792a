using System;
using GTA.Math;

namespace BodyguardMod.Apartments
{
    /// <summary>
    /// Information about a single apartment location the player can assign.
    /// </summary>
    public class ApartmentInfo
    {
        /// <summary>Human-readable display name shown on map blip and notifications.</summary>
        public string Name { get; set; }

        /// <summary>
        /// Position outside the building door.
        /// </summary>
        public Vector3 EntrancePosition { get; set; }

        /// <summary>Heading at the entrance.</summary>
        public float EntranceHeading { get; set; }

        /// <summary>
        /// The interior coordinates used to teleport the bodyguard
        /// inside after the fade-out.
        /// </summary>
        public Vector3 InteriorPosition { get; set; }

        /// <summary>Interior heading (direction they face inside).</summary>
        public float InteriorHeading { get; set; }

        /// <summary>Which apartment tier this is.</summary>
        public ApartmentType Type { get; set; }
    }

    /// <summary>
    /// Catalogue of the apartments the player can choose from.
    /// </summary>
    public static class ApartmentCatalog
    {
        /// <summary>
        /// The array index of each entry is its id, as saved and restored through GetById and
        /// GetId; reordering or inserting entries changes which apartment a saved id points to.
        /// </summary>
        public static readonly ApartmentInfo[] All = new[]
        {
            // ── LOW-END ────────────────────────────────────────────────────
            new ApartmentInfo
            {
                Name              = "Rockford Hills Apartment Building",
                EntrancePosition  = new Vector3(-141f,  -618f,   168f),
                EntranceHeading   = 248f,
                InteriorPosition  = new Vector3(-148f,  -601f,    22f),
                InteriorHeading   = 68f,
                Type              = ApartmentType.LowEnd,
            },
            new ApartmentInfo
            {
                Name              = "Alta Street Apartment",
                EntrancePosition  = new Vector3(  -27f,  -584f,    88f),
                EntranceHeading   = 160f,
                InteriorPosition  = new Vector3( -31f,  -584f,    88f),
                InteriorHeading   = 70f,
                Type              = ApartmentType.LowEnd,
            },
            new ApartmentInfo
            {
                Name              = "Eclipse Towers Apt 3",
                EntrancePosition  = new Vector3( -786f,   315f,   217f),
                EntranceHeading   = 175f,
                InteriorPosition  = new Vector3( -789f,   309f,   217f),
                InteriorHeading   = 88f,
                Type              = ApartmentType.LowEnd,
            },

            // ── MEDIUM-END ─────────────────────────────────────────────────
            new ApartmentInfo
            {
                Name              = "Del Perro Beach Apartment",
                EntrancePosition  = new Vector3(-1474f, -1101f,     7f),
                EntranceHeading   = 120f,
                InteriorPosition  = new Vector3(-1479f, -1091f,     7f),
                InteriorHeading   = 340f,
                Type              = ApartmentType.MediumEnd,
            },
            new ApartmentInfo
            {
                Name              = "Vespucci Beach Apt",
                EntrancePosition  = new Vector3(-1150f,  -473f,    34f),
                EntranceHeading   = 155f,
                InteriorPosition  = new Vector3(-1150f,  -479f,    34f),
                InteriorHeading   = 342f,
                Type              = ApartmentType.MediumEnd,
            },
            new ApartmentInfo
            {
                Name              = "South Rockford Apartment",
                EntrancePosition  = new Vector3( -245f,   511f,   130f),
                EntranceHeading   = 70f,
                InteriorPosition  = new Vector3( -248f,   504f,   130f),
                InteriorHeading   = 250f,
                Type              = ApartmentType.MediumEnd,
            },

            // ── STILT HOUSE ────────────────────────────────────────────────
            new ApartmentInfo
            {
                Name              = "Stilt House",
                EntrancePosition  = new Vector3(-3003f,   100f,      2.5f),
                EntranceHeading   = 315f,
                InteriorPosition  = new Vector3(-3002f,   100f,      3f),
                InteriorHeading   = 90f,
                Type              = ApartmentType.StiltHouse,
            },
        };

        /// <summary>The canonical "no apartment" sentinel.</summary>
        public static readonly ApartmentInfo NONE = new ApartmentInfo
        {
            Name              = "None",
            EntrancePosition  = Vector3.Zero,
            InteriorPosition  = Vector3.Zero,
            Type              = ApartmentType.None,
        };

        /// <summary>
        /// Returns the apartment at the given catalogue index, or NONE.
        /// </summary>
        public static ApartmentInfo GetById(int id)
        {
            // Any id below 0 or at or past the array length yields NONE.
            return id >= 0 && id < All.Length ? All[id] : NONE;
        }

        public static int Count => All.Length;

        /// <summary>Returns the catalogue index of a given ApartmentInfo (−1 if not found).</summary>
        public static int GetId(ApartmentInfo info)
        {
            // Matches by Name, not by reference, so names in All must be unique; the first entry
            // with an equal name wins.
            for (int i = 0; i < All.Length; i++)
                if (All[i].Name == info.Name) return i;
            return -1;
        }
    }
}
