// Stand-in for ScriptHookVDotNet v3's GTA.Native: every call is recorded; calls whose effect the
// mod reads back change the world, and queries answer from the world that the host set up.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GTA.Math;

namespace GTA.Native
{
    /// <summary>The natives that the mod and the stand-in call; the values are the stand-in's own.</summary>
    public enum Hash : ulong
    {
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME = 1, BEGIN_TEXT_COMMAND_DISPLAY_HELP, END_TEXT_COMMAND_DISPLAY_HELP,
        DISABLE_ALL_CONTROL_ACTIONS, ENABLE_ALL_CONTROL_ACTIONS, IS_CONTROL_JUST_PRESSED,
        DISPLAY_ONSCREEN_KEYBOARD, UPDATE_ONSCREEN_KEYBOARD, GET_ONSCREEN_KEYBOARD_RESULT,
        DO_SCREEN_FADE_IN, DO_SCREEN_FADE_OUT, REQUEST_ANIM_DICT, HAS_ANIM_DICT_LOADED,
        GET_INTERIOR_AT_COORDS, REQUEST_IPL, REMOVE_IPL, SET_ENTITY_COORDS_NO_OFFSET, SET_ENTITY_LOAD_COLLISION_FLAG,
        GET_PED_DRAWABLE_VARIATION, GET_PED_TEXTURE_VARIATION, SET_PED_COMPONENT_VARIATION,
        GET_PED_GROUP_INDEX, SET_PED_AS_GROUP_MEMBER, GET_PED_SOURCE_OF_DEATH,
        IS_PED_IN_COMBAT, IS_PED_SHOOTING, IS_PED_USING_SCENARIO,
        SET_CURRENT_PED_WEAPON, SET_PED_WEAPON_TINT_INDEX, SET_PED_ACCURACY, SET_PED_SHOOT_RATE,
        SET_PED_COMBAT_ABILITY, SET_PED_COMBAT_ATTRIBUTES, SET_PED_COMBAT_MOVEMENT, SET_PED_COMBAT_RANGE,
        SET_PED_CAN_BE_DRAGGED_OUT, SET_PED_CAN_BE_TARGETTED, SET_PED_CAN_EVASIVE_DIVE, SET_PED_CONFIG_FLAG,
        SET_PED_DROPS_WEAPONS_WHEN_DEAD, SET_PED_GENERATES_DEAD_BODY_EVENTS, SET_PED_KEEP_TASK,
        SET_PED_HEARING_RANGE, SET_PED_SEEING_RANGE, SET_PED_VISUAL_FIELD_MAX_ANGLE, SET_PED_VISUAL_FIELD_MIN_ANGLE,
        SET_PED_VISUAL_FIELD_PERIPHERAL_RANGE, SET_PED_MOVEMENT_CLIPSET, SET_PED_STRAFE_CLIPSET, SET_PED_WEAPON_MOVEMENT_CLIPSET,
        GET_VEHICLE_MAX_NUMBER_OF_PASSENGERS, IS_VEHICLE_SEAT_FREE, IS_VEHICLE_STUCK_TIMER_UP, SET_VEHICLE_ON_GROUND_PROPERLY,
        TASK_COMBAT_PED, TASK_ENTER_VEHICLE, TASK_FOLLOW_NAV_MESH_TO_COORD, TASK_FOLLOW_TO_OFFSET_OF_ENTITY,
        TASK_GO_TO_ENTITY, TASK_LEAVE_VEHICLE, TASK_PED_SLIDE_TO_COORD, TASK_PLAY_ANIM,
        TASK_TURN_PED_TO_FACE_ENTITY, TASK_VEHICLE_DRIVE_TO_COORD_LONGRANGE,
    }

    public static class Function
    {
        /// <summary>Each distinct call since the last read, with its count, in the order first made.</summary>
        internal static readonly Dictionary<string, int> Calls = new Dictionary<string, int>();
        private static readonly HashSet<string> LoadedAnimDicts = new HashSet<string>();

        public static void Call(Hash hash, params object[] arguments) => Invoke(hash, arguments);

        public static T Call<T>(Hash hash, params object[] arguments) => Invoke(hash, arguments) is T result ? result : default(T);

        internal static void Reset()
        {
            Calls.Clear();
            LoadedAnimDicts.Clear();
        }

        private static object Invoke(Hash hash, object[] args)
        {
            string call = Format(hash, args);
            Calls[call] = Calls.TryGetValue(call, out int count) ? count + 1 : 1;

            var ped = args.Length > 0 ? args[0] as Ped : null;
            var vehicle = args.Length > 0 ? args[0] as Vehicle : null;
            if (hash.ToString().StartsWith("TASK_"))
            {
                ped.LastTask = call;
                // A combat task has the ped fight its target; any other task ends the fight.
                ped.CombatTarget = hash == Hash.TASK_COMBAT_PED ? args[1] as Ped : null;
                return null;
            }
            switch (hash)
            {
                case Hash.SET_PED_COMPONENT_VARIATION:
                    ped.Drawables[Int(args[1])] = Int(args[2]);
                    ped.Textures[Int(args[1])] = Int(args[3]);
                    return null;
                case Hash.GET_PED_DRAWABLE_VARIATION: return ped.Drawables[Int(args[1])];
                case Hash.GET_PED_TEXTURE_VARIATION: return ped.Textures[Int(args[1])];
                case Hash.SET_ENTITY_COORDS_NO_OFFSET:
                    ((Entity)args[0]).Position = new Vector3(Float(args[1]), Float(args[2]), Float(args[3]));
                    return null;
                case Hash.SET_CURRENT_PED_WEAPON:
                    if (ped.Weapons.Tints.ContainsKey((WeaponHash)Int(args[1]))) ped.Weapons.Current = (WeaponHash)Int(args[1]);
                    return null;
                case Hash.SET_PED_WEAPON_TINT_INDEX:
                    if (ped.Weapons.Tints.ContainsKey((WeaponHash)Int(args[1]))) ped.Weapons.Tints[(WeaponHash)Int(args[1])] = Int(args[2]);
                    return null;
                case Hash.DISPLAY_ONSCREEN_KEYBOARD:
                    Game.KeyboardState = 0;
                    Game.KeyboardDefault = (string)args[3];
                    Console.WriteLine("[keyboard] " + args[3]);
                    return null;
                case Hash.UPDATE_ONSCREEN_KEYBOARD: return Game.KeyboardState;
                case Hash.GET_ONSCREEN_KEYBOARD_RESULT: return Game.KeyboardResult;
                case Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP:
                    Game.HelpBeingBuilt = "";
                    return null;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                    Game.HelpBeingBuilt += (string)args[0];
                    return null;
                case Hash.END_TEXT_COMMAND_DISPLAY_HELP:
                    Game.ShowHelp();
                    return null;
                // The duration argument is ignored and the fade completes within the call, where
                // the game fades over that time.
                case Hash.DO_SCREEN_FADE_OUT:
                    Game.SetFade("out");
                    return null;
                case Hash.DO_SCREEN_FADE_IN:
                    Game.SetFade("in");
                    return null;
                // The dictionary counts as loaded as soon as it is requested, where the game loads
                // it over later frames.
                case Hash.REQUEST_ANIM_DICT:
                    LoadedAnimDicts.Add((string)args[0]);
                    return null;
                case Hash.HAS_ANIM_DICT_LOADED: return LoadedAnimDicts.Contains((string)args[0]);
                // The pad argument is ignored and DISABLE_ALL_CONTROL_ACTIONS has no effect here,
                // so a disabled control still reads as pressed, unlike in the game.
                case Hash.IS_CONTROL_JUST_PRESSED: return Game.JustPressed.Contains((Control)Int(args[1]));
                case Hash.IS_PED_USING_SCENARIO: return ped.Scenario == (string)args[1];
                case Hash.IS_PED_IN_COMBAT: return ped.CombatTarget != null && ped.CombatTarget == args[1] as Ped;
                case Hash.IS_PED_SHOOTING: return ped.IsShooting;
                case Hash.GET_PED_SOURCE_OF_DEATH: return ped.Killer;
                case Hash.GET_PED_GROUP_INDEX: return ped.Group;
                case Hash.SET_PED_AS_GROUP_MEMBER:
                    ped.Group = Int(args[1]);
                    return null;
                case Hash.GET_VEHICLE_MAX_NUMBER_OF_PASSENGERS: return vehicle.PassengerSeats;
                case Hash.IS_VEHICLE_SEAT_FREE: return !vehicle.Seats.ContainsKey(Int(args[1]));
                case Hash.IS_VEHICLE_STUCK_TIMER_UP: return vehicle.IsStuck;
                // Always 0, which the game returns only where there is no interior.
                case Hash.GET_INTERIOR_AT_COORDS: return 0;
                // Any other native is only recorded, so Call<T> on it yields default(T), such as
                // false or 0.
                default: return null;
            }
        }

        private static int Int(object value) => unchecked((int)Convert.ToInt64(value, CultureInfo.InvariantCulture));

        private static float Float(object value) => Convert.ToSingle(value, CultureInfo.InvariantCulture);

        private static string Format(Hash hash, object[] args)
        {
            string name = Enum.IsDefined(typeof(Hash), hash) ? hash.ToString() : "0x" + ((ulong)hash).ToString("X16");
            return name + "(" + string.Join(", ", args.Select(a =>
                a is Entity e ? e.Handle.ToString(CultureInfo.InvariantCulture)
                : a is string s ? "\"" + s + "\""
                : a is bool b ? (b ? "true" : "false")
                : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
        }
    }
}
