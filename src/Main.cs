/*
 * Keeps one companion ped (the bodyguard) tied to the player as a game script. The constructor
 * hooks the tick, key-down and abort events, then builds the settings, the loaded save, a
 * controller, an apartment manager, a menu handler and a phone contact handler, all sharing that
 * one save object. Each tick runs the menu and phone handlers. While a name prompt is open, a tick
 * only redraws the prompt. Otherwise, when the bodyguard exists and is outside the apartment, it
 * drives following, combat, mirroring of the player's activity, kill counting and a timed save. On
 * abort the state is synced and saved before the handlers are disposed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using BodyguardMod.Config;
using BodyguardMod.Core;
using BodyguardMod.Data;
using BodyguardMod.Phone;
using BodyguardMod.Apartments;
using BodyguardMod.Outfits;
using BodyguardMod.UI;

namespace BodyguardMod
{
    public class Main : Script
    {
        private ModSettings _settings;
        /// <summary>
        /// The loaded save root: its Data goes to the controller, and the whole root goes to the
        /// menu and phone handlers, so all of them read and write the record that SaveManager.Save
        /// persists.
        /// </summary>
        private SaveDataRoot _saveRoot;
        private BodyguardController _controller;
        private ApartmentManager _apartmentManager;
        private MainMenuHandler _menuHandler;
        private iFruitContactHandler _iFruitHandler;

        /// <summary>
        /// Milliseconds of summed frame time between a recall request and the recall itself; 5000
        /// matches the "5..." in the notice.
        /// </summary>
        private const int RecallDelayMs = 5000;
        /// <summary>
        /// Milliseconds the player must be seen sitting before a seat search runs for the
        /// bodyguard.
        /// </summary>
        private const int SittingScanInterval = 2000;
        // The props that the bodyguard may sit on: chairs and benches.
        private static readonly HashSet<int> SeatModels = new HashSet<int>(Array.ConvertAll(new[]
        {
            "prop_chair_01a", "prop_chair_01b", "prop_chair_02", "prop_chair_03", "prop_chair_04a", "prop_chair_05",
            "prop_chair_06", "prop_chair_07", "prop_chair_08", "prop_chair_09", "prop_chair_10",
            "prop_off_chair_01", "prop_off_chair_03", "prop_off_chair_04", "prop_off_chair_05",
            "prop_table_03_chr", "prop_bench_01a", "prop_bench_01b", "prop_bench_01c", "prop_bench_02",
            "prop_bench_03", "prop_bench_04", "prop_bench_05", "prop_bench_06", "prop_bench_07",
            "prop_bench_08", "prop_bench_09", "prop_bench_10", "prop_bench_11", "prop_wait_bench_01",
        }, Game.GenerateHash));
        /// <summary>
        /// Milliseconds between autosaves, counted only while the bodyguard is outside the
        /// apartment, so time inside does not advance it.
        /// </summary>
        private const int AutoSaveInterval = 30000;

        /// <summary>
        /// Bodies already credited to the bodyguard; each scan drops peds that no longer exist.
        /// </summary>
        private readonly HashSet<Ped> _countedKills = new HashSet<Ped>();
        private int _killCheckTimer = 0;
        private const int KillCheckInterval = 500;

        private bool _recallCountdownActive = false;
        private int _recallCountdownMs = 0;

        /// <summary>
        /// Each flag marks that the bodyguard has been put into a mirrored state, so the entry
        /// branch runs once per player transition and the exit branch undoes it.
        /// </summary>
        private bool _syncShowerActive = false;
        private bool _syncSittingActive = false;
        private bool _syncSwimmingActive = false;
        private int _sittingScanTimer = 0;
        private int _autoSaveTimer = 0;
        /// <summary>
        /// Outfit snapshot written when shower or swim mirroring begins and put back when it ends.
        /// </summary>
        private int[] _syncOutfitDrawables = null;
        private int[] _syncOutfitTextures = null;

        private bool _waitingForName = false;
        private string _pendingName = "";
        /// <summary>
        /// Ped picked for recruiting while the name is typed; null means a new bodyguard is spawned
        /// on confirm.
        /// </summary>
        private Ped _pendingRecruitTarget = null;

        /// <summary>
        /// Handlers are attached before Initialize, so they stay attached even if loading fails
        /// partway; any field not yet built stays null, and each tick's empty catch absorbs what
        /// follows.
        /// </summary>
        public Main()
        {
            Tick += OnTick;
            KeyDown += OnKeyDown;
            Aborted += OnAborted;
            Initialize();
        }

        private void Initialize()
        {
            try
            {
                // Settings and the save must exist before the controller, and the controller
                // before both handlers that take it.
                _settings = new ModSettings();
                _saveRoot = SaveManager.Load();
                _controller = new BodyguardController(_saveRoot.Data, _settings);
                _apartmentManager = new ApartmentManager(_saveRoot.Data.Apartment);

                // The menu gets two callbacks, so it can start the naming prompt and the timed
                // recall that this class runs.
                _menuHandler = new MainMenuHandler(_controller, _settings, _saveRoot, _apartmentManager,
                    StartRecruitFlow,
                    StartRecallCountdown);

                _iFruitHandler = new iFruitContactHandler(_controller, _saveRoot, _apartmentManager);
                // The phone handler is set up once here, updated each tick and disposed on abort.
                _iFruitHandler.Initialize();

                // A bodyguard recorded in the save is spawned at load, and the save is written at
                // once.
                if (_saveRoot.Data.DoesBodyguardExist)
                {
                    _controller.Spawn(Game.Player.Character);
                    SaveManager.Save(_saveRoot);
                }

                Notification.Show("~g~Bodyguard Mod loaded.");
            }
            catch (Exception ex)
            {
                Notification.Show("~r~Bodyguard Mod failed to load: " + ex.Message);
            }
        }

        private void StartRecallCountdown()
        {
            // A second request during a countdown is ignored rather than restarting it.
            if (_recallCountdownActive) return;
            _recallCountdownActive = true;
            _recallCountdownMs = 0;
            Notification.Show("~y~Bodyguard incoming in 5...");
        }

        private void UpdateRecallCountdown(Ped player)
        {
            if (!_recallCountdownActive) return;
            // Each frame adds its length in milliseconds, and a frame reporting zero counts as 16
            // ms; at 16 ms per frame, 5000 ms takes 313 frames.
            _recallCountdownMs += Game.LastFrameTime > 0 ? (int)(Game.LastFrameTime * 1000) : 16;
            if (_recallCountdownMs >= RecallDelayMs)
            {
                // The flag is cleared before the recall so it fires once.
                _recallCountdownActive = false;
                _apartmentManager.RecallBodyguard(_controller.Bodyguard, player);
            }
        }

        private void OnTick(object sender, EventArgs e)
        {
            try
            {
                // These two run every frame, even with no bodyguard or during naming.
                _menuHandler.Process();
                _iFruitHandler.Update();

                Ped player = Game.Player.Character;

                // While naming, every later step is paused, the recall countdown and saves
                // included, until Enter or Escape ends the prompt.
                if (_waitingForName)
                {
                    ShowNameInputPrompt();
                    return;
                }

                if (!_controller.Exists)
                    return;

                // The apartment update comes first so the in-apartment check below sees this
                // frame's state.
                _apartmentManager.Update(_controller.Bodyguard, player);
                // The recall countdown runs wherever the bodyguard is, the apartment included.
                UpdateRecallCountdown(player);

                // While the bodyguard is in the apartment, following, combat, activity sync, kill
                // counting and autosave are all skipped.
                if (!_apartmentManager.BodyguardIsInApartment)
                {
                    _controller.FollowPlayer(player);
                    _controller.UpdateCombat(player);

                    // Drive assist needs both the setting and a vehicle reported by the
                    // controller.
                    if (_settings.DriveAssist && _controller.CurrentVehicle != null)
                        _controller.ProcessDriveAssist(_controller.CurrentVehicle);

                    if (_controller.AssassinationModeActive)
                        ProcessAssassinationMode(player);

                    if (_controller.DragPedActive)
                        ProcessDragPedHint(player);

                    SyncPlayerActivity(player);
                    SyncPlayerSitting(player);
                    SyncPlayerSwimming(player);

                    // Same frame-time rule as the recall countdown; the kill scan runs about twice
                    // a second, not every frame.
                    _killCheckTimer += Game.LastFrameTime > 0 ? (int)(Game.LastFrameTime * 1000) : 16;
                    if (_killCheckTimer >= KillCheckInterval)
                    {
                        _killCheckTimer = 0;
                        CheckForKills();
                    }

                    // Bodyguard state is copied into the save data every frame but reaches disk
                    // only on autosave, naming or abort.
                    _controller.SyncToSaveData();

                    _autoSaveTimer += Game.LastFrameTime > 0 ? (int)(Game.LastFrameTime * 1000) : 16;
                    if (_autoSaveTimer >= AutoSaveInterval)
                    {
                        _autoSaveTimer = 0;
                        // The apartment id is copied into the save data right before each save.
                        _saveRoot.Data.Apartment = _apartmentManager.CurrentApartmentId();
                        SaveManager.Save(_saveRoot);
                    }
                }
            }
            catch { }
        }

        private void ShowNameInputPrompt()
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, "STRING");
            // The prompt shows the name typed so far with a trailing underscore as a cursor,
            // rebuilt every frame.
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
                "Type bodyguard name then press ~INPUT_FRONTEND_ACCEPT~ to confirm: " + _pendingName + "_");
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 0, false, true, -1);
        }

        private void ProcessAssassinationMode(Ped player)
        {
            // Only the first living ped within 10 m, other than the player and the bodyguard, is
            // passed on each tick, in the order GetNearbyPeds returns.
            Ped[] nearby = World.GetNearbyPeds(player, 10f);
            foreach (Ped ped in nearby)
            {
                if (ped == player || ped == _controller.Bodyguard) continue;
                if (!ped.IsDead)
                {
                    _controller.AssassinateTarget(ped);
                    break;
                }
            }
        }

        private void ProcessDragPedHint(Ped player)
        {
            // Only the help text is shown here, using the same test as the drag key: a dead or
            // ragdolled ped within 3 m.
            Ped[] nearby = World.GetNearbyPeds(player, 3f);
            foreach (Ped ped in nearby)
            {
                if (ped == player || ped == _controller.Bodyguard) continue;
                if (ped.IsDead || ped.IsRagdoll)
                {
                    _controller.ShowDragPedHelpText();
                    break;
                }
            }
        }

        private void CheckForKills()
        {
            // The scan centres on the player, so the bodyguard's kills more than 30 m from the
            // player are not counted.
            Ped[] nearbyPeds = World.GetNearbyPeds(Game.Player.Character, 30f);
            // Bodies that are gone are forgotten, so a handle that the game hands out again counts.
            _countedKills.RemoveWhere(p => !p.Exists());
            foreach (Ped ped in nearbyPeds)
            {
                if (!ped.IsDead) continue;
                if (ped == Game.Player.Character || ped == _controller.Bodyguard) continue;
                // Only deaths the game attributes to the bodyguard ped itself pass the check
                // below.
                Ped killer = Function.Call<Ped>(Hash.GET_PED_SOURCE_OF_DEATH, ped);
                // Dead peds stay in range across scans, so each body that the bodyguard killed is
                // remembered and counted once.
                if (killer == _controller.Bodyguard && _countedKills.Add(ped))
                {
                    _controller.RegisterKill(true);
                }
            }
        }

        private void SyncPlayerActivity(Ped player)
        {
            if (!_controller.Exists) return;
            // Only the showering scenario is mirrored.
            bool isPlayerShowering = Function.Call<bool>(Hash.IS_PED_USING_SCENARIO, player, "WORLD_HUMAN_SHOWERING");
            if (isPlayerShowering && !_syncShowerActive)
            {
                _syncShowerActive = true;
                string dict = "amb@world_human_stand_mobile@male@base";
                Function.Call(Hash.REQUEST_ANIM_DICT, dict);
                int t = 0;
                // Waits up to 40 × 10 ms for the animation dictionary and plays the animation even
                // if it has not loaded; Script.Wait yields to the game inside this tick.
                while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, dict) && t < 40)
                {
                    Script.Wait(10);
                    t++;
                }
                // The bodyguard is moved to a point within 1.5 m of the player and plays the
                // animation until the exit branch clears its tasks.
                _controller.Bodyguard.Position = player.Position.Around(1.5f);
                Function.Call(Hash.TASK_PLAY_ANIM, _controller.Bodyguard, dict, "base", 8.0f, -8.0f, -1, 1, 0.0f, false, false, false);
                // Components 11 and 4 are set to fixed drawables for the shower and swim states.
                // The outfit worn before is kept and put back by the exit branches.
                BodyguardOutfitHandler.ReadOutfit(_controller.Bodyguard, out _syncOutfitDrawables, out _syncOutfitTextures);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, _controller.Bodyguard, 11, 15, 0, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, _controller.Bodyguard, 4, 21, 0, 0);
            }
            else if (!isPlayerShowering && _syncShowerActive)
            {
                _syncShowerActive = false;
                _controller.Bodyguard.Task.ClearAll();
                BodyguardOutfitHandler.ApplyOutfit(_controller.Bodyguard, _syncOutfitDrawables, _syncOutfitTextures);
                // Syncing after the restore makes the save hold the usual outfit, not the shower
                // one.
                _controller.SyncToSaveData();
            }
        }

        private void SyncPlayerSitting(Ped player)
        {
            if (!_controller.Exists) return;
            // Any of five seat scenarios counts as sitting.
            bool playerSitting = Function.Call<bool>(Hash.IS_PED_USING_SCENARIO, player, "PROP_HUMAN_SEAT_CHAIR") ||
                                 Function.Call<bool>(Hash.IS_PED_USING_SCENARIO, player, "PROP_HUMAN_SEAT_BENCH") ||
                                 Function.Call<bool>(Hash.IS_PED_USING_SCENARIO, player, "PROP_HUMAN_SEAT_ARMCHAIR") ||
                                 Function.Call<bool>(Hash.IS_PED_USING_SCENARIO, player, "PROP_HUMAN_SEAT_SOFA") ||
                                 Function.Call<bool>(Hash.IS_PED_USING_SCENARIO, player, "PROP_HUMAN_SEAT_LEDGE");
            if (playerSitting && !_syncSittingActive)
            {
                // The timer runs only while the player sits and the bodyguard does not; at 16 ms
                // per frame, 2000 ms is 125 frames.
                _sittingScanTimer += Game.LastFrameTime > 0 ? (int)(Game.LastFrameTime * 1000) : 16;
                if (_sittingScanTimer < SittingScanInterval) return;
                _sittingScanTimer = 0;
                // The flag is set before the search, so the search runs once; with no seat found,
                // the bodyguard plays the sit animation where it stands.
                _syncSittingActive = true;
                Prop bestChair = null;
                float bestDist = float.MaxValue;
                // Seats within 8 m of the bodyguard are considered, and those within 1.5 m of the
                // player are skipped so the player's seat is not taken. Of seats 1.0 m from the
                // player, 3 m from the guard and 5 m from the guard, the 3 m one wins.
                Prop[] props = World.GetNearbyProps(_controller.Bodyguard.Position, 8f);
                foreach (Prop p in props)
                {
                    if (p == null || !p.Exists() || !SeatModels.Contains(p.Model.Hash)) continue;
                    float distFromPlayer = Vector3.Distance(p.Position, player.Position);
                    if (distFromPlayer < 1.5f) continue;
                    float distFromGuard = Vector3.Distance(p.Position, _controller.Bodyguard.Position);
                    if (distFromGuard < bestDist) { bestDist = distFromGuard; bestChair = p; }
                }
                string sitDict = "anim@amb@office@lounge@male@idle_a";
                Function.Call(Hash.REQUEST_ANIM_DICT, sitDict);
                int st = 0;
                while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, sitDict) && st < 40) { Script.Wait(10); st++; }
                _controller.Bodyguard.Task.ClearAll();
                if (bestChair != null)
                {
                    // The bodyguard is placed 0.3 m above the seat's origin, facing the seat's
                    // heading.
                    _controller.Bodyguard.Position = bestChair.Position + new Vector3(0f, 0f, 0.3f);
                    _controller.Bodyguard.Heading = bestChair.Heading;
                }
                Function.Call(Hash.TASK_PLAY_ANIM, _controller.Bodyguard, sitDict, "idle_a", 4.0f, -4.0f, -1, 1, 0f, false, false, false);
            }
            else if (!playerSitting && _syncSittingActive)
            {
                _syncSittingActive = false;
                // Resetting the timer makes the next sit wait the full interval again.
                _sittingScanTimer = 0;
                _controller.Bodyguard.Task.ClearAll();
            }
        }

        private void SyncPlayerSwimming(Ped player)
        {
            if (!_controller.Exists) return;
            bool isPlayerInWater = player.IsInWater;
            if (isPlayerInWater && !_syncSwimmingActive)
            {
                _syncSwimmingActive = true;
                // Same outfit swap and snapshot as the shower state.
                BodyguardOutfitHandler.ReadOutfit(_controller.Bodyguard, out _syncOutfitDrawables, out _syncOutfitTextures);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, _controller.Bodyguard, 11, 15, 0, 0);
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, _controller.Bodyguard, 4, 21, 0, 0);
                _controller.Bodyguard.Task.ClearAll();
                // The bodyguard is moved within 2 m of the player, then follows at an offset of
                // (1.5, 0, 0) from the player.
                _controller.Bodyguard.Position = player.Position.Around(2f);
                Function.Call(Hash.TASK_FOLLOW_TO_OFFSET_OF_ENTITY, _controller.Bodyguard, player, 1.5f, 0f, 0f, 2f, -1, 2f, true);
            }
            else if (!isPlayerInWater && _syncSwimmingActive)
            {
                _syncSwimmingActive = false;
                _controller.Bodyguard.Task.ClearAll();
                BodyguardOutfitHandler.ApplyOutfit(_controller.Bodyguard, _syncOutfitDrawables, _syncOutfitTextures);
                // Syncing after the restore keeps the swim outfit out of the save.
                _controller.SyncToSaveData();
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // While naming, every key goes to the prompt; the menu and drag keys do nothing.
            if (_waitingForName)
            {
                if (e.KeyCode == Keys.Enter)
                {
                    string name = _pendingName.Trim();
                    // A blank name after trimming becomes "Bodyguard".
                    if (string.IsNullOrEmpty(name)) name = "Bodyguard";
                    _saveRoot.Data.BodyguardName = name;
                    _waitingForName = false;
                    // The picked ped is recruited if it still exists; otherwise a new bodyguard is
                    // spawned. In both cases the contact is registered and the save written.
                    if (_pendingRecruitTarget != null && _pendingRecruitTarget.Exists())
                        _controller.RecruitPed(_pendingRecruitTarget, Game.Player.Character);
                    else
                        _controller.Spawn(Game.Player.Character);
                    _pendingRecruitTarget = null;
                    _pendingName = "";
                    _iFruitHandler.RegisterContact();
                    _controller.SyncToSaveData();
                    _saveRoot.Data.Apartment = _apartmentManager.CurrentApartmentId();
                    SaveManager.Save(_saveRoot);
                    Notification.Show("~g~Bodyguard recruited as '" + name + "'!");
                    return;
                }
                if (e.KeyCode == Keys.Back)
                {
                    if (_pendingName.Length > 0) _pendingName = _pendingName.Substring(0, _pendingName.Length - 1);
                    return;
                }
                if (e.KeyCode == Keys.Escape)
                {
                    // Escape runs the same steps as Enter but keeps the default name and shows no
                    // notice.
                    _saveRoot.Data.BodyguardName = "Bodyguard";
                    _waitingForName = false;
                    if (_pendingRecruitTarget != null && _pendingRecruitTarget.Exists())
                        _controller.RecruitPed(_pendingRecruitTarget, Game.Player.Character);
                    else
                        _controller.Spawn(Game.Player.Character);
                    _pendingRecruitTarget = null;
                    _pendingName = "";
                    _iFruitHandler.RegisterContact();
                    _controller.SyncToSaveData();
                    _saveRoot.Data.Apartment = _apartmentManager.CurrentApartmentId();
                    SaveManager.Save(_saveRoot);
                    return;
                }
                // Only keys whose KeyCode name is one character are added, which are the letters
                // A–Z in upper case; '1' is "D1" and is skipped. Names stop at 20 characters.
                string key = e.KeyCode.ToString();
                if (key.Length == 1 && _pendingName.Length < 20) _pendingName += key;
                return;
            }

            if (e.KeyCode == _settings.MenuKey)
            {
                _menuHandler.OpenMainMenu();
            }
            else if (e.KeyCode == _settings.DragPedKey && _controller.Exists)
            {
                // Drags the first dead or ragdolled ped within 3 m, other than the player and the
                // bodyguard.
                Ped[] nearby = World.GetNearbyPeds(Game.Player.Character, 3f);
                foreach (Ped ped in nearby)
                {
                    // As in the hint scan, the player and the bodyguard are not bodies to drag.
                    if (ped == Game.Player.Character || ped == _controller.Bodyguard) continue;
                    if (ped.IsDead || ped.IsRagdoll)
                    {
                        _controller.DragPed(ped);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Given to the menu handler as its recruit callback. The saved name, if any, fills the
        /// prompt at the start.
        /// </summary>
        public void StartRecruitFlow(Ped target)
        {
            _pendingRecruitTarget = target;
            _pendingName = _saveRoot.Data.BodyguardName ?? "";
            _waitingForName = true;
            Notification.Show("~y~Type a name for your bodyguard then press ~INPUT_FRONTEND_ACCEPT~. Press Escape to skip.");
        }

        private void OnAborted(object sender, EventArgs e)
        {
            try
            {
                // Syncs before saving so the last state is written, then disposes. The null checks
                // cover fields left unset by a failed load, with -1 stored when there is no
                // apartment manager.
                _controller?.SyncToSaveData();
                _saveRoot.Data.Apartment = _apartmentManager?.CurrentApartmentId() ?? -1;
                SaveManager.Save(_saveRoot);
                _iFruitHandler?.Dispose();
                _apartmentManager?.Dispose();
                _controller?.Dismiss();
            }
            catch { }
        }
    }
}
