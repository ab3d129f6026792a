/*
 * Drives the mod through a Session with typed host commands and checks data.json or the printed
 * lines. One test seeds a save and waits for the autosave; the other calls the contact through
 * spawn, recall, death and quit.
 */
using System.IO;
using Xunit;

namespace BodyguardMod.Tests
{
    /// <summary>Saving and the phone (J18, J19).</summary>
    public class SaveAndPhoneTests
    {
        [Fact]
        public void J18_TheAutosaveAfterThirtySecondsHoldsTheBodyguard()
        {
            const string data = "{\"Data\":{\"DoesBodyguardExist\":true,\"BodyguardName\":\"Max\",\"BodyguardModelHash\":5,\"Health\":180,"
                + "\"Armour\":30,\"SniperWeaponName\":\"Heavy Sniper\",\"SniperWeaponTint\":3,\"TotalKillCount\":4,\"CombatKillCount\":2,"
                + "\"OutfitDrawables\":[0,0,0,3,0,0,0,0,0,0,0,0]}}";
            using (var game = new Session(data))
            {
                // The seeded file is deleted after loading, so any file found later was written by
                // the mod.
                File.Delete("scripts/BodyGuard/data.json");
                // After 1874 ticks nothing has been written yet; the next tick must write it.
                game.Run("tick 1874");
                Assert.Null(game.DataJson);
                game.Run("tick");
                var saved = game.Data;
                // Fields absent from the seed come back as "Pistol" and -1, beside the seeded
                // values.
                Assert.Equal(new object[] { true, "Max", 5u, 180, 30, "Pistol", "Heavy Sniper", 3, 4, 2, 3, -1 },
                    new object[] { saved.DoesBodyguardExist, saved.BodyguardName, saved.BodyguardModelHash, saved.Health, saved.Armour,
                        saved.VehicleWeaponName, saved.SniperWeaponName, saved.SniperWeaponTint, saved.TotalKillCount,
                        saved.CombatKillCount, saved.OutfitDrawables[3], saved.Apartment });
            }
        }

        [Fact]
        public void J19_CallingTheContactSpawnsOrRecallsTheBodyguardUntilTheScriptEnds()
        {
            using (var game = new Session("{\"Data\":{\"BodyguardModelHash\":411185872}}"))
            {
                Assert.Contains("[state] contact \"Bodyguard\" icon Ashley active", game.Run("state"));
                Assert.Contains("[notification] ~g~Bodyguard: I'm on my way.", game.Run("call Bodyguard", "tick"));
                Assert.Contains("model 411185872", game.State(Session.Bodyguard));
                // With the bodyguard already spawned, a call moves it toward the player at (40, 0,
                // 0), so its x coordinate starts with 4.
                Assert.Contains("[notification] ~g~Bodyguard: On my way, boss.", game.Run("player 40 0 0", "call Bodyguard", "tick"));
                Assert.Contains("at (4", game.State(Session.Bodyguard));
                game.Run("kill 2", "call Bodyguard", "tick");
                // Once ped 2 is killed, a new call leaves the dead ped no longer marked
                // persistent.
                Assert.DoesNotContain("persistent", game.State(Session.Bodyguard));
                game.Run("quit");
                // After the script quits, the contact is gone and calls go unanswered.
                Assert.DoesNotContain("[state] contact", game.Run("state"));
                Assert.Contains("[phone] Bodyguard: no answer", game.Run("call Bodyguard", "tick"));
            }
        }
    }
}
