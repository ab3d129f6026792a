/*
 * Builds and drives the bodyguard's LemonUI menus: a main menu plus weapon, outfit, combat,
 * apartment and stats submenus. Selections are written straight into the shared save data and then
 * pushed to the live bodyguard through the controller. Recruiting runs in two stages. The main
 * menu picks a ped in front of the player and opens the game keyboard for a name, and Process then
 * polls that keyboard each tick until the name is confirmed or cancelled. Recruitment and recall
 * themselves are handed back to the owner through callbacks.
 */
using System;
using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using LemonUI;
using LemonUI.Menus;
using BodyguardMod.Apartments;
using BodyguardMod.Combat;
using BodyguardMod.Config;
using BodyguardMod.Core;
using BodyguardMod.Data;
using BodyguardMod.Outfits;

namespace BodyguardMod.UI
{
    public class MainMenuHandler
    {
        /// <summary>
        /// All six menus share one ObjectPool. Navigation works by hiding one menu and showing
        /// another, and every submenu has a Back item that returns to the main menu.
        /// </summary>
        private NativeMenu _mainMenu;
        private NativeMenu _weaponMenu;
        private NativeMenu _outfitMenu;
        private NativeMenu _combatMenu;
        private NativeMenu _apartmentMenu;
        private NativeMenu _statsMenu;

        private readonly BodyguardController _controller;
        private readonly ModSettings _settings;
        private readonly SaveDataRoot _saveRoot;
        private readonly ApartmentManager _apartmentManager;
        /// <summary>
        /// These callbacks carry recruit and recall requests out to the owner instead of acting on
        /// them here.
        /// </summary>
        private readonly Action<Ped> _onRecruitRequested;
        private readonly Action _onRecallRequested;

        /// <summary>
        /// Exposes the same pool that Process drives.
        /// </summary>
        public ObjectPool Pool { get { return _pool; } }
        private readonly ObjectPool _pool = new ObjectPool();

        /// <summary>
        /// While true, Process runs the keyboard flow instead of the menus.
        /// </summary>
        private bool _awaitingNameInput = false;
        /// <summary>
        /// Held between opening the keyboard and reading its result. It stays null when no ped was
        /// found in front of the player.
        /// </summary>
        private Ped _pendingRecruitTarget = null;

        public MainMenuHandler(
            BodyguardController controller,
            ModSettings settings,
            SaveDataRoot saveRoot,
            ApartmentManager apartmentManager,
            Action<Ped> onRecruitRequested,
            Action onRecallRequested)
        {
            _controller = controller;
            _settings = settings;
            _saveRoot = saveRoot;
            _apartmentManager = apartmentManager;
            _onRecruitRequested = onRecruitRequested;
            _onRecallRequested = onRecallRequested;
            // Menus are built once here, so anything a menu shows from save data reflects the
            // values at construction; only Stats is built again each time it is opened.
            Build();
        }

        // -------------------------------------------------------------------
        // Build
        // -------------------------------------------------------------------

        private void Build()
        {
            _mainMenu = new NativeMenu("Bodyguard", "Manage your bodyguard");
            _weaponMenu = new NativeMenu("Weapons", "Configure bodyguard weapons");
            _outfitMenu = new NativeMenu("Outfit", "Change bodyguard outfit");
            _combatMenu = new NativeMenu("Combat", "Combat settings");
            _apartmentMenu = new NativeMenu("Apartment", "Send bodyguard to apartment");
            _statsMenu = new NativeMenu("Stats", "Bodyguard statistics");

            // A menu has to be in the pool to be shown at all, because Process only updates menus
            // through it.
            _pool.Add(_mainMenu);
            _pool.Add(_weaponMenu);
            _pool.Add(_outfitMenu);
            _pool.Add(_combatMenu);
            _pool.Add(_apartmentMenu);
            _pool.Add(_statsMenu);

            BuildMainMenu();
            BuildWeaponMenu();
            BuildOutfitMenu();
            BuildCombatMenu();
            BuildApartmentMenu();
            BuildStatsMenu();
        }

        private void BuildMainMenu()
        {
            NativeItem recruitItem = new NativeItem("Recruit Bodyguard", "Recruit the ped you are looking at, or spawn a default one");
            recruitItem.Activated += (s, e) =>
            {
                // Find nearest ped for possible recruitment
                Ped playerPed = Game.Player.Character;
                Ped nearestPed = null;
                // Only peds within 10 units of the player are considered.
                Ped[] nearby = World.GetNearbyPeds(playerPed, 10.0f);
                // This value is both the cone limit and the best angle so far, and the smallest
                // angle wins. A ped straight ahead gives dot 1 and angle 0. A dot of 0.8 gives
                // about 36.9 degrees and qualifies, while 0.6 gives about 53.1 degrees and is
                // skipped.
                float nearestAngle = 45.0f; // must be roughly in front

                foreach (Ped p in nearby)
                {
                    // Skipping the player and dead peds means only living peds can be picked.
                    if (p == playerPed || p.IsDead)
                    {
                        continue;
                    }
                    Vector3 toTarget = p.Position - playerPed.Position;
                    // Normalizing makes the dot product the cosine of the angle between the
                    // player's facing and the direction to the ped, which is what Acos expects.
                    toTarget.Normalize();
                    float dot = Vector3.Dot(playerPed.ForwardVector, toTarget);
                    float angle = (float)(Math.Acos(dot) * (180.0 / Math.PI));
                    if (angle < nearestAngle)
                    {
                        nearestAngle = angle;
                        nearestPed = p;
                    }
                }

                // The menu is hidden before the keyboard opens. If no ped qualified, null is
                // passed on as the target.
                _mainMenu.Visible = false;
                StartNameInputFlow(nearestPed);
            };

            NativeItem dismissItem = new NativeItem("Dismiss Bodyguard", "Dismiss and remove your bodyguard");
            dismissItem.Activated += (s, e) =>
            {
                _controller.Dismiss();
                Notification.Show("Bodyguard dismissed.");
            };

            NativeItem weaponMenuLink = new NativeItem("Weapons", "Configure weapons ~r~>>");
            weaponMenuLink.Activated += (s, e) =>
            {
                _mainMenu.Visible = false;
                _weaponMenu.Visible = true;
            };

            NativeItem outfitMenuLink = new NativeItem("Outfit", "Change outfit ~r~>>");
            outfitMenuLink.Activated += (s, e) =>
            {
                _mainMenu.Visible = false;
                _outfitMenu.Visible = true;
            };

            NativeItem combatMenuLink = new NativeItem("Combat Settings", "Tune combat behaviour ~r~>>");
            combatMenuLink.Activated += (s, e) =>
            {
                _mainMenu.Visible = false;
                _combatMenu.Visible = true;
            };

            NativeItem apartmentMenuLink = new NativeItem("Apartment", "Manage apartments ~r~>>");
            apartmentMenuLink.Activated += (s, e) =>
            {
                _mainMenu.Visible = false;
                _apartmentMenu.Visible = true;
            };

            NativeItem statsMenuLink = new NativeItem("Stats", "View bodyguard stats ~r~>>");
            statsMenuLink.Activated += (s, e) =>
            {
                // The stats are built again on each opening, so they show the values as they stand.
                _statsMenu.Clear();
                BuildStatsMenu();
                _mainMenu.Visible = false;
                _statsMenu.Visible = true;
            };

            // The checkbox starts from the mod setting, but changing it only sets the controller
            // flag and leaves the setting as it was.
            NativeCheckboxItem dragToggle = new NativeCheckboxItem("Drag Ped Mode", "Hold key to drag a downed ped", _settings.DragPed);
            dragToggle.CheckboxChanged += (s, e) => _controller.DragPedActive = dragToggle.Checked;

            NativeCheckboxItem assassinToggle = new NativeCheckboxItem("Assassination Mode", "Bodyguard will silently take out your crosshair target", _settings.Assassination);
            assassinToggle.CheckboxChanged += (s, e) => _controller.AssassinationModeActive = assassinToggle.Checked;

            _mainMenu.Add(recruitItem);
            _mainMenu.Add(dismissItem);
            _mainMenu.Add(weaponMenuLink);
            _mainMenu.Add(outfitMenuLink);
            _mainMenu.Add(combatMenuLink);
            _mainMenu.Add(apartmentMenuLink);
            _mainMenu.Add(statsMenuLink);
            _mainMenu.Add(dragToggle);
            _mainMenu.Add(assassinToggle);
        }

        /// <summary>
        /// Starts the first stage of recruiting by storing the target and raising the wait flag,
        /// then opens the game keyboard. UpdateNameInput completes the recruit once the keyboard
        /// returns a result.
        /// </summary>
        private void StartNameInputFlow(Ped target)
        {
            _pendingRecruitTarget = target;
            _awaitingNameInput = true;

            // The keyboard is prefilled with the saved name, or with the generic label when none
            // is saved.
            string defaultName = string.IsNullOrEmpty(_saveRoot.Data.BodyguardName) ? "Bodyguard" : _saveRoot.Data.BodyguardName;
            Screen.ShowSubtitle("~y~Enter bodyguard name then press ~INPUT_FRONTEND_ACCEPT~", 5000);
            // The final argument caps the entry at 32 characters.
            Function.Call(Hash.DISPLAY_ONSCREEN_KEYBOARD,
                1,
                "FMMC_KEY_TIP8",
                "",
                defaultName,
                "",
                "",
                "",
                32);
        }

        /// <summary>
        /// Runs on each Process call while the wait flag is set, and returns at once otherwise.
        /// </summary>
        private void UpdateNameInput()
        {
            if (!_awaitingNameInput)
            {
                return;
            }

            // All control actions in groups 0 and 2 are disabled on every tick of the wait, so
            // game input does not act while typing. Both exits below re-enable them.
            Function.Call(Hash.DISABLE_ALL_CONTROL_ACTIONS, 0);
            Function.Call(Hash.DISABLE_ALL_CONTROL_ACTIONS, 2);

            int keyboardState = Function.Call<int>(Hash.UPDATE_ONSCREEN_KEYBOARD);

            // State 1 is treated as a confirmed entry, and 2 or 3 as a cancel. Any other value
            // leaves the flag set, so polling continues on the next tick.
            if (keyboardState == 1)
            {
                string input = Function.Call<string>(Hash.GET_ONSCREEN_KEYBOARD_RESULT);
                // A blank entry keeps the old name but still recruits. Surrounding spaces are
                // trimmed, so "  Guard 1 " is saved as "Guard 1".
                if (!string.IsNullOrWhiteSpace(input))
                {
                    _saveRoot.Data.BodyguardName = input.Trim();
                }
                _awaitingNameInput = false;
                Function.Call(Hash.ENABLE_ALL_CONTROL_ACTIONS, 0);
                Function.Call(Hash.ENABLE_ALL_CONTROL_ACTIONS, 2);
                // The callback runs after controls are re-enabled. The target is cleared
                // afterwards so a later flow starts with no leftover ped.
                _onRecruitRequested?.Invoke(_pendingRecruitTarget);
                _pendingRecruitTarget = null;
            }
            else if (keyboardState == 2 || keyboardState == 3)
            {
                // Cancelling never calls the recruit callback and leaves the saved name unchanged.
                _awaitingNameInput = false;
                Function.Call(Hash.ENABLE_ALL_CONTROL_ACTIONS, 0);
                Function.Call(Hash.ENABLE_ALL_CONTROL_ACTIONS, 2);
                _pendingRecruitTarget = null;
                Notification.Show("~r~Name entry cancelled.");
            }
        }

        private void BuildWeaponMenu()
        {
            List<string> vehicleNames = new List<string>();
            // The list shows display names, so the catalog order sets the order of choices.
            foreach (BodyguardWeapon w in WeaponCatalog.VehicleWeapons) vehicleNames.Add(w.Name);
            // IndexOf returns -1 when the controller's current weapon is not in this catalog list,
            // and Math.Max turns that into the first entry.
            int vehicleIndex = Math.Max(0, WeaponCatalog.VehicleWeapons.IndexOf(_controller.VehicleWeapon));
            NativeListItem<string> vehicleList = new NativeListItem<string>("Sidearm", vehicleNames.ToArray());
            vehicleList.SelectedIndex = vehicleIndex;
            vehicleList.ItemChanged += (s, e) =>
            {
                // The choice is saved by its display name before the controller is asked to rearm.
                _saveRoot.Data.VehicleWeaponName = vehicleList.SelectedItem;
                _controller.ApplyWeapons();
            };

            List<string> rifleNames = new List<string>();
            foreach (BodyguardWeapon w in WeaponCatalog.RifleWeapons) rifleNames.Add(w.Name);
            int rifleIndex = Math.Max(0, WeaponCatalog.RifleWeapons.IndexOf(_controller.RifleWeapon));
            NativeListItem<string> rifleList = new NativeListItem<string>("Rifle", rifleNames.ToArray());
            rifleList.SelectedIndex = rifleIndex;
            rifleList.ItemChanged += (s, e) =>
            {
                _saveRoot.Data.RifleWeaponName = rifleList.SelectedItem;
                _controller.ApplyWeapons();
            };

            List<string> sniperNames = new List<string>();
            foreach (BodyguardWeapon w in WeaponCatalog.SniperWeapons) sniperNames.Add(w.Name);
            int sniperIndex = Math.Max(0, WeaponCatalog.SniperWeapons.IndexOf(_controller.SniperWeapon));
            NativeListItem<string> sniperList = new NativeListItem<string>("Sniper", sniperNames.ToArray());
            sniperList.SelectedIndex = sniperIndex;
            sniperList.ItemChanged += (s, e) =>
            {
                _saveRoot.Data.SniperWeaponName = sniperList.SelectedItem;
                _controller.ApplyWeapons();
            };

            // A tint is stored as its position in this array, from 0 to 7. The same array backs
            // all three tint rows.
            string[] tints = { "Default", "Green", "Gold", "Pink", "Army", "LSPD", "Orange", "Platinum" };

            NativeListItem<string> vehicleTint = new NativeListItem<string>("Sidearm Tint", tints);
            // Out-of-range saved tints are clamped only for display: a saved 9 shows as Platinum
            // at position 7, and -1 shows as Default.
            vehicleTint.SelectedIndex = Math.Max(0, Math.Min(_saveRoot.Data.VehicleWeaponTint, tints.Length - 1));
            vehicleTint.ItemChanged += (s, e) =>
            {
                _saveRoot.Data.VehicleWeaponTint = vehicleTint.SelectedIndex;
                _controller.ApplyWeapons();
            };

            NativeListItem<string> rifleTint = new NativeListItem<string>("Rifle Tint", tints);
            rifleTint.SelectedIndex = Math.Max(0, Math.Min(_saveRoot.Data.RifleWeaponTint, tints.Length - 1));
            rifleTint.ItemChanged += (s, e) =>
            {
                _saveRoot.Data.RifleWeaponTint = rifleTint.SelectedIndex;
                _controller.ApplyWeapons();
            };

            NativeListItem<string> sniperTint = new NativeListItem<string>("Sniper Tint", tints);
            sniperTint.SelectedIndex = Math.Max(0, Math.Min(_saveRoot.Data.SniperWeaponTint, tints.Length - 1));
            sniperTint.ItemChanged += (s, e) =>
            {
                _saveRoot.Data.SniperWeaponTint = sniperTint.SelectedIndex;
                _controller.ApplyWeapons();
            };

            NativeItem applyItem = new NativeItem("Apply Weapon Changes", "Rearm bodyguard with current selection");
            // Repeats the call every list change already makes, rearming from whatever is saved.
            applyItem.Activated += (s, e) => _controller.ApplyWeapons();

            NativeItem backItem = new NativeItem("~ Back ~");
            backItem.Activated += (s, e) =>
            {
                _weaponMenu.Visible = false;
                _mainMenu.Visible = true;
            };

            _weaponMenu.Add(vehicleList);
            _weaponMenu.Add(rifleList);
            _weaponMenu.Add(sniperList);
            _weaponMenu.Add(vehicleTint);
            _weaponMenu.Add(rifleTint);
            _weaponMenu.Add(sniperTint);
            _weaponMenu.Add(applyItem);
            _weaponMenu.Add(backItem);
        }

        private void BuildOutfitMenu()
        {
            // Component names for labels
            string[] componentNames = new string[]
            {
                "Face", "Mask", "Hair", "Torso", "Legs", "Bags",
                "Shoes", "Accessories", "Undershirt", "Body Armor", "Decals", "Tops"
            };

            // Two rows per component give 24 list rows, followed by Save and Back.
            for (int i = 0; i < BodyguardOutfitHandler.ComponentCount; i++)
            {
                // The copy gives each handler its own component index, instead of all of them
                // sharing the final value of the loop variable.
                int index = i;

                NativeListItem<int> drawableItem = new NativeListItem<int>(
                    componentNames[i] + " Drawable",
                    GetRange(0, 50));
                // Drawable choices run from 0 to 49, and each list value equals its position, so
                // the clamped saved value serves directly as the index. A saved 60 shows as 49.
                drawableItem.SelectedIndex = Math.Max(0, Math.Min(_saveRoot.Data.OutfitDrawables[index], 49));
                drawableItem.ItemChanged += (s, e) =>
                {
                    // One change rewrites all twelve components from the saved arrays on a live
                    // bodyguard. With no bodyguard, only the save data changes.
                    _saveRoot.Data.OutfitDrawables[index] = drawableItem.SelectedItem;
                    if (_controller.Exists)
                    {
                        BodyguardOutfitHandler.ApplyOutfit(_controller.Bodyguard, _saveRoot.Data.OutfitDrawables, _saveRoot.Data.OutfitTextures);
                    }
                };

                NativeListItem<int> textureItem = new NativeListItem<int>(
                    componentNames[i] + " Texture",
                    GetRange(0, 10));
                // Texture choices work the same way, running from 0 to 9, so a saved 12 shows as
                // 9.
                textureItem.SelectedIndex = Math.Max(0, Math.Min(_saveRoot.Data.OutfitTextures[index], 9));
                textureItem.ItemChanged += (s, e) =>
                {
                    _saveRoot.Data.OutfitTextures[index] = textureItem.SelectedItem;
                    if (_controller.Exists)
                    {
                        BodyguardOutfitHandler.ApplyOutfit(_controller.Bodyguard, _saveRoot.Data.OutfitDrawables, _saveRoot.Data.OutfitTextures);
                    }
                };

                _outfitMenu.Add(drawableItem);
                _outfitMenu.Add(textureItem);
            }

            NativeItem saveItem = new NativeItem("Save Outfit", "Save current outfit to file");
            saveItem.Activated += (s, e) =>
            {
                // With no bodyguard nothing is saved and no message appears.
                if (_controller.Exists)
                {
                    int[] drawables;
                    int[] textures;
                    // The live ped's values replace both saved arrays, but the rows above keep the
                    // positions they already show.
                    BodyguardOutfitHandler.ReadOutfit(_controller.Bodyguard, out drawables, out textures);
                    _saveRoot.Data.OutfitDrawables = drawables;
                    _saveRoot.Data.OutfitTextures = textures;
                    Notification.Show("~g~Outfit saved.");
                }
            };

            NativeItem backItem = new NativeItem("~ Back ~");
            backItem.Activated += (s, e) =>
            {
                _outfitMenu.Visible = false;
                _mainMenu.Visible = true;
            };

            _outfitMenu.Add(saveItem);
            _outfitMenu.Add(backItem);
        }

        /// <summary>
        /// Returns count consecutive integers starting at start; for example, GetRange(0, 3) gives
        /// 0, 1, 2.
        /// </summary>
        private int[] GetRange(int start, int count)
        {
            int[] result = new int[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = start + i;
            }
            return result;
        }

        private void BuildCombatMenu()
        {
            string[] abilityNames = { "Poor", "Average", "Professional" };
            NativeListItem<string> abilityList = new NativeListItem<string>("Combat Ability", abilityNames);
            // Ability and range are stored as the chosen position, from 0 to 2, and clamped into
            // that range for display.
            abilityList.SelectedIndex = Math.Max(0, Math.Min(_saveRoot.Data.CombatAbility, 2));
            abilityList.ItemChanged += (s, e) =>
            {
                // The save is written before ApplyCombatAttributes is called, so the controller is
                // invoked after the new value is in place.
                _saveRoot.Data.CombatAbility = abilityList.SelectedIndex;
                _controller.ApplyCombatAttributes();
            };

            string[] rangeNames = { "Near", "Medium", "Far" };
            NativeListItem<string> rangeList = new NativeListItem<string>("Combat Range", rangeNames);
            rangeList.SelectedIndex = Math.Max(0, Math.Min(_saveRoot.Data.CombatRange, 2));
            rangeList.ItemChanged += (s, e) =>
            {
                _saveRoot.Data.CombatRange = rangeList.SelectedIndex;
                _controller.ApplyCombatAttributes();
            };

            // The checkbox starts from the saved flag, and each toggle saves the flag before
            // calling ApplyRagdollSettings.
            NativeCheckboxItem ragdollCheck = new NativeCheckboxItem("Bullet Ragdoll", "Bodyguard ragdolls when shot", _saveRoot.Data.BulletRagdoll);
            ragdollCheck.CheckboxChanged += (s, e) =>
            {
                _saveRoot.Data.BulletRagdoll = ragdollCheck.Checked;
                _controller.ApplyRagdollSettings();
            };

            NativeItem backItem = new NativeItem("~ Back ~");
            backItem.Activated += (s, e) =>
            {
                _combatMenu.Visible = false;
                _mainMenu.Visible = true;
            };

            _combatMenu.Add(abilityList);
            _combatMenu.Add(rangeList);
            _combatMenu.Add(ragdollCheck);
            _combatMenu.Add(backItem);
        }

        private void BuildApartmentMenu()
        {
            string[] apartmentNames = { "Low End", "Medium End", "Stilt House" };
            NativeListItem<string> typeList = new NativeListItem<string>("Apartment Type", apartmentNames);

            // typeMap is read by list position, so its order must match apartmentNames.
            ApartmentType[] typeMap = { ApartmentType.LowEnd, ApartmentType.MediumEnd, ApartmentType.StiltHouse };

            NativeItem sendItem = new NativeItem("Send Bodyguard to Apartment", "Bodyguard goes to apartment and does chores");
            sendItem.Activated += (s, e) =>
            {
                // Sending requires a live bodyguard; otherwise only a warning is shown.
                if (!_controller.Exists)
                {
                    Notification.Show("~r~No bodyguard to send.");
                    return;
                }
                ApartmentType selected = typeMap[typeList.SelectedIndex];
                List<ApartmentInfo> available = ApartmentCatalog.GetByType(selected);
                // An apartment type with no catalog entries is reported and nothing is sent.
                if (available.Count == 0)
                {
                    Notification.Show("~r~No apartments of that type.");
                    return;
                }
                // Only the first catalog entry of the chosen type is ever used.
                _apartmentManager.SetApartment(available[0]);
                _apartmentManager.SendBodyguardToApartment(_controller.Bodyguard);
            };

            NativeItem recallItem = new NativeItem("Recall Bodyguard", "Bring bodyguard back from apartment");
            recallItem.Activated += (s, e) =>
            {
                if (!_controller.Exists)
                {
                    Notification.Show("~r~No bodyguard to recall.");
                    return;
                }
                // The recall itself belongs to the owner's callback. The existence check here only
                // decides whether to warn.
                _onRecallRequested?.Invoke();
            };

            NativeItem backItem = new NativeItem("~ Back ~");
            backItem.Activated += (s, e) =>
            {
                _apartmentMenu.Visible = false;
                _mainMenu.Visible = true;
            };

            _apartmentMenu.Add(typeList);
            _apartmentMenu.Add(sendItem);
            _apartmentMenu.Add(recallItem);
            _apartmentMenu.Add(backItem);
        }

        /// <summary>
        /// Runs at construction and again on each opening of Stats.
        /// </summary>
        private void BuildStatsMenu()
        {
            BodyguardSaveData d = _saveRoot.Data;

            // Values are copied into the item text when the menu is built, so they do not change
            // while it stays open.
            _statsMenu.Add(new NativeItem("Rank", string.Format("Rank: {0}", d.BodyguardRank)));
            _statsMenu.Add(new NativeItem("Total Kills", d.TotalKillCount.ToString()));
            _statsMenu.Add(new NativeItem("Combat Kills", d.CombatKillCount.ToString()));
            _statsMenu.Add(new NativeItem("Health", d.Health.ToString()));
            _statsMenu.Add(new NativeItem("Armour", d.Armour.ToString()));

            NativeItem backItem = new NativeItem("~ Back ~");
            backItem.Activated += (s, e) =>
            {
                _statsMenu.Visible = false;
                _mainMenu.Visible = true;
            };
            _statsMenu.Add(backItem);
        }

        public void OpenMainMenu()
        {
            // Only sets visibility; the menu is handled once Process runs the pool.
            _mainMenu.Visible = true;
        }

        /// <summary>
        /// Meant to run every tick. While a name is being typed the pool is skipped, so no menu is
        /// processed until the keyboard closes.
        /// </summary>
        public void Process()
        {
            if (_awaitingNameInput)
            {
                UpdateNameInput();
            }
            else
            {
                _pool.Process();
            }
        }
    }
}
