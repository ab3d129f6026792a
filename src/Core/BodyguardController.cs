using System;
using GTA;
using GTA.Math;
using GTA.Native;
using BodyguardMod.Data;
using BodyguardMod.Combat;
using BodyguardMod.Config;
using BodyguardMod.Outfits;

namespace BodyguardMod.Core
{
    public class BodyguardController
    {
        public Ped Bodyguard { get; private set; }
        /// <summary>
        /// A dead ped counts as absent, so Spawn, ApplyWeapons and the other guarded methods treat
        /// a dead bodyguard the same as none at all.
        /// </summary>
        public bool Exists => Bodyguard != null && Bodyguard.Exists() && !Bodyguard.IsDead;
        public BodyguardSaveData Data { get; private set; }
        public ModSettings Settings { get; private set; }

        public event EventHandler BodyguardSpawnEvent;

        // Weapon instances
        public BodyguardWeapon VehicleWeapon { get; private set; }
        public BodyguardWeapon RifleWeapon { get; private set; }
        public BodyguardWeapon SniperWeapon { get; private set; }

        // Props
        private Prop _rifleProp;
        private Prop _sniperProp;

        // State
        private int _followTimer = 0;
        private const int FollowInterval = 500; // ms between follow ticks
        private int _vehicleFollowTimer = 0;
        private const int VehicleFollowInterval = 1000; // ms between vehicle follow ticks
        public bool DragPedActive { get; set; }
        public bool AssassinationModeActive { get; set; }
        private bool _inCombatMode = false;

        public BodyguardController(BodyguardSaveData data, ModSettings settings)
        {
            Data = data;
            Settings = settings;
            // Both modes start as the ini sets them, as the menu's checkboxes show them.
            DragPedActive = settings.DragPed;
            AssassinationModeActive = settings.Assassination;
            LoadSelectedWeapons();
        }

        /// <summary>
        /// Load selected weapons from save data (or use defaults).
        /// </summary>
        private void LoadSelectedWeapons()
        {
            // A saved weapon name that is missing from the catalog falls back to the first entry
            // of that category, so the three weapon properties are never null after construction.
            VehicleWeapon = WeaponCatalog.FindByName(WeaponCatalog.VehicleWeapons, Data.VehicleWeaponName) ?? WeaponCatalog.VehicleWeapons[0];
            RifleWeapon = WeaponCatalog.FindByName(WeaponCatalog.RifleWeapons, Data.RifleWeaponName) ?? WeaponCatalog.RifleWeapons[0];
            SniperWeapon = WeaponCatalog.FindByName(WeaponCatalog.SniperWeapons, Data.SniperWeaponName) ?? WeaponCatalog.SniperWeapons[0];
        }

        /// <summary>
        /// Spawn a new bodyguard ped near the player.
        /// </summary>
        public void Spawn(Ped player)
        {
            // Only a living bodyguard blocks spawning; once the current one is dead, his body is
            // released to the game and a new one is created.
            if (Exists) return;
            Bodyguard?.MarkAsNoLongerNeeded();

            // A model hash of zero means no model has been saved yet, so the default freemode male
            // model is used.
            Model bodyguardModel = Data.BodyguardModelHash != 0
                ? new Model((int)Data.BodyguardModelHash)
                : new Model(PedHash.FreemodeMale01);

            if (!bodyguardModel.IsLoaded)
                bodyguardModel.Request(1000);

            Vector3 spawnPos = Settings.SpawnNearPlayer
                ? player.Position.Around(2.5f)
                : player.Position + player.ForwardVector * 3.0f;

            Bodyguard = World.CreatePed(bodyguardModel, spawnPos);
            // If creation fails, the method returns before the save data is touched, so
            // DoesBodyguardExist keeps its previous value.
            if (Bodyguard == null || !Bodyguard.Exists()) return;

            // Order matters here: ConfigurePedDefaults sets CanRagdoll to true, and
            // ApplyRagdollSettings runs last so that the configured ragdoll value replaces it.
            ConfigurePedDefaults();
            ApplyOutfit();
            ApplyHealthAndArmour();
            ApplyWeapons();
            ApplyCombatAttributes();
            ApplyRagdollSettings();

            Bodyguard.RelationshipGroup = player.RelationshipGroup;
            Function.Call(Hash.SET_PED_AS_GROUP_MEMBER, Bodyguard, Function.Call<int>(Hash.GET_PED_GROUP_INDEX, player));

            // Follow player
            Function.Call(Hash.TASK_GO_TO_ENTITY,
                Bodyguard, player,
                -1,      // duration (-1 = no limit)
                2f,      // distance
                1f,      // move speed
                1073741824,
                0);

            Data.DoesBodyguardExist = true;
            // The model actually used, including the default one, is stored so that a later spawn
            // recreates the same model.
            Data.BodyguardModelHash = (uint)bodyguardModel.Hash;

            BodyguardSpawnEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Recruit an existing ped instead of creating a new one.
        /// </summary>
        public void RecruitPed(Ped target, Ped player)
        {
            // An existing bodyguard, living or dead, is deleted before the recruited ped takes its
            // place, so there is only ever one.
            if (Bodyguard != null)
                Dismiss();

            Bodyguard = target;
            Bodyguard.IsPersistent = true;
            // ConfigurePedDefaults below sets BlockPermanentEvents to false again, so the value
            // set here does not persist past that call.
            Bodyguard.BlockPermanentEvents = true;

            // Save their model
            Data.BodyguardModelHash = (uint)target.Model.Hash;

            // A recruited ped keeps its own clothing, health and armour, because ApplyOutfit and
            // ApplyHealthAndArmour are not called here.
            ConfigurePedDefaults();
            ApplyWeapons();
            ApplyCombatAttributes();
            ApplyRagdollSettings();

            Bodyguard.RelationshipGroup = player.RelationshipGroup;
            Function.Call(Hash.SET_PED_AS_GROUP_MEMBER, Bodyguard, Function.Call<int>(Hash.GET_PED_GROUP_INDEX, player));

            Function.Call(Hash.TASK_GO_TO_ENTITY,
                Bodyguard, player, -1, 2f, 1f, 1073741824, 0);

            Data.DoesBodyguardExist = true;
            BodyguardSpawnEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Set up standard ped defaults (personality, movement, etc.)
        /// </summary>
        private void ConfigurePedDefaults()
        {
            Bodyguard.CanRagdoll = true;
            Bodyguard.IsPersistent = true;
            Bodyguard.BlockPermanentEvents = false;
            Function.Call(Hash.SET_PED_DROPS_WEAPONS_WHEN_DEAD, Bodyguard, false);
            Bodyguard.DropsEquippedWeaponOnDeath = false;
            Function.Call(Hash.SET_PED_CAN_BE_TARGETTED, Bodyguard, true);
            Function.Call(Hash.SET_PED_KEEP_TASK, Bodyguard, true);

            Function.Call(Hash.SET_PED_MOVEMENT_CLIPSET, Bodyguard, "move_m@generic", 0.25f);
            Function.Call(Hash.SET_PED_STRAFE_CLIPSET, Bodyguard, "move_ped_strafing");
            Function.Call(Hash.SET_PED_WEAPON_MOVEMENT_CLIPSET, Bodyguard, "move_weapon@generic");
            Function.Call((Hash)0x8E06A6FE76C9EFF4, Bodyguard, true);
            Function.Call((Hash)0x77A5B103C87F476E, Bodyguard, false);
            Function.Call((Hash)0xE361C5C71C431A4F, Bodyguard, true);
            Function.Call((Hash)0x38FE1EC73743793C, Bodyguard, true);

            // Perception
            Function.Call(Hash.SET_PED_SEEING_RANGE, Bodyguard, 80f);
            Function.Call(Hash.SET_PED_HEARING_RANGE, Bodyguard, 60f);                   // hearing range
            Function.Call(Hash.SET_PED_VISUAL_FIELD_MIN_ANGLE, Bodyguard, -60f);         // visual field min angle
            Function.Call(Hash.SET_PED_VISUAL_FIELD_MAX_ANGLE, Bodyguard, 60f);          // visual field max angle
            Function.Call(Hash.SET_PED_VISUAL_FIELD_PERIPHERAL_RANGE, Bodyguard, 30f);   // peripheral range

            Function.Call(Hash.SET_PED_CAN_EVASIVE_DIVE, Bodyguard, true);
            Function.Call(Hash.SET_PED_GENERATES_DEAD_BODY_EVENTS, Bodyguard, false);
            Function.Call(Hash.SET_PED_CONFIG_FLAG, Bodyguard, 294, true);
            Function.Call(Hash.SET_PED_CONFIG_FLAG, Bodyguard, 229, true);
            Function.Call(Hash.SET_PED_CONFIG_FLAG, Bodyguard, 223, false);
        }

        private void ApplyOutfit()
        {
            BodyguardOutfitHandler.ApplyOutfit(Bodyguard, Data.OutfitDrawables, Data.OutfitTextures);
        }

        private void ApplyHealthAndArmour()
        {
            // A stored health of zero or less is read as "not saved", and the ped starts at full
            // health instead.
            if (Data.Health > 0) Bodyguard.Health = Data.Health;
            else Bodyguard.Health = Bodyguard.MaxHealth;

            // When the stored armour is zero, the ped keeps whatever armour it spawned with.
            if (Data.Armour > 0) Bodyguard.Armor = Data.Armour;
        }

        /// <summary>
        /// Give weapons and configure accuracy/tint.
        /// </summary>
        public void ApplyWeapons()
        {
            if (!Exists) return;

            // The weapons are read again from the save data, where the Weapons menu writes its
            // choice.
            LoadSelectedWeapons();

            // All weapons are removed first so that calling this method again replaces the loadout
            // instead of adding to it.
            Bodyguard.Weapons.RemoveAll();

            // Vehicle weapon
            Bodyguard.Weapons.Give(VehicleWeapon.Hash, 999, true, true);
            if (Data.VehicleWeaponAccuracy > 0)
                SetWeaponAccuracy(VehicleWeapon.Hash, Data.VehicleWeaponAccuracy);
            if (Data.VehicleWeaponTint != 0)
                SetWeaponTint(VehicleWeapon.Hash, Data.VehicleWeaponTint);

            // Rifle
            Bodyguard.Weapons.Give(RifleWeapon.Hash, 999, false, false);
            if (Data.RifleWeaponAccuracy > 0)
                SetWeaponAccuracy(RifleWeapon.Hash, Data.RifleWeaponAccuracy);
            if (Data.RifleWeaponTint != 0)
                SetWeaponTint(RifleWeapon.Hash, Data.RifleWeaponTint);

            // Sniper
            Bodyguard.Weapons.Give(SniperWeapon.Hash, 999, false, false);
            if (Data.SniperWeaponAccuracy > 0)
                SetWeaponAccuracy(SniperWeapon.Hash, Data.SniperWeaponAccuracy);
            if (Data.SniperWeaponTint != 0)
                SetWeaponTint(SniperWeapon.Hash, Data.SniperWeaponTint);
        }

        private void SetWeaponAccuracy(WeaponHash hash, int accuracy)
        {
            // Accuracy is clamped to the range 0–100, so a stored 150 becomes 100. The value is
            // applied to the ped as a whole rather than to one weapon.
            Function.Call(Hash.SET_PED_ACCURACY, Bodyguard, Math.Min(Math.Max(accuracy, 0), 100));
        }

        private void SetWeaponTint(WeaponHash hash, int tint)
        {
            Function.Call(Hash.SET_PED_WEAPON_TINT_INDEX, Bodyguard, (uint)hash, tint);
        }

        /// <summary>
        /// Apply combat attributes from save data.
        /// </summary>
        public void ApplyCombatAttributes()
        {
            if (!Exists) return;

            // The Combat menu's index is applied as it stands: 0 Poor, 1 Average, 2 Professional,
            // and for the range 0 Near, 1 Medium, 2 Far.
            Function.Call(Hash.SET_PED_COMBAT_ABILITY, Bodyguard, Data.CombatAbility);
            Function.Call(Hash.SET_PED_COMBAT_RANGE, Bodyguard, Data.CombatRange);
            Function.Call(Hash.SET_PED_COMBAT_MOVEMENT, Bodyguard, 2); // advance

            if (Data.ShootRate > 0)
                Function.Call(Hash.SET_PED_SHOOT_RATE, Bodyguard, Data.ShootRate);

            if (Data.FightProficiency > 0)
                Function.Call((Hash)0x3C606747B23700BD, Bodyguard, Data.FightProficiency);

            // Standard combat attributes
            SetCombatAttribute(46, true);  // BF_CanFightArmedPedsWhenNotArmed
            SetCombatAttribute(5, true);   // BF_AlwaysFight
            SetCombatAttribute(0, true);   // BF_CanUseCover
            SetCombatAttribute(17, true);
            SetCombatAttribute(58, true);
            SetCombatAttribute(52, true);

            if (Settings.AngryBodyguard)
                SetCombatAttribute(1, true);
        }

        private void SetCombatAttribute(int attribute, bool enabled)
        {
            Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Bodyguard, attribute, enabled);
        }

        /// <summary>
        /// Apply ragdoll settings based on config and save data.
        /// </summary>
        public void ApplyRagdollSettings()
        {
            if (!Exists) return;
            // Ragdoll is enabled if any one of the three options is on, and disabled only when all
            // three are off.
            Bodyguard.CanRagdoll = Data.BulletRagdoll || Settings.RagdollsOnPlayerBump ||
                                   Settings.RagdollsOnPlayerImpact;
        }

        /// <summary>
        /// Update combat state each tick.
        /// </summary>
        public void UpdateCombat(Ped player)
        {
            if (!Exists) return;

            // Check if player or bodyguard is in combat
            Ped target = null;
            // The scan is centred on the player with a radius of 40. The first matching ped in the
            // order the game returns them becomes the target, and the loop stops there.
            Ped[] nearbyPeds = World.GetNearbyPeds(player, 40f);

            foreach (var ped in nearbyPeds)
            {
                if (ped == player || ped == Bodyguard) continue;
                if (ped.IsDead) continue;

                // A ped counts as an enemy if it is fighting the player or if it is shooting at
                // all, whoever it is aiming at.
                bool isEnemy = Function.Call<bool>(Hash.IS_PED_IN_COMBAT, ped, player) ||
                               Function.Call<bool>(Hash.IS_PED_SHOOTING, ped);

                if (isEnemy)
                {
                    target = ped;
                    break;
                }
            }

            if (target != null)
            {
                // The rifle is drawn only when combat starts, not on every tick, and the combat
                // task is issued only while he is not already fighting this target.
                if (!_inCombatMode)
                {
                    _inCombatMode = true;
                    Function.Call(Hash.SET_CURRENT_PED_WEAPON, Bodyguard, (uint)RifleWeapon.Hash, true);
                }
                if (!IsInCombatAgainst(target))
                    Function.Call(Hash.TASK_COMBAT_PED, Bodyguard, target, 0, 16);
            }
            else
            {
                // When combat ends, all tasks are cleared and the vehicle weapon is drawn again.
                // FollowPlayer stops returning early once _inCombatMode is false.
                if (_inCombatMode)
                {
                    _inCombatMode = false;
                    Bodyguard.Task.ClearAll();
                    Function.Call(Hash.SET_CURRENT_PED_WEAPON, Bodyguard, (uint)VehicleWeapon.Hash, true);
                }
            }
        }

        public bool IsInCombat
        {
            get
            {
                if (!Exists) return false;
                return Function.Call<bool>(Hash.IS_PED_IN_COMBAT, Bodyguard, 0); // 0: against anyone
            }
        }

        public bool IsInCombatAgainst(Ped target)
        {
            if (!Exists || target == null) return false;
            return Function.Call<bool>(Hash.IS_PED_IN_COMBAT, Bodyguard, target);
        }

        public Vehicle CurrentVehicle => Exists && Bodyguard.IsInVehicle() ? Bodyguard.CurrentVehicle : null;

        /// <summary>
        /// CurrentVehicle returns the vehicle the bodyguard is in. IsDriving is true only when the
        /// bodyguard is in that vehicle's driver seat.
        /// </summary>
        public bool IsDriving => CurrentVehicle != null && CurrentVehicle.Driver == Bodyguard;

        public void DriveTo(Vehicle vehicle, Vector3 destination, float speed = 20f)
        {
            if (!Exists || vehicle == null) return;

            // The reckless or normal driving style is chosen from settings on every call, so a
            // change to the setting takes effect the next time DriveTo is called.
            int drivingFlag = Settings.DrivesReckless ? 1074528293 : 786603; // reckless or normal driving style

            Function.Call(Hash.TASK_VEHICLE_DRIVE_TO_COORD_LONGRANGE,
                Bodyguard, vehicle, destination.X, destination.Y, destination.Z,
                speed, drivingFlag, 5f);

            if (Settings.DriveAssist)
                ProcessDriveAssist(vehicle);
        }

        /// <summary>
        /// Process drive assist each tick — rights a stuck vehicle.
        /// </summary>
        public void ProcessDriveAssist(Vehicle vehicle)
        {
            if (!Settings.DriveAssist || vehicle == null || !vehicle.Exists()) return;

            HandleDriveAssist(vehicle);
        }

        private void HandleDriveAssist(Vehicle vehicle)
        {
            // Check if vehicle is stuck
            if (vehicle.Speed < 0.5f && Function.Call<bool>(Hash.IS_VEHICLE_STUCK_TIMER_UP, vehicle, false, true))
            {
                // Put it back on its wheels
                Function.Call(Hash.SET_VEHICLE_ON_GROUND_PROPERLY, vehicle);
            }
        }

        /// <summary>
        /// Follow the player on foot using nav mesh.
        /// </summary>
        public void FollowNavMeshTo(Vector3 position, int navMeshFlags = 0, float speed = 1f)
        {
            if (!Exists) return;

            Function.Call(Hash.TASK_FOLLOW_NAV_MESH_TO_COORD,
                Bodyguard,
                position.X, position.Y, position.Z,
                speed,
                -1,   // no timeout
                0.5f, // stopping range
                navMeshFlags,
                0f);  // final heading
        }

        /// <summary>
        /// Follow the player using the specified method (nav mesh or drive).
        /// </summary>
        public void FollowPlayer(Ped player)
        {
            if (!Exists) return;
            // While the bodyguard is in combat mode, following is skipped entirely, and the timers
            // do not advance.
            if (_inCombatMode) return; // combat overrides follow

            // Calculate frame delta for more accurate timing
            int deltaMs = Game.LastFrameTime > 0 ? (int)(Game.LastFrameTime * 1000) : 16;

            // Check if player is in vehicle
            if (player.IsInVehicle())
            {
                _vehicleFollowTimer += deltaMs;
                // With frames of about 16 ms, the vehicle branch acts roughly every 63 frames.
                // Resetting to zero drops any leftover time past the interval.
                if (_vehicleFollowTimer < VehicleFollowInterval) return;
                _vehicleFollowTimer = 0;

                Vehicle playerVehicle = player.CurrentVehicle;

                // If bodyguard is already in the same vehicle, there is nothing to do
                if (Bodyguard.IsInVehicle() && Bodyguard.CurrentVehicle == playerVehicle)
                {
                    return;
                }

                // Find a free passenger seat in the player's vehicle
                int maxPassengers = Function.Call<int>(Hash.GET_VEHICLE_MAX_NUMBER_OF_PASSENGERS, playerVehicle);
                // The value -2 marks "no free seat". Passenger seats are numbered from 0, and -1
                // is the driver's seat, which the fallback branch below uses.
                int freeSeat = -2;

                // Only passenger indices 0 up to maxPassengers − 1 are checked; the lowest free
                // seat is taken.
                for (int i = 0; i < maxPassengers; i++)
                {
                    if (Function.Call<bool>(Hash.IS_VEHICLE_SEAT_FREE, playerVehicle, i))
                    {
                        freeSeat = i;
                        break;
                    }
                }

                if (freeSeat >= 0)
                {
                    Function.Call(Hash.TASK_ENTER_VEHICLE,
                        Bodyguard, playerVehicle, 20000, freeSeat, 2f, 1, 0);
                }
                else
                {
                    // No free seat - find another vehicle
                    if (!Bodyguard.IsInVehicle())
                    {
                        // Try to drive the closest other vehicle
                        Vehicle nearby = World.GetClosestVehicle(Bodyguard.Position, 50.0f);
                        // The player's own vehicle is excluded, so a full player vehicle is never
                        // chosen as the fallback. The closest other vehicle may still be occupied.
                        if (nearby != null && nearby.Exists() && nearby != playerVehicle)
                        {
                            Function.Call(Hash.TASK_ENTER_VEHICLE,
                                Bodyguard, nearby, 20000, -1, 2f, 1, 0);
                        }
                    }
                    else
                    {
                        // Drive towards the player
                        DriveTo(Bodyguard.CurrentVehicle, player.Position, 30f);
                    }
                }
            }
            else
            {
                _followTimer += deltaMs;
                // On foot, the bodyguard reacts about every 500 ms; the vehicle timer keeps its
                // own count separately.
                if (_followTimer < FollowInterval) return;
                _followTimer = 0;

                // Leaving the vehicle takes up this whole tick; walking toward the player starts
                // at a later interval.
                if (Bodyguard.IsInVehicle())
                {
                    // Bodyguard is inside a vehicle - exit it
                    Function.Call(Hash.TASK_LEAVE_VEHICLE, Bodyguard, Bodyguard.CurrentVehicle, 0);
                }
                else
                {
                    float distance = Vector3.Distance(Bodyguard.Position, player.Position);

                    // Distance bands: beyond 80 the bodyguard is teleported next to the player;
                    // from 3 to 80 it walks; within 3 nothing is issued. Beyond 15 the move speed
                    // is 3 instead of 1.5.
                    if (distance > 80f)
                    {
                        // Teleport closer
                        Bodyguard.Position = player.Position.Around(2.5f);
                        Bodyguard.Heading = player.Heading;
                    }
                    else if (distance > 3f)
                    {
                        // Walk towards player with faster speed if far away
                        Function.Call(Hash.TASK_FOLLOW_TO_OFFSET_OF_ENTITY,
                            Bodyguard, player,
                            -1.5f, -1.5f, 0f,
                            distance > 15f ? 3f : 1.5f,
                            -1, 2f, true);
                    }
                }
            }
        }

        /// <summary>
        /// Slide a ped to the bodyguard's position.
        /// </summary>
        public void DragPed(Ped target)
        {
            if (!Exists || target == null || !target.Exists()) return;

            // The body slides to the bodyguard's position and heading as they were at the moment
            // of this call, and the 1000 value is passed as the final argument.
            Function.Call(Hash.TASK_PED_SLIDE_TO_COORD,
                target, Bodyguard.Position.X, Bodyguard.Position.Y, Bodyguard.Position.Z,
                Bodyguard.Heading,
                1000);

            DragPedActive = true;
        }

        /// <summary>
        /// Show the "Press X to have your bodyguard drag this body" help text.
        /// </summary>
        public void ShowDragPedHelpText()
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
                $"Press {Settings.DragPedKey} to have your bodyguard drag this body.");
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 0, false, true, -1);
        }

        /// <summary>
        /// Send the bodyguard to attack a target.
        /// </summary>
        public void AssassinateTarget(Ped target)
        {
            // Dead or missing targets are ignored, so AssassinationModeActive is set only when a
            // real attack is issued.
            if (!Exists || target == null || !target.Exists() || target.IsDead) return;

            AssassinationModeActive = true;
            Function.Call(Hash.TASK_COMBAT_PED, Bodyguard, target, 0, 16);
            Function.Call(Hash.TASK_GO_TO_ENTITY, Bodyguard, target, -1, 1f, 2f, 1073741824, 0);
        }

        public bool CanBeDraggedOutOfVehicle
        {
            set
            {
                if (!Exists) return;
                Function.Call(Hash.SET_PED_CAN_BE_DRAGGED_OUT, Bodyguard, value);
            }
        }

        /// <summary>
        /// Player or bodyguard killed someone. Update stats.
        /// </summary>
        public void RegisterKill(bool inCombat)
        {
            // Every kill counts toward the total; only kills flagged as in combat also count
            // toward the combat tally.
            Data.TotalKillCount++;
            if (inCombat)
                Data.CombatKillCount++;
        }

        /// <summary>
        /// Remove bodyguard from world.
        /// </summary>
        public void Dismiss()
        {
            // The bodyguard and his props are deleted whether he is alive or dead. The reference
            // is always cleared and the saved flag is always set to false, even when no bodyguard
            // was present.
            if (Bodyguard != null && Bodyguard.Exists())
            {
                _rifleProp?.Delete();
                _sniperProp?.Delete();
                Bodyguard.MarkAsNoLongerNeeded();
                Bodyguard.Delete();
            }
            Bodyguard = null;
            Data.DoesBodyguardExist = false;
        }

        /// <summary>
        /// Sync save data with current ped state (call before saving).
        /// </summary>
        public void SyncToSaveData()
        {
            // A dead or missing bodyguard is not read, so the save data keeps its last synced
            // values.
            if (!Exists) return;
            Data.Health = Bodyguard.Health;
            Data.Armour = Bodyguard.Armor;
            Data.VehicleWeaponName = VehicleWeapon.Name;
            Data.RifleWeaponName = RifleWeapon.Name;
            Data.SniperWeaponName = SniperWeapon.Name;

            BodyguardOutfitHandler.ReadOutfit(Bodyguard, out var drawables, out var textures);
            Data.OutfitDrawables = drawables;
            Data.OutfitTextures = textures;
        }
    }
}
