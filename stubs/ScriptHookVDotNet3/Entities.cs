// Stand-in for ScriptHookVDotNet v3's entities (GTA.Entity, Ped, Vehicle, Prop, Blip and what they
// hold). No AI and no rendering: each entity keeps the state that the mod sets and reads back.
using System;
using System.Collections.Generic;
using GTA.Math;
using GTA.Native;

namespace GTA
{
    public enum WeaponHash : uint
    {
        Pistol = 1, CombatPistol, HeavyPistol, MicroSMG, SMG,
        AssaultRifle, CarbineRifle, SpecialCarbine, AdvancedRifle, BullpupRifle, CombatMG,
        SniperRifle, HeavySniper, HeavySniperMk2, MarksmanRifle,
    }

    public enum PedHash : uint { FreemodeMale01 = 1 }

    public enum BlipSprite { Standard }

    public enum BlipColor { Blue }

    public struct Model
    {
        private static readonly HashSet<int> Loaded = new HashSet<int>();

        public Model(int hash) { Hash = hash; }

        public Model(PedHash hash) : this((int)hash) { }

        public int Hash { get; }

        public bool IsLoaded => Loaded.Contains(Hash);

        /// <summary>
        /// The model counts as loaded at once and true is always returned, with the timeout
        /// ignored; ScriptHookVDotNet asks the game to load the model and waits up to the timeout,
        /// returning false if it is still not loaded.
        /// </summary>
        public bool Request(int timeout)
        {
            Loaded.Add(Hash);
            return true;
        }

        internal static void Reset() => Loaded.Clear();
    }

    public struct RelationshipGroup
    {
        internal RelationshipGroup(int hash) { Hash = hash; }

        internal int Hash { get; }
    }

    public abstract class Entity
    {
        internal Entity(int handle, Vector3 position)
        {
            Handle = handle;
            Position = position;
        }

        internal int Handle { get; }
        public Vector3 Position { get; set; }
        public float Heading { get; set; }
        public bool IsPersistent { get; set; }
        internal bool Deleted;

        /// <summary>Heading 0 faces +Y; headings turn anticlockwise.</summary>
        public Vector3 ForwardVector
        {
            get
            {
                // Built from Heading alone with Z fixed at 0, unlike ScriptHookVDotNet, which
                // reads the entity's matrix and so reflects pitch and roll; heading 90 gives (-1,
                // 0, 0).
                double radians = Heading * System.Math.PI / 180.0;
                return new Vector3((float)-System.Math.Sin(radians), (float)System.Math.Cos(radians), 0f);
            }
        }

        public bool Exists() => !Deleted;

        /// <summary>
        /// Only IsPersistent is cleared, whereas ScriptHookVDotNet hands the entity back to the
        /// game for cleanup; here it stays in the world until Delete.
        /// </summary>
        public void MarkAsNoLongerNeeded() => IsPersistent = false;

        public virtual void Delete()
        {
            Deleted = true;
            World.Entities.Remove(this);
        }

        public static bool operator ==(Entity a, Entity b) =>
            ReferenceEquals(a, null) ? ReferenceEquals(b, null) : !ReferenceEquals(b, null) && a.Handle == b.Handle;

        public static bool operator !=(Entity a, Entity b) => !(a == b);

        public override bool Equals(object obj) => obj is Entity other && other.Handle == Handle;

        public override int GetHashCode() => Handle;
    }

    public sealed class Ped : Entity
    {
        internal Ped(int handle, Model model, Vector3 position) : base(handle, position)
        {
            Model = model;
            Weapons = new WeaponCollection();
            Task = new TaskInvoker(this);
        }

        public Model Model { get; }
        public int Health { get; set; } = 200;
        public int MaxHealth { get; set; } = 200;
        public int Armor { get; set; }
        public bool IsDead => Health <= 0;
        public bool IsRagdoll { get; internal set; }
        public bool IsInWater { get; internal set; }
        public bool CanRagdoll { get; set; }
        public bool BlockPermanentEvents { get; set; }
        public bool DropsEquippedWeaponOnDeath { get; set; }
        public RelationshipGroup RelationshipGroup { get; set; }
        public WeaponCollection Weapons { get; }
        public TaskInvoker Task { get; }
        public Vehicle CurrentVehicle { get; internal set; }

        public bool IsInVehicle() => CurrentVehicle != null;

        internal readonly int[] Drawables = new int[12];
        internal readonly int[] Textures = new int[12];
        internal string LastTask;
        internal string Scenario;
        internal Ped Killer;
        internal Ped CombatTarget;
        internal bool IsShooting;
        internal int Group;

        public override void Delete()
        {
            LeaveVehicle();
            base.Delete();
        }

        internal void LeaveVehicle()
        {
            CurrentVehicle?.Seats.Remove(CurrentVehicle.SeatOf(this));
            CurrentVehicle = null;
        }
    }

    public sealed class Vehicle : Entity
    {
        internal Vehicle(int handle, Vector3 position, int passengerSeats) : base(handle, position)
        {
            PassengerSeats = passengerSeats;
        }

        public float Speed { get; internal set; }

        public Ped Driver => Seats.TryGetValue(-1, out Ped driver) ? driver : null;

        internal readonly int PassengerSeats;
        internal readonly SortedDictionary<int, Ped> Seats = new SortedDictionary<int, Ped>();
        internal bool IsStuck;

        internal int SeatOf(Ped ped)
        {
            foreach (var seat in Seats)
                if (seat.Value == ped) return seat.Key;
            return -2;
        }
    }

    public sealed class Prop : Entity
    {
        internal Prop(int handle, Vector3 position, Model model) : base(handle, position)
        {
            Model = model;
        }

        public Model Model { get; }
    }

    public sealed class Blip
    {
        internal Blip(int handle, Vector3 position)
        {
            Handle = handle;
            Position = position;
        }

        internal int Handle { get; }
        internal Vector3 Position { get; }
        public BlipSprite Sprite { get; set; }
        public BlipColor Color { get; set; }
        public string Name { get; set; }
        public bool IsShortRange { get; set; }

        public bool Exists() => World.Blips.Contains(this);

        public void Delete() => World.Blips.Remove(this);
    }

    public sealed class WeaponCollection
    {
        /// <summary>The weapons carried, each with its tint, in the order given.</summary>
        internal readonly Dictionary<WeaponHash, int> Tints = new Dictionary<WeaponHash, int>();
        internal WeaponHash? Current;

        public void Give(WeaponHash hash, int ammo, bool equipNow, bool isAmmoLoaded)
        {
            if (!Tints.ContainsKey(hash)) Tints[hash] = 0;
            if (equipNow) Current = hash;
        }

        public void RemoveAll()
        {
            Tints.Clear();
            Current = null;
        }
    }

    public sealed class TaskInvoker
    {
        private readonly Ped _ped;

        internal TaskInvoker(Ped ped) { _ped = ped; }

        public void ClearAll()
        {
            _ped.LastTask = null;
            _ped.CombatTarget = null;
        }

        public void TurnTo(Entity target, int duration = -1) =>
            Function.Call(Hash.TASK_TURN_PED_TO_FACE_ENTITY, _ped, target, duration);
    }
}
