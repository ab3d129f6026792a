// Stand-in for ScriptHookVDotNet v3's GTA.Game, GTA.Player, GTA.Control and the GTA.UI output:
// what a player would see is printed to standard output, one line each.
using System;
using System.Collections.Generic;

namespace GTA
{
    public enum Control { Context, FrontendUp, FrontendDown, FrontendLeft, FrontendRight, FrontendAccept, FrontendCancel }

    public sealed class Player
    {
        internal Player(Ped character) { Character = character; }

        public Ped Character { get; }
    }

    public static class Game
    {
        public static Player Player { get; internal set; }

        /// <summary>Every frame lasts 16 ms here.</summary>
        public static float LastFrameTime => 0.016f;

        public static bool IsControlJustPressed(Control control) => JustPressed.Contains(control);

        /// <summary>A model's hash from its name: Jenkins' one-at-a-time hash of the lower-case name.</summary>
        public static int GenerateHash(string input)
        {
            uint hash = 0;
            foreach (char c in input.ToLowerInvariant())
            {
                hash += c;
                hash += hash << 10;
                hash ^= hash >> 6;
            }
            hash += hash << 3;
            hash ^= hash >> 11;
            hash += hash << 15;
            return unchecked((int)hash);
        }

        internal static readonly HashSet<Control> JustPressed = new HashSet<Control>();
        internal static int TimeMs;
        internal static string Fade;
        internal static string Help;
        internal static string HelpBeingBuilt;
        private static bool _helpShownThisFrame;
        /// <summary>0 while the on-screen keyboard is open, 1 confirmed, 2 cancelled, 3 not shown.</summary>
        internal static int KeyboardState;
        internal static string KeyboardDefault;
        internal static string KeyboardResult;

        internal static void ShowHelp()
        {
            if (HelpBeingBuilt != Help) Console.WriteLine("[help] " + HelpBeingBuilt);
            Help = HelpBeingBuilt;
            _helpShownThisFrame = true;
        }

        internal static void SetFade(string fade)
        {
            Fade = fade;
            Console.WriteLine("[fade] " + fade);
        }

        /// <summary>Ends the current frame: pressed controls are released, help not shown in it goes away, the clock moves on.</summary>
        internal static void EndFrame(int ms)
        {
            JustPressed.Clear();
            if (!_helpShownThisFrame) Help = null;
            _helpShownThisFrame = false;
            TimeMs += ms;
        }

        internal static void Reset()
        {
            JustPressed.Clear();
            TimeMs = 0;
            Fade = "in";
            Help = HelpBeingBuilt = null;
            _helpShownThisFrame = false;
            KeyboardState = 3;
            KeyboardDefault = KeyboardResult = null;
        }
    }
}

namespace GTA.UI
{
    public static class Notification
    {
        public static void Show(string message) => Console.WriteLine("[notification] " + message);
    }

    public static class Screen
    {
        public static void ShowSubtitle(string message, int duration) => Console.WriteLine("[subtitle] " + message);
    }
}
