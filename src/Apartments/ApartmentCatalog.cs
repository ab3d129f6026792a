using System.Collections.Generic;
using GTA;
using GTA.Math;

namespace BodyguardMod.Apartments
{
    /// <summary>
    /// One apartment: its entrance, its interior and the spots used for
    /// cooking, showering and the sofa.
    /// </summary>
    public class ApartmentInfo
    {
        public string Name { get; set; }
        public ApartmentType Type { get; set; }
        public Vector3 EntrancePosition { get; set; }
        public float EntranceHeading { get; set; }
        public Vector3 InteriorPosition { get; set; }
        public float InteriorHeading { get; set; }
        public int InteriorId { get; set; }
        public string InteriorIpl { get; set; }
        public Vector3 CookingPosition { get; set; }
        public float CookingHeading { get; set; }
        public Vector3 ShowerPosition { get; set; }
        public float ShowerHeading { get; set; }
        public Vector3 SofaPosition { get; set; }
        public float SofaHeading { get; set; }

        /// <summary>
        /// For entries written with an object initializer; what they leave out stays at its
        /// default.
        /// </summary>
        public ApartmentInfo()
        {
        }

        public ApartmentInfo(string name, ApartmentType type,
            Vector3 entrancePosition, float entranceHeading,
            Vector3 interiorPosition, float interiorHeading, int interiorId, string interiorIpl,
            Vector3 cookingPos, float cookingHeading,
            Vector3 showerPos, float showerHeading,
            Vector3 sofaPos, float sofaHeading)
        {
            Name = name;
            Type = type;
            EntrancePosition = entrancePosition;
            EntranceHeading = entranceHeading;
            InteriorPosition = interiorPosition;
            InteriorHeading = interiorHeading;
            InteriorId = interiorId;
            InteriorIpl = interiorIpl;
            CookingPosition = cookingPos;
            CookingHeading = cookingHeading;
            ShowerPosition = showerPos;
            ShowerHeading = showerHeading;
            SofaPosition = sofaPos;
            SofaHeading = sofaHeading;
        }
    }

    /// <summary>
    /// Lists which apartments can be used and gives each one a flat id across all tiers.
    /// </summary>
    public static class ApartmentCatalog
    {
        /// <summary>
        /// Returns the apartment list for the given type, or an empty list
        /// for any other type.
        /// </summary>
        public static List<ApartmentInfo> GetByType(ApartmentType type)
        {
            switch (type)
            {
                case ApartmentType.LowEnd:
                    return LowEnd;
                case ApartmentType.MediumEnd:
                    return MediumEnd;
                case ApartmentType.StiltHouse:
                    return StiltHouse;
                default:
                    // Any other type gets a fresh empty list, so adding to the result never
                    // changes the catalog. The three listed types return the shared catalog lists
                    // themselves.
                    return new List<ApartmentInfo>();
            }
        }

        /// <summary>
        /// Looks up an apartment by its id, which is its 0-based index in
        /// LowEnd, MediumEnd and StiltHouse taken together in that order.
        /// Returns NONE if out of range.
        /// </summary>
        public static ApartmentInfo GetById(int id)
        {
            // The combined list is rebuilt on each call. Ids depend on the order LowEnd,
            // MediumEnd, StiltHouse, so adding an entry to an earlier list shifts every later id.
            var all = new List<ApartmentInfo>();
            all.AddRange(LowEnd);
            all.AddRange(MediumEnd);
            all.AddRange(StiltHouse);
            // A negative id or one at or past the total count returns NONE rather than throwing.
            return id >= 0 && id < all.Count ? all[id] : NONE;
        }

        /// <summary>
        /// Inverse of GetById - the flat, global id of an apartment, or -1
        /// if it is not listed.
        /// </summary>
        public static int GetId(ApartmentInfo info)
        {
            // This must concatenate in the same order as GetById, or the two stop being inverses.
            var all = new List<ApartmentInfo>();
            all.AddRange(LowEnd);
            all.AddRange(MediumEnd);
            all.AddRange(StiltHouse);
            // Matches by Name, not by reference, so names in the lists must be unique; the first
            // entry with an equal name wins.
            return all.FindIndex(a => a.Name == info.Name);
        }

        /// <summary>The canonical "no apartment" sentinel.</summary>
        public static readonly ApartmentInfo NONE = new ApartmentInfo
        {
            Name              = "None",
            EntrancePosition  = Vector3.Zero,
            InteriorPosition  = Vector3.Zero,
            Type              = ApartmentType.None,
        };

        /// <summary>
        /// These lists are public and mutable. Changing their contents changes GetById and GetId
        /// results for every caller.
        /// </summary>
        public static readonly List<ApartmentInfo> LowEnd = new List<ApartmentInfo>
        {
            new ApartmentInfo("Modern Hotel Room", ApartmentType.LowEnd,
                new Vector3(-292.6f, -806.8f, 75f), 0f,
                new Vector3(-292.6024f, -806.8562f, 85.2106f), 0f, 0, string.Empty,
                new Vector3(-292.6024f, -806.8562f, 85.2106f), 90f,
                new Vector3(-292.6024f, -806.8562f, 85.2106f), 180f,
                new Vector3(-292.6024f, -806.8562f, 85.2106f), 270f),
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
        };

        public static readonly List<ApartmentInfo> MediumEnd = new List<ApartmentInfo>
        {
            new ApartmentInfo("Modern Casual Apartment", ApartmentType.MediumEnd,
                new Vector3(-1455f, -565.4f, 70f), 0f,
                new Vector3(-1454.995f, -565.4589f, 79.3939f), 0f, 0, string.Empty,
                new Vector3(-1454.995f, -565.4589f, 79.3939f), 90f,
                new Vector3(-1454.995f, -565.4589f, 79.3939f), 180f,
                new Vector3(-1454.995f, -565.4589f, 79.3939f), 270f),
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
        };

        public static readonly List<ApartmentInfo> StiltHouse = new List<ApartmentInfo>
        {
            new ApartmentInfo("Lago Zancudo Stilt", ApartmentType.StiltHouse,
                new Vector3(-1976.27f, -1011.85f, 7f), 36f,
                new Vector3(-1976.27f, -1011.85f, 8.3f), 36f, 0, string.Empty,
                new Vector3(-1978f, -1014f, 8.3f), 180f,
                new Vector3(-1974f, -1009f, 8.3f), 90f,
                new Vector3(-1976f, -1011f, 8.3f), 0f),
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
    }
}
