using BodyguardMod.Apartments;
using GTA.Math;
using Xunit;

namespace BodyguardMod.Tests
{
    /// <summary>The apartment: sending, visiting, recalling, the routine and the saved id (J8, J9, J10).</summary>
    public class ApartmentTests
    {
        private const string BeachRest = "\"anim@scripted@island@rest_on_beach@male@\"";
        private const string Lounge = "\"anim@amb@office@lounge@male@idle_a\"";

        /// <summary>Sends the bodyguard to the first Low End apartment, the Modern Hotel Room.</summary>
        private static string Send(Session game)
        {
            game.Menu(5);
            return game.Press("FrontendDown", "FrontendAccept");
        }

        [Fact]
        public void J8_SendPutsTheBodyguardInsideWithHisRoutineAndABlip()
        {
            using (var game = new Session(Session.WithBodyguard))
            {
                Assert.Contains("[notification] ~g~Bodyguard is at Modern Hotel Room.", Send(game));
                Assert.Matches(@"at \(-292.60, -806.86, 85.21\) .*task TASK_PLAY_ANIM\(2, " + BeachRest, game.State(Session.Bodyguard));
                string state = game.Run("state");
                Assert.Contains("at (-292.60, -806.80, 75.00) sprite Standard color Blue", state);
                game.Run("tick 1875");
                Assert.Matches(@"at \(-291.60, -806.36, 85.21\) .*task TASK_PLAY_ANIM\(2, " + Lounge, game.State(Session.Bodyguard));
                Assert.DoesNotContain("REQUEST_IPL", game.Run("natives"));
            }
        }

        [Fact]
        public void TheRoutineMovesOnAfterEachStepsDurationAndPausesWhileThePlayerIsInside()
        {
            using (var game = new Session(Session.WithBodyguard))
            {
                Send(game);
                game.Run("tick 1873");
                Assert.Contains(BeachRest, game.State(Session.Bodyguard));
                game.Run("tick");
                Assert.Contains(Lounge, game.State(Session.Bodyguard));
                game.Run("player -292.6 -806.8 75");
                game.Press("Context");
                game.Run("tick 2000");
                game.Press("Context");
                Assert.Contains(Lounge, game.State(Session.Bodyguard));
            }
        }

        [Fact]
        public void J9_VisitingTheApartmentTakesThePlayerInAndBackOut()
        {
            using (var game = new Session(Session.WithBodyguard))
            {
                Send(game);
                Assert.Contains("[help] Press ~INPUT_CONTEXT~ to enter apartment", game.Run("player -292.6 -806.8 75", "tick"));
                Assert.Contains("[notification] ~g~Bodyguard: Welcome back, boss.", game.Press("Context"));
                Assert.Contains("at (-290.60, -806.86, 85.21)", game.State(1));
                Assert.Contains("task TASK_TURN_PED_TO_FACE_ENTITY(2, 1, -1)", game.State(Session.Bodyguard));
                game.Press("Context");
                Assert.Contains("at (-292.60, -806.80, 75.00) heading 180", game.State(1));
                Assert.Contains("task TASK_PLAY_ANIM(2, " + BeachRest, game.State(Session.Bodyguard));
            }
        }

        [Fact]
        public void J10_RecallBringsTheBodyguardBackFromTheApartmentAfterFiveSeconds()
        {
            const string data = "{\"Data\":{\"DoesBodyguardExist\":true,\"OutfitDrawables\":[0,0,0,3,0,0,0,0,0,0,0,0]}}";
            ApartmentCatalog.LowEnd[0].InteriorIpl = "hotel_room_ipl";
            try
            {
                using (var game = new Session(data))
                {
                    Send(game);
                    Assert.Contains("REQUEST_IPL(\"hotel_room_ipl\")", game.Run("natives"));
                    Assert.Contains("[notification] ~y~Bodyguard incoming in 5...", game.Press("FrontendDown", "FrontendAccept"));
                    Assert.DoesNotContain("Bodyguard is with you.", game.Run("tick 311"));
                    Assert.Contains("[notification] ~g~Bodyguard is with you.", game.Run("tick"));
                    Assert.Equal(2.5f, Vector3.Distance(game.Position(Session.Bodyguard), Vector3.Zero), 2);
                    Assert.Contains("outfit 0/0 0/0 0/0 3/0 ", game.State(Session.Bodyguard));
                    Assert.DoesNotContain("[state] blip", game.Run("state"));
                    Assert.Contains("REMOVE_IPL(\"hotel_room_ipl\")", game.Run("natives"));
                }
                using (var game = new Session(Session.WithBodyguard))
                {
                    Send(game);
                    game.Run("player -292.6 -806.8 75", "tick");
                    game.Press("Context", "FrontendDown", "FrontendAccept");
                    game.Run("tick 320");
                    Assert.Contains("at (-292.60, -806.80, 75.00) heading 180", game.State(1));
                    Assert.Equal(2.5f, Vector3.Distance(game.Position(Session.Bodyguard), game.Position(1)), 2);
                }
            }
            finally
            {
                ApartmentCatalog.LowEnd[0].InteriorIpl = string.Empty;
            }
        }

        [Fact]
        public void RecallWorksOutsideTheApartmentAndSendAndRecallNeedABodyguard()
        {
            using (var game = new Session(Session.WithBodyguard))
            {
                game.Run("player 50 0 0");
                game.Menu(5);
                game.Press("FrontendDown", "FrontendDown", "FrontendAccept");
                Assert.Contains("Bodyguard is with you.", game.Run("tick 320"));
                Assert.Equal(2.5f, Vector3.Distance(game.Position(Session.Bodyguard), new Vector3(50f, 0f, 0f)), 2);
            }
            using (var game = new Session())
            {
                game.Menu(5);
                Assert.Contains("[notification] ~r~No bodyguard to send.", game.Press("FrontendDown", "FrontendAccept"));
                Assert.Contains("[notification] ~r~No bodyguard to recall.", game.Press("FrontendDown", "FrontendAccept"));
            }
        }

        [Fact]
        public void TheApartmentIdIsSavedAndRestoredAndAnIdOutOfRangeGivesNone()
        {
            var all = new System.Collections.Generic.List<ApartmentInfo>(ApartmentCatalog.LowEnd);
            all.AddRange(ApartmentCatalog.MediumEnd);
            all.AddRange(ApartmentCatalog.StiltHouse);
            foreach (ApartmentInfo apartment in all)
                Assert.Same(apartment, ApartmentCatalog.GetById(ApartmentCatalog.GetId(apartment)));
            Assert.Same(ApartmentCatalog.NONE, ApartmentCatalog.GetById(all.Count));

            using (var game = new Session(Session.WithBodyguard))
            {
                game.Menu(5);
                Assert.Contains("Bodyguard is at Modern Casual Apartment.", game.Press("FrontendRight", "FrontendDown", "FrontendAccept"));
                game.Restart();
                game.Run("quit");
                Assert.Equal(4, game.Data.Apartment);
            }
            using (var game = new Session("{\"Data\":{\"Apartment\":99}}"))
            {
                game.Run("quit");
                Assert.Equal(-1, game.Data.Apartment);
            }
        }
    }
}
