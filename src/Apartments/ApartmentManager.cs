/*
 * Moves a bodyguard ped into a chosen apartment interior and keeps him busy there with a timed
 * loop of animations until he is recalled. SendBodyguardToApartment saves his outfit, streams the
 * interior, teleports him and starts the first step. Update runs every tick: it advances the step
 * timer and shows the enter prompt near the entrance or the leave prompt while inside. Entering
 * freezes the routine, leaving restarts the current step, and RecallBodyguard brings him to the
 * player, restores the outfit and drops the blip and interior.
 */
using System;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using BodyguardMod.Outfits;

namespace BodyguardMod.Apartments
{
    /// <summary>
    /// Apartment types.
    /// </summary>
    public enum ApartmentType
    {
        None    = 0,
        LowEnd  = 1,
        MediumEnd = 2,
        /// <summary>
        /// StiltHouse and None have no routine list of their own; GetActiveRoutines gives every
        /// type except MediumEnd the low-end list.
        /// </summary>
        StiltHouse = 3,
    }

    /// <summary>
    /// Manages apartment presence for the bodyguard.
    ///
    /// When the bodyguard is sent to your apartment, he relocates there:
    ///   • Instead of standing near the player, he goes home.
    ///   • He swaps to a swimwear outfit when "bathing" and back when done.
    ///   • A rotating home-routine (phone, couch, drink, smoke, lean) plays continuously.
    ///   • When the player enters the apartment, the bodyguard stops his
    ///     routine and turns to face the player.
    ///   • Recall works from inside or outside the apartment.
    /// </summary>
    public class ApartmentManager
    {
        /// <summary>
        /// One routine step: an animation plus timing.
        /// </summary>
        private struct RoutineStep
        {
            public string AnimDict;
            public string AnimName;
            public int    DurationMs;   // how long to hold this animation
            public Vector3 Offset;      // offset from interior origin to stand at
            /// <summary>
            /// An absolute heading passed straight to the ped, not added to the apartment's
            /// InteriorHeading.
            /// </summary>
            public float  Heading;      // direction to face while playing

            public RoutineStep(string dict, string anim, int durationMs, Vector3 offset, float heading)
            {
                AnimDict   = dict;
                AnimName   = anim;
                DurationMs = durationMs;
                Offset     = offset;
                Heading    = heading;
            }
        }

        // ────────────────────────────────────────────────────────────
        // STATE
        // ────────────────────────────────────────────────────────────

        public ApartmentInfo CurrentApartment { get; private set; }

        /// <summary>True when the bodyguard has been sent home.</summary>
        public bool BodyguardIsInApartment { get; private set; }

        /// <summary>True when the player is physically inside the apartment.</summary>
        public bool PlayerIsInsideApartment { get; private set; }

        /// <summary>
        /// Every reader takes this modulo the active list's length, so an index of 4 left from the
        /// 5-step MediumEnd list maps to step 0 of a 4-step list.
        /// </summary>
        private int  _routineIndex    = 0;
        /// <summary>
        /// Counts elapsed milliseconds upward from 0 and is compared against the current step's
        /// DurationMs.
        /// </summary>
        private int  _routineTimer    = 0;   // ms until next routine step
        /// <summary>
        /// Cleared whenever the step changes so PlayCurrentRoutine requests the new dictionary; it
        /// is set after the wait even if loading timed out.
        /// </summary>
        private bool _routineAnimLoaded = false;

        /// <summary>
        /// Tracks whether swimwear is on, so the outfit is swapped only when a step moves into or
        /// out of a bath step.
        /// </summary>
        private bool _bathOutfitApplied = false;
        /// <summary>
        /// Outfit read when the bodyguard is sent home; null until the first send, in which case
        /// restoring is skipped.
        /// </summary>
        private int[] _savedDrawables   = null;
        private int[] _savedTextures    = null;

        private Blip _apartmentBlip;

        // ────────────────────────────────────────────────────────────
        // ROUTINES per apartment type
        // ────────────────────────────────────────────────────────────

        static readonly RoutineStep[] LowEndRoutines = new RoutineStep[]
        {
            new RoutineStep("anim@scripted@island@rest_on_beach@male@", "idle_a",
                            30000, new Vector3(0f, 0f, 0f), 0f),   // relaxing on sofa
            new RoutineStep("anim@amb@office@lounge@male@idle_a", "idle_a",
                            20000, new Vector3(1f, 0.5f, 0f), 270f),
            new RoutineStep("amb@world_human_stand_mobile@male@base", "base",
                            15000, new Vector3(-1f, 0.5f, 0f), 180f), // on phone
            new RoutineStep("amb@world_human_leaning@male@wall@back@right_foot_up@idle_a", "idle_a",
                            20000, new Vector3(-1.5f, -1.0f, 0f), 90f),
        };

        static readonly RoutineStep[] MediumEndRoutines = new RoutineStep[]
        {
            new RoutineStep("amb@world_human_stand_mobile@male@base", "base",
                            20000, new Vector3(0f, 0f, 0f), 0f),   // phone
            new RoutineStep("anim@amb@office@lounge@male@idle_a", "idle_a",
                            30000, new Vector3(1.5f, -0.5f, 0f), 270f), // couch
            new RoutineStep("amb@world_human_drinking@beer@male@idle_a", "idle_a",
                            15000, new Vector3(0.5f, 0.5f, 0f), 180f), // drink by window
            new RoutineStep("amb@world_human_smoking@male@idle_a", "idle_a",
                            20000, new Vector3(-1f, 0.5f, 0f), 90f),
            new RoutineStep("amb@world_human_leaning@male@wall@back@right_foot_up@idle_a", "idle_a",
                            15000, new Vector3(-1.5f, -1.0f, 0f), 0f), // mirror/window
        };

        // ────────────────────────────────────────────────────────────
        // LIFECYCLE
        // ────────────────────────────────────────────────────────────

        public ApartmentManager(int savedApartmentId)
        {
            // Members that need an apartment test CurrentApartment for null and return or show a
            // message instead.
            CurrentApartment = ApartmentCatalog.GetById(savedApartmentId);
        }

        /// <summary>
        /// Only swaps the reference; it does not move the bodyguard or reset the routine, and an
        /// existing blip keeps marking the previous entrance until the next send.
        /// </summary>
        public void SetApartment(ApartmentInfo info)
        {
            CurrentApartment = info;
        }

        /// <summary>
        /// Returns -1 when no apartment is set, otherwise the id the catalog gives it.
        /// </summary>
        public int CurrentApartmentId()
            => CurrentApartment == null ? -1 : ApartmentCatalog.GetId(CurrentApartment);

        // ────────────────────────────────────────────────────────────
        // SEND TO APARTMENT
        // ────────────────────────────────────────────────────────────

        /// <summary>
        /// Called when the bodyguard is "sent home".
        /// </summary>
        public void SendBodyguardToApartment(Ped bodyguard)
        {
            if (bodyguard == null || !bodyguard.Exists()) return;
            if (CurrentApartment == null)
            {
                Notification.Show("~r~No apartment selected.");
                return;
            }

            // Fade out
            Function.Call(Hash.DO_SCREEN_FADE_OUT, 500);
            // Waiting a little longer than the 500 ms fade lets the screen be black before the
            // outfit and position change.
            Script.Wait(600);

            // Save current outfit
            BodyguardOutfitHandler.ReadOutfit(bodyguard, out _savedDrawables, out _savedTextures);

            StreamInApartmentIpl();

            // Clear current AI task
            bodyguard.Task.ClearAll();

            // Teleport into apartment
            Vector3 spawnPos = CurrentApartment.InteriorPosition + new Vector3(0f, 1f, 0f);
            // The bodyguard lands 1 unit along +Y from the interior origin; PlayCurrentRoutine
            // then moves him again to the first step's offset.
            TeleportPedToInterior(bodyguard, spawnPos, CurrentApartment.InteriorHeading);

            Script.Wait(300);

            // Start apartment routine
            _routineIndex     = 0;
            _routineTimer     = 0;
            _routineAnimLoaded = false;
            _bathOutfitApplied = false;
            PlayCurrentRoutine(bodyguard);

            // Set only after the first step is playing, so Update's routine and prompt checks
            // begin on a later tick.
            BodyguardIsInApartment = true;

            Function.Call(Hash.DO_SCREEN_FADE_IN, 500);

            CreateOrUpdateBlip();

            Notification.Show("~g~Bodyguard is at " + CurrentApartment.Name + ".");
        }

        // ────────────────────────────────────────────────────────────
        // UPDATE — call from main Tick()
        // ────────────────────────────────────────────────────────────

        public void Update(Ped bodyguard, Ped player)
        {
            if (!BodyguardIsInApartment) return;
            if (CurrentApartment == null) return;

            // ── Advance rotating routine ──────────────────────────
            if (bodyguard != null && bodyguard.Exists() && !PlayerIsInsideApartment)
            {
                // LastFrameTime is in seconds; at 0.033 s this adds 33 ms per tick, so a 30000 ms
                // step lasts about 910 ticks, and 16 ms is used when it reports zero.
                int frameDelta = Game.LastFrameTime > 0
                    ? (int)(Game.LastFrameTime * 1000f) : 16;

                // Skipped while the player is inside, so the current step's time freezes during a
                // visit.
                _routineTimer += frameDelta;

                var routines = GetActiveRoutines();
                RoutineStep current = routines[_routineIndex % routines.Length];

                if (_routineTimer >= current.DurationMs)
                {
                    _routineTimer = 0;
                    // Wraps after the last step, e.g. (3 + 1) % 4 = 0 for the low-end list.
                    _routineIndex = (_routineIndex + 1) % routines.Length;
                    _routineAnimLoaded = false;
                    PlayCurrentRoutine(bodyguard);
                }
            }

            // ── Check if player is near apartment entrance ────────
            float dist = Vector3.Distance(player.Position, CurrentApartment.EntrancePosition);
            // The prompt appears within 3.5 units of the entrance and only while the player is
            // outside.
            if (!PlayerIsInsideApartment && dist < 3.5f)
            {
                ShowEnterPrompt();
                if (Function.Call<bool>(Hash.IS_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.Context))
                    EnterApartment(player, bodyguard);
            }

            // ── Check if player is inside and wants to leave ──────
            if (PlayerIsInsideApartment)
            {
                ShowExitPrompt();
                if (Function.Call<bool>(Hash.IS_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.Context))
                    ExitApartment(player, bodyguard);
            }
        }

        /// <summary>
        /// Builds a literal help message through the STRING text entry; ~INPUT_CONTEXT~ is replaced
        /// by the button bound to the context control.
        /// </summary>
        void ShowEnterPrompt()
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
                "Press ~INPUT_CONTEXT~ to enter apartment");
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 0, false, true, -1);
        }

        void ShowExitPrompt()
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
                "Press ~INPUT_CONTEXT~ to leave apartment");
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 0, false, true, -1);
        }

        // ────────────────────────────────────────────────────────────
        // ENTER / EXIT
        // ────────────────────────────────────────────────────────────

        void EnterApartment(Ped player, Ped bodyguard)
        {
            Function.Call(Hash.DO_SCREEN_FADE_OUT, 500);
            Script.Wait(600);

            StreamInApartmentIpl();

            // Move player inside
            Vector3 playerSpawn = CurrentApartment.InteriorPosition + new Vector3(2f, 0f, 0f);
            // The player lands 2 units along +X from the interior origin, facing opposite the
            // interior heading.
            TeleportPedToInterior(player,
                playerSpawn,
                CurrentApartment.InteriorHeading + 180f);

            PlayerIsInsideApartment = true;

            // Bodyguard: stop routine and face the player
            if (bodyguard != null && bodyguard.Exists())
            {
                // Clearing tasks ends the looping animation before the turn, and with the timer
                // frozen the bodyguard stays facing the player until ExitApartment restarts the
                // routine.
                bodyguard.Task.ClearAll();
                bodyguard.Task.TurnTo(player);

                Script.Wait(200);
                Notification.Show("~g~Bodyguard: Welcome back, boss.");
            }

            Function.Call(Hash.DO_SCREEN_FADE_IN, 500);
        }

        void ExitApartment(Ped player, Ped bodyguard)
        {
            Function.Call(Hash.DO_SCREEN_FADE_OUT, 500);
            Script.Wait(600);

            // Move player outside
            player.Position = CurrentApartment.EntrancePosition;
            // Adding 180 turns the player to face opposite the stored entrance heading.
            player.Heading  = CurrentApartment.EntranceHeading + 180f;

            PlayerIsInsideApartment = false;

            // Bodyguard resumes his routine
            if (bodyguard != null && bodyguard.Exists())
            {
                // The timer restarts but the index does not, so the step interrupted by the visit
                // plays again in full.
                _routineTimer = 0;
                _routineAnimLoaded = false;
                PlayCurrentRoutine(bodyguard);
            }

            Function.Call(Hash.DO_SCREEN_FADE_IN, 500);
        }

        // ────────────────────────────────────────────────────────────
        // SWIMWEAR / BATH ROUTINE STEP
        // ────────────────────────────────────────────────────────────

        RoutineStep[] GetActiveRoutines()
        {
            if (CurrentApartment == null) return LowEndRoutines;
            return CurrentApartment.Type == ApartmentType.MediumEnd
                ? MediumEndRoutines
                : LowEndRoutines;
        }

        void PlayCurrentRoutine(Ped bodyguard)
        {
            if (bodyguard == null || !bodyguard.Exists()) return;
            if (CurrentApartment == null) return;

            var routines = GetActiveRoutines();
            var step = routines[_routineIndex % routines.Length];

            // A step counts as a bath step when its dictionary name contains "bath", a
            // case-sensitive ordinal match.
            bool isBathStep = step.AnimDict.Contains("bath");

            // ── Swimwear switch for bath/bubble steps ─────────────
            if (isBathStep && !_bathOutfitApplied)
            {
                // Clothes change only at the switch into or out of bath steps, so consecutive
                // steps of the same kind leave the outfit alone.
                ApplySwimwear(bodyguard);
                _bathOutfitApplied = true;
            }
            else if (!isBathStep && _bathOutfitApplied)
            {
                RestoreOutfit(bodyguard);
                _bathOutfitApplied = false;
            }

            // ── Load anim dictionary ──────────────────────────────
            if (!_routineAnimLoaded)
            {
                // Polls up to 40 times at 25 ms, about one second, then plays the animation
                // whether or not the dictionary finished loading.
                Function.Call(Hash.REQUEST_ANIM_DICT, step.AnimDict);
                int t = 0;
                while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, step.AnimDict) && t < 40)
                { Script.Wait(25); t++; }
                _routineAnimLoaded = true;
            }

            bodyguard.Task.ClearAll();

            // Stand at designated apartment position
            Vector3 pos = CurrentApartment.InteriorPosition + step.Offset;
            // Each step relocates the bodyguard to InteriorPosition plus the step offset, so he
            // jumps between spots rather than walking.
            TeleportPedToInterior(bodyguard, pos, step.Heading);

            // Duration -1 with flag 1 loops the animation until tasks are cleared, so the step
            // timer, not the animation, decides when to move on.
            Function.Call(Hash.TASK_PLAY_ANIM,
                bodyguard,
                step.AnimDict, step.AnimName,
                8.0f, -8.0f, -1, 1, 0f, false, false, false);
        }

        /// <summary>
        /// Only torso (11) and legs (4) change; other components keep their drawables, and
        /// RestoreOutfit later rewrites all components from the saved arrays.
        /// </summary>
        void ApplySwimwear(Ped bodyguard)
        {
            // Default swim shorts component (male): drawable 15 top, 21 legs
            Function.Call(Hash.SET_PED_COMPONENT_VARIATION, bodyguard, 11, 15, 0, 0); // torso
            Function.Call(Hash.SET_PED_COMPONENT_VARIATION, bodyguard, 4,  21, 0, 0); // legs
        }

        void RestoreOutfit(Ped bodyguard)
        {
            if (_savedDrawables == null || _savedTextures == null) return;
            // Writes every component index from 0 up to ComponentCount, so both saved arrays must
            // hold at least that many entries.
            for (int i = 0; i < BodyguardOutfitHandler.ComponentCount; i++)
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION,
                    bodyguard, i, _savedDrawables[i], _savedTextures[i], 0);
        }

        // ────────────────────────────────────────────────────────────
        // RECALL VIA CONTROLLER
        // ────────────────────────────────────────────────────────────

        /// <summary>
        /// Teleports the bodyguard from apartment to player's side.
        /// </summary>
        public void RecallBodyguard(Ped bodyguard, Ped player)
        {
            if (bodyguard == null || !bodyguard.Exists()) return;

            Function.Call(Hash.DO_SCREEN_FADE_OUT, 500);
            Script.Wait(600);

            bodyguard.Task.ClearAll();
            // A player inside the apartment is taken out to its entrance, as on leaving, since
            // the exit prompt ends with the recall.
            if (PlayerIsInsideApartment)
            {
                player.Position = CurrentApartment.EntrancePosition;
                player.Heading  = CurrentApartment.EntranceHeading + 180f;
            }
            // The bodyguard is placed about 2.5 units from the player, after any move of the
            // player, and faces the same way.
            bodyguard.Position = player.Position.Around(2.5f);
            bodyguard.Heading  = player.Heading;

            BodyguardIsInApartment = false;
            PlayerIsInsideApartment = false;
            _bathOutfitApplied = false;

            // The outfit is restored even when no bath step was active, rewriting every component
            // from the copy taken at send time.
            if (_savedDrawables != null && _savedTextures != null)
                RestoreOutfit(bodyguard);

            Function.Call(Hash.DO_SCREEN_FADE_IN, 500);

            RemoveBlip();
            // The interior is unloaded only after both peds have been moved out of it.
            StreamOutApartmentIpl();

            Notification.Show("~g~Bodyguard is with you.");
        }

        // ────────────────────────────────────────────────────────────
        // IPL STREAMING
        // ────────────────────────────────────────────────────────────

        void StreamInApartmentIpl()
        {
            if (!string.IsNullOrEmpty(CurrentApartment?.InteriorIpl))
                Function.Call(Hash.REQUEST_IPL, CurrentApartment.InteriorIpl);
        }

        void StreamOutApartmentIpl()
        {
            if (!string.IsNullOrEmpty(CurrentApartment?.InteriorIpl))
                Function.Call(Hash.REMOVE_IPL, CurrentApartment.InteriorIpl);
        }

        void TeleportPedToInterior(Ped ped, Vector3 pos, float heading)
        {
            // Uses the exact given coordinates; callers pass an interior origin plus a fixed or
            // per-step offset.
            Function.Call(Hash.SET_ENTITY_COORDS_NO_OFFSET,
                ped, pos.X, pos.Y, pos.Z, false, false, false);
            Script.Wait(100);
            ped.Heading = heading;

            int interior = Function.Call<int>(Hash.GET_INTERIOR_AT_COORDS,
                pos.X, pos.Y, pos.Z);
            // An interior id of 0 means no interior at the position; otherwise collision loading
            // is requested around the ped.
            if (interior != 0)
                Function.Call(Hash.SET_ENTITY_LOAD_COLLISION_FLAG, ped, true);
        }

        // ────────────────────────────────────────────────────────────
        // BLIP
        // ────────────────────────────────────────────────────────────

        void CreateOrUpdateBlip()
        {
            if (CurrentApartment == null) return;
            RemoveBlip();

            _apartmentBlip = World.CreateBlip(CurrentApartment.EntrancePosition);
            _apartmentBlip.Sprite     = BlipSprite.Standard;
            _apartmentBlip.Color      = BlipColor.Blue;
            _apartmentBlip.Name       = "Bodyguard – " + CurrentApartment.Name;
            _apartmentBlip.IsShortRange = false;
        }

        void RemoveBlip()
        {
            if (_apartmentBlip != null && _apartmentBlip.Exists())
                _apartmentBlip.Delete();
            // Reset to null even when the blip no longer existed, so later calls treat it as
            // absent.
            _apartmentBlip = null;
        }

        /// <summary>
        /// Cleans up the blip and interior but leaves the bodyguard, his outfit and the flags
        /// untouched.
        /// </summary>
        public void Dispose()
        {
            RemoveBlip();
            StreamOutApartmentIpl();
        }
    }
}
