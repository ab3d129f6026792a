using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BodyguardMod.Data;
using GTA.Math;
using Newtonsoft.Json;
using ScriptHost;
using Xunit;

// The mod reads and writes the current folder and the game is one world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BodyguardMod.Tests
{
    /// <summary>
    /// One game session in its own game folder: the script host with the mod loaded, its commands
    /// run as a player types them, and what it prints.
    /// </summary>
    public sealed class Session : IDisposable
    {
        /// <summary>A save whose bodyguard is respawned at load, as ped 2 (the player is ped 1).</summary>
        public const string WithBodyguard = "{\"Data\":{\"DoesBodyguardExist\":true}}";
        public const int Bodyguard = 2;
        private const string DataFile = "scripts/BodyGuard/data.json";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "bodyguard-test-" + Guid.NewGuid().ToString("N"));
        private readonly string _previousFolder = Environment.CurrentDirectory;
        private readonly TextWriter _previousOut = Console.Out;
        private readonly StringBuilder _printed = new StringBuilder();
        private Host _host;

        public Session(string data = null, string ini = null)
        {
            Directory.CreateDirectory(Path.Combine(_folder, "scripts", "BodyGuard"));
            Environment.CurrentDirectory = _folder;
            if (data != null) File.WriteAllText(DataFile, data);
            if (ini != null) File.WriteAllText("BodyGuard.ini", ini);
            Console.SetOut(new StringWriter(_printed));
            Start();
        }

        /// <summary>What the host printed since the session started or the last Run.</summary>
        public string Printed { get; private set; }

        public string DataJson => File.Exists(DataFile) ? File.ReadAllText(DataFile) : null;

        public BodyguardSaveData Data => JsonConvert.DeserializeObject<SaveDataRoot>(DataJson).Data;

        /// <summary>Runs host commands, one a line, and returns what they printed.</summary>
        public string Run(params string[] lines)
        {
            _printed.Clear();
            foreach (string line in lines.SelectMany(l => l.Split('\n'))) _host.Run(line);
            return Printed = _printed.ToString();
        }

        /// <summary>Each control pressed for one frame.</summary>
        public string Press(params string[] controls) => Run(controls.SelectMany(c => new[] { "press " + c, "tick" }).ToArray());

        /// <summary>Opens the Bodyguard menu and activates its item at the given index.</summary>
        public string Menu(int item) =>
            Run(new[] { "key F11", "tick" }.Concat(Enumerable.Repeat("press FrontendDown\ntick", item)).Concat(new[] { "press FrontendAccept", "tick" }).ToArray());

        /// <summary>The `state` line of an entity, or null when there is none.</summary>
        public string State(int handle) =>
            Run("state").Split('\n').FirstOrDefault(l => l.StartsWith("[state] ") && l.Split(' ')[2] == handle.ToString())?.Trim();

        /// <summary>Where an entity stands, from its `state` line.</summary>
        public Vector3 Position(int handle)
        {
            Match at = Regex.Match(State(handle), @"at \((\S+), (\S+), (\S+)\)");
            float Coordinate(int i) => float.Parse(at.Groups[i].Value, CultureInfo.InvariantCulture);
            return new Vector3(Coordinate(1), Coordinate(2), Coordinate(3));
        }

        /// <summary>Quits the game and starts it again in the same game folder.</summary>
        public string Restart()
        {
            Run("quit");
            return Start();
        }

        private string Start()
        {
            _printed.Clear();
            _host = new Host();
            _host.Load(typeof(Main).Assembly);
            return Printed = _printed.ToString();
        }

        public void Dispose()
        {
            Console.SetOut(_previousOut);
            Environment.CurrentDirectory = _previousFolder;
            Directory.Delete(_folder, true);
        }
    }
}
