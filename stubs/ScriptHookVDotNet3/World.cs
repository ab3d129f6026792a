// Stand-in for ScriptHookVDotNet v3's GTA.World: a small world of entities with handles.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public static class World
    {
        internal static readonly List<Entity> Entities = new List<Entity>();
        internal static readonly List<Blip> Blips = new List<Blip>();
        /// <summary>
        /// One counter numbers peds, vehicles, props and blips alike, so no two share a handle;
        /// Reset restarts it at 1, which the player's ped then takes.
        /// </summary>
        private static int _nextHandle = 1;

        public static Ped CreatePed(Model model, Vector3 position) => Add(new Ped(_nextHandle++, model, position));

        /// <summary>The living and dead peds within the radius of the given one, nearest first.</summary>
        public static Ped[] GetNearbyPeds(Ped ped, float radius) =>
            Nearby<Ped>(ped.Position, radius).Where(p => p != ped).ToArray();

        public static Prop[] GetNearbyProps(Vector3 position, float radius) => Nearby<Prop>(position, radius).ToArray();

        public static Vehicle GetClosestVehicle(Vector3 position, float radius) =>
            Nearby<Vehicle>(position, radius).FirstOrDefault();

        public static Blip CreateBlip(Vector3 position)
        {
            var blip = new Blip(_nextHandle++, position);
            Blips.Add(blip);
            Console.WriteLine("[created] blip " + blip.Handle);
            return blip;
        }

        private static IEnumerable<T> Nearby<T>(Vector3 position, float radius) where T : Entity =>
            Entities.OfType<T>().Where(e => Vector3.Distance(e.Position, position) <= radius)
                .OrderBy(e => Vector3.Distance(e.Position, position));

        internal static Vehicle CreateVehicle(Vector3 position, int passengerSeats) =>
            Add(new Vehicle(_nextHandle++, position, passengerSeats));

        internal static Prop CreateProp(Vector3 position, float heading, Model model) =>
            Add(new Prop(_nextHandle++, position, model) { Heading = heading });

        internal static Entity Find(int handle) => Entities.FirstOrDefault(e => e.Handle == handle);

        private static T Add<T>(T entity) where T : Entity
        {
            Entities.Add(entity);
            Console.WriteLine("[created] " + entity.GetType().Name.ToLowerInvariant() + " " + entity.Handle);
            return entity;
        }

        /// <summary>Empties the world and the game's state, then puts the player's ped at (0, 0, 0), heading 0.</summary>
        internal static void Reset()
        {
            Entities.Clear();
            Blips.Clear();
            _nextHandle = 1;
            Vector3.Random = new Random(0);
            Model.Reset();
            Native.Function.Reset();
            Game.Reset();
            Ped player = CreatePed(new Model(PedHash.FreemodeMale01), Vector3.Zero);
            player.RelationshipGroup = new RelationshipGroup(1);
            player.Group = 1;
            Game.Player = new Player(player);
        }
    }
}
