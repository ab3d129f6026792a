// The script host: the game's part, as a console program. It loads the mod, creates each of its
// scripts as the game's script runtime does, and plays the player and the world from typed
// commands, one a line (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using iFruitAddon2;

namespace ScriptHost
{
    public sealed class Host
    {
        private const int FrameMs = 16;
        private readonly List<Script> _scripts = new List<Script>();

        /// <summary>A new world with the player's ped at (0, 0, 0), heading 0.</summary>
        public Host()
        {
            World.Reset();
            CustomiFruit.Phones.Clear();
            CustomiFruit.PendingCall = null;
        }

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: ScriptHost.exe PATH/TO/BodyguardMod.dll");
                return 2;
            }
            var host = new Host();
            host.Load(Assembly.LoadFrom(args[0]));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    // A failing command or an exception from a script's handler is printed and
                    // input goes on, whereas in ScriptHookVDotNet an unhandled exception aborts
                    // that script.
                    if (!host.Run(line)) return 0;
                }
                catch (Exception e)
                {
                    Console.WriteLine("[host] error: " + e.Message);
                }
            }
            // Reaching the end of input quits as the quit command does, so every script gets
            // Aborted.
            host.Run("quit");
            return 0;
        }

        /// <summary>Creates each non-abstract script in the assembly.</summary>
        public void Load(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Script)) && !t.IsAbstract))
                _scripts.Add((Script)Activator.CreateInstance(type));
        }

        /// <summary>Runs one command; false once the game has quit.</summary>
        public bool Run(string line)
        {
            if (line.Contains("#")) line = line.Substring(0, line.IndexOf('#'));
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            string rest = line.Trim().Substring(words[0].Length).Trim();
            Ped player = Game.Player.Character;
            switch (words[0])
            {
                case "tick":
                    for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0; i--)
                    {
                        // All scripts tick in Load order on one thread, then the frame ends and
                        // the clock moves 16 ms; ScriptHookVDotNet runs each script on its own,
                        // and Wait there yields instead of ending the frame.
                        _scripts.ForEach(s => s.RaiseTick());
                        Game.EndFrame(FrameMs);
                    }
                    break;
                case "key":
                    var key = (Keys)Enum.Parse(typeof(Keys), words[1], true);
                    _scripts.ForEach(s => s.RaiseKeyDown(key));
                    break;
                case "press": Game.JustPressed.Add((GTA.Control)Enum.Parse(typeof(GTA.Control), words[1], true)); break;
                case "keyboard":
                    Game.KeyboardState = 1;
                    Game.KeyboardResult = rest;
                    break;
                case "keyboard-cancel": Game.KeyboardState = 2; break;
                case "call": CustomiFruit.PendingCall = rest; break;
                case "player":
                    player.Position = Position(words);
                    if (words.Length > 4) player.Heading = Number(words[4]);
                    break;
                case "ped": World.CreatePed(new Model(words.Length > 4 ? ModelHash(words[4]) : (int)PedHash.FreemodeMale01), Position(words)); break;
                case "vehicle": World.CreateVehicle(Position(words), words.Length > 4 ? int.Parse(words[4]) : 3); break;
                case "prop":
                    World.CreateProp(Position(words), words.Length > 4 ? Number(words[4]) : 0f,
                        new Model(Game.GenerateHash(words.Length > 5 ? words[5] : "prop_chair_01a")));
                    break;
                case "enter":
                    var vehicle = Find<Vehicle>(words[1]);
                    Ped passenger = words.Length > 3 ? Find<Ped>(words[3]) : player;
                    passenger.LeaveVehicle();
                    vehicle.Seats[int.Parse(words[2])] = passenger;
                    passenger.CurrentVehicle = vehicle;
                    passenger.Position = vehicle.Position;
                    break;
                case "leave": (words.Length > 1 ? Find<Ped>(words[1]) : player).LeaveVehicle(); break;
                case "hostile":
                    Ped enemy = Find<Ped>(words[1]);
                    enemy.CombatTarget = player;
                    enemy.IsShooting = true;
                    break;
                case "kill":
                    Ped victim = Find<Ped>(words[1]);
                    victim.Health = 0;
                    victim.Killer = words.Length > 2 ? Find<Ped>(words[2]) : null;
                    break;
                case "down": Find<Ped>(words[1]).IsRagdoll = true; break;
                case "scenario": player.Scenario = words[1] == "none" ? null : words[1]; break;
                case "water": player.IsInWater = words[1] == "on"; break;
                case "stuck":
                    var stuck = Find<Vehicle>(words[1]);
                    stuck.IsStuck = true;
                    stuck.Speed = 0f;
                    break;
                case "state": PrintState(); break;
                case "natives":
                    foreach (var call in Function.Calls) Console.WriteLine("[native] " + call.Key + " x" + call.Value);
                    Function.Calls.Clear();
                    break;
                case "quit":
                    _scripts.ForEach(s => s.RaiseAborted());
                    return false;
                default: throw new ArgumentException("unknown command " + words[0]);
            }
            return true;
        }

        private static void PrintState()
        {
            string[] keyboard = { "open", "confirmed", "cancelled", "closed" };
            Console.WriteLine("[state] time " + Game.TimeMs + " ms, fade " + Game.Fade + ", keyboard " + keyboard[Game.KeyboardState]
                + (Game.KeyboardState == 0 ? " \"" + Game.KeyboardDefault + "\"" : "") + ", help " + (Game.Help ?? "none"));
            foreach (Entity entity in World.Entities)
            {
                string line = entity.GetType().Name.ToLowerInvariant() + " " + entity.Handle + " at " + entity.Position
                    + " heading " + Text(entity.Heading) + (entity.IsPersistent ? " persistent" : "");
                if (entity is Ped ped)
                    line += " model " + ped.Model.Hash + " health " + ped.Health + "/" + ped.MaxHealth + " armour " + ped.Armor
                        + " group " + ped.RelationshipGroup.Hash + (ped.IsDead ? " dead" : "") + (ped.IsRagdoll ? " ragdoll" : "")
                        + (ped.CanRagdoll ? " can-ragdoll" : "") + (ped.IsInWater ? " in-water" : "")
                        + (ped.IsInVehicle() ? " vehicle " + ped.CurrentVehicle.Handle + " seat " + ped.CurrentVehicle.SeatOf(ped) : "")
                        + " weapons " + (ped.Weapons.Tints.Count == 0 ? "none" : string.Join(",", ped.Weapons.Tints.Select(w => w.Key + ":" + w.Value)))
                        + " current " + (ped.Weapons.Current?.ToString() ?? "none")
                        + " outfit " + string.Join(" ", ped.Drawables.Select((d, i) => d + "/" + ped.Textures[i]))
                        + " task " + (ped.LastTask ?? "none") + (ped.Scenario != null ? " scenario " + ped.Scenario : "");
                if (entity is Vehicle vehicle)
                    line += " seats " + vehicle.PassengerSeats + " speed " + Text(vehicle.Speed) + (vehicle.IsStuck ? " stuck" : "")
                        + " occupants " + string.Join(",", vehicle.Seats.Select(s => s.Key + ":" + s.Value.Handle));
                Console.WriteLine("[state] " + line);
            }
            foreach (Blip blip in World.Blips)
                Console.WriteLine("[state] blip " + blip.Handle + " at " + blip.Position + " sprite " + blip.Sprite + " color " + blip.Color
                    + " name \"" + blip.Name + "\"" + (blip.IsShortRange ? " short-range" : ""));
            foreach (iFruitContact contact in CustomiFruit.Phones.SelectMany(p => p.Contacts))
                Console.WriteLine("[state] contact \"" + contact.Name + "\" icon " + contact.Icon + (contact.Active ? " active" : ""));
        }

        private static T Find<T>(string handle) where T : Entity =>
            World.Find(int.Parse(handle)) as T ?? throw new ArgumentException("no " + typeof(T).Name.ToLowerInvariant() + " " + handle);

        private static int ModelHash(string model) =>
            uint.TryParse(model, out uint hash) ? unchecked((int)hash)
            : int.TryParse(model, out int signed) ? signed
            : (int)(PedHash)Enum.Parse(typeof(PedHash), model, true);

        private static Vector3 Position(string[] words) => new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));

        private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

        private static string Text(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
