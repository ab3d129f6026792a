using Xunit;

namespace BodyguardMod.Tests
{
    /// <summary>Weapons, outfit and combat settings (J5, J6, J7).</summary>
    public class GearTests
    {
        [Fact]
        public void J5_ChosenWeaponsAndTintsReachTheBodyguardAndLastThroughSavesAndARestart()
        {
            using (var game = new Session(Session.WithBodyguard))
            {
                game.Menu(2);
                // Rifle: Carbine Rifle; Rifle Tint: Gold.
                game.Press("FrontendDown", "FrontendRight", "FrontendDown", "FrontendDown", "FrontendDown", "FrontendRight", "FrontendRight");
                Assert.Contains("weapons Pistol:0,CarbineRifle:2,SniperRifle:0 current Pistol", game.State(Session.Bodyguard));
                game.Run("tick 1875");
                Assert.Equal("Carbine Rifle", game.Data.RifleWeaponName);
                Assert.Equal(2, game.Data.RifleWeaponTint);
                game.Restart();
                Assert.Contains("weapons Pistol:0,CarbineRifle:2,SniperRifle:0", game.State(Session.Bodyguard));
            }
        }

        [Fact]
        public void AWeaponChosenWithNoBodyguardIsCarriedByTheNextOne()
        {
            using (var game = new Session())
            {
                game.Menu(2);
                game.Press("FrontendRight");
                game.Run("call Bodyguard", "tick");
                Assert.Contains("weapons CombatPistol:0,AssaultRifle:0,SniperRifle:0", game.State(Session.Bodyguard));
            }
        }

        [Fact]
        public void J6_OutfitChangesShowAtOnceAndSaveOutfitStoresThem()
        {
            using (var game = new Session(Session.WithBodyguard))
            {
                game.Menu(3);
                game.Press("FrontendRight");
                Assert.Contains("outfit 1/0 0/0 ", game.State(Session.Bodyguard));
                game.Press("FrontendDown", "FrontendRight");
                Assert.Contains("outfit 1/1 0/0 ", game.State(Session.Bodyguard));
                Assert.Contains("[notification] ~g~Outfit saved.", game.Press("FrontendUp", "FrontendUp", "FrontendUp", "FrontendAccept"));
                game.Run("quit");
                Assert.Equal(new[] { 1, 1 }, new[] { game.Data.OutfitDrawables[0], game.Data.OutfitTextures[0] });
            }
        }

        [Fact]
        public void J7_TheChosenCombatAbilityRangeAndRagdollAreApplied()
        {
            using (var game = new Session(Session.WithBodyguard))
            {
                string natives = game.Run("natives");
                Assert.Contains("SET_PED_COMBAT_ABILITY(2, 2)", natives);
                Assert.Contains("SET_PED_COMBAT_RANGE(2, 2)", natives);
                string menu = game.Menu(4);
                Assert.Contains("Combat Ability: < Professional >", menu);
                Assert.Contains("Combat Range: < Far >", menu);
                game.Press("FrontendRight", "FrontendDown", "FrontendRight", "FrontendDown", "FrontendAccept");
                natives = game.Run("natives");
                Assert.Contains("SET_PED_COMBAT_ABILITY(2, 0)", natives);
                Assert.Contains("SET_PED_COMBAT_RANGE(2, 0)", natives);
                game.Run("quit");
                Assert.Equal(0, game.Data.CombatAbility);
                Assert.Equal(0, game.Data.CombatRange);
                Assert.False(game.Data.BulletRagdoll);
            }
        }
    }
}
