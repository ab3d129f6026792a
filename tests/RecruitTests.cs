using System.Linq;
using Xunit;

namespace BodyguardMod.Tests
{
    /// <summary>Recruiting, naming and dismissing the bodyguard (J3, J4).</summary>
    public class RecruitTests
    {
        [Fact]
        public void J3_RecruitTheLookedAtPedUnderTheTypedName()
        {
            using (var game = new Session())
            {
                game.Run("ped 0 5 0");
                Assert.Contains("[keyboard] Bodyguard", game.Menu(0));
                game.Run("keyboard Max", "tick");
                Assert.Contains("[notification] ~g~Bodyguard recruited as 'Max'!", game.Run("key Enter"));
                Assert.Matches(@"ped 2 at \(0.00, 5.00, 0.00\) heading 0 persistent .*weapons Pistol:0", game.State(2));
                Assert.Contains("[state] contact \"Max\"", game.Run("state"));
                Assert.Equal("Max", game.Data.BodyguardName);
                Assert.True(game.Data.DoesBodyguardExist);
            }
        }

        [Fact]
        public void CancellingTheKeyboardRecruitsNobodyAndEscapeTakesTheDefaultName()
        {
            using (var game = new Session())
            {
                game.Run("ped 0 5 0");
                game.Menu(0);
                Assert.Contains("[notification] ~r~Name entry cancelled.", game.Run("keyboard-cancel", "tick"));
                game.Run("key Enter", "tick");
                Assert.DoesNotContain("persistent", game.State(2));

                game.Menu(0);
                game.Run("keyboard Max", "tick", "key Escape");
                Assert.Contains("persistent", game.State(2));
                Assert.Contains("[state] contact \"Bodyguard\"", game.Run("state"));
                Assert.Equal("Bodyguard", game.Data.BodyguardName);
            }
        }

        [Fact]
        public void OnlyALivingPedInFrontWithinTenMetresIsRecruitedElseOneIsSpawned()
        {
            using (var game = new Session())
            {
                // Behind the player, past 10 m, dead, and 51 degrees off the player's facing.
                game.Run("ped 0 -5 0", "ped 0 12 0", "ped 0 4 0", "kill 4", "ped 5 4 0");
                game.Menu(0);
                game.Run("keyboard Max", "tick", "key Enter");
                foreach (int ped in new[] { 2, 3, 4, 5 })
                    Assert.DoesNotContain("persistent", game.State(ped));
                Assert.Contains("weapons Pistol:0", game.State(6));
            }
        }

        [Fact]
        public void TheTypedNameTakesLettersOnlyBackDeletesAndItStopsAtTwentyCharacters()
        {
            using (var game = new Session())
            {
                game.Menu(0);
                game.Run("keyboard Bo", "tick", "key Back", "key D1", "key Space");
                game.Run(Enumerable.Repeat("key X", 25).ToArray());
                game.Run("key Enter");
                Assert.Equal("B" + new string('X', 19), game.Data.BodyguardName);
            }
        }

        [Fact]
        public void J4_DismissRemovesTheBodyguardAndTheNextSaveSaysSo()
        {
            using (var game = new Session(Session.WithBodyguard))
            {
                Assert.Contains("[notification] Bodyguard dismissed.", game.Menu(1));
                Assert.Null(game.State(Session.Bodyguard));
                game.Run("quit");
                Assert.False(game.Data.DoesBodyguardExist);
            }
            using (var game = new Session(Session.WithBodyguard))
            {
                game.Run("kill 2");
                game.Menu(1);
                Assert.Null(game.State(Session.Bodyguard));
            }
        }
    }
}
