using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;
using static Merger.Tests.GameDriver;

namespace Merger.Tests
{
    public class SaveTests : GameTest
    {
        /// <summary>
        /// The gamertag of this profile names the level and medal save files.
        /// </summary>
        static void ChooseDevice()
        {
            Game1.openDeviceWithPlayer(PlayerIndex.One);
            Game1.gamerProfile = Gamer.SignedInGamers[PlayerIndex.One];
        }

        [Fact]
        public void ScoresAreRankedInATableOfTenThatSurvivesARestart()
        {
            Reset();
            ChooseDevice();
            // A fresh table holds ten entries, with a single nonzero default score first.
            Assert.Equal(new[] { 49984, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, Game1.DoLoadGame().Select(s => s.Score));

            Game1.DoSaveGame(new SaveGameData { PlayerName = "first", Score = 300 });
            Game1.DoSaveGame(new SaveGameData { PlayerName = "second", Score = 500 });
            // This score ties with "first". The newer entry ranks above the older one in the table
            // checked below.
            Game1.DoSaveGame(new SaveGameData { PlayerName = "third", Score = 300 });
            Game1.DoSaveGame(new SaveGameData { PlayerName = "best", Score = 60000 });

            // A new device reads the same files, as the next start of the game does.
            Game1.device2 = null;
            ChooseDevice();
            var table = Game1.DoLoadGame();
            Assert.Equal(10, table.Count);
            // After the five named entries, the rest of the table has empty names.
            Assert.Equal(new[] { "best", "Taldavex", "second", "third", "first", "" }, table.Take(6).Select(s => s.PlayerName));
        }

        [Fact]
        public void WithoutADeviceNothingIsSavedAndDefaultsAreLoaded()
        {
            Reset();
            Game1.DoSaveGame(new SaveGameData { PlayerName = "lost", Score = 100 });
            Game1.DoSaveMedalData(Medal.REACH_LOW, Game1.screenManager, PlayerIndex.One);
            Game1.DoSaveLevelData("Easy", "Level 1");

            Assert.Empty(Game1.DoLoadGame());
            Assert.DoesNotContain(Game1.DoLoadMedalData(), m => m.mOwn);
            Assert.DoesNotContain(Game1.DoLoadLevelData(), l => l.cleared);
            // Without a device, saving adds no screen and fails silently.
            Assert.Empty(Screens);

            ChooseDevice();
            // The defaults return once a device opens, so nothing was written while there was no
            // device.
            Assert.Equal(49984, Game1.DoLoadGame()[0].Score);
        }

        [Fact]
        public void AMedalIsSavedPerGamertagAndShownOnlyTheFirstTime()
        {
            Reset();
            ChooseDevice();
            Run(() => Game1.DoSaveMedalData(Medal.REACH_LOW, Game1.screenManager, PlayerIndex.One));
            // Saving the same medal again neither shows a second popup nor adds a second entry.
            Run(() => Game1.DoSaveMedalData(Medal.REACH_LOW, Game1.screenManager, PlayerIndex.One));

            MedalsPopup popup = Assert.IsType<MedalsPopup>(Screens.Single());
            Assert.Equal(new[] { Medal.REACH_LOW }, Game1.DoLoadMedalData().Where(m => m.mOwn).Select(m => m.mMedal));
            Frames(1);
            Assert.Equal("Endless Mode Novice", Field<string>(popup, "medalName"));
            // The popup closes itself within 240 frames.
            Frames(240);
            Assert.Empty(Screens);

            Game1.gamerProfile = null;
            // Without a profile there is no gamertag file, so no medal reads as owned.
            Assert.DoesNotContain(Game1.DoLoadMedalData(), m => m.mOwn);
        }

        [Fact]
        public void ClearingTheLastLevelOfADifficultyEarnsItsMedal()
        {
            Reset();
            ChooseDevice();
            for (int i = 1; i < 20; i++)
                Run(() => Game1.DoSaveLevelData("Normal", "Level " + i));
            Assert.Equal(19, Game1.DoLoadLevelData().Count(l => l.cleared));
            Assert.Empty(Screens);

            // Only the twentieth cleared level earns the medal. Nineteen cleared levels earn
            // nothing.
            Run(() => Game1.DoSaveLevelData("Normal", "Level 20"));
            Assert.IsType<MedalsPopup>(Screens.Single());
            Assert.Equal(new[] { Medal.CLEAR_NORMAL }, Game1.DoLoadMedalData().Where(m => m.mOwn).Select(m => m.mMedal));
            Assert.All(Game1.DoLoadLevelData(), l => Assert.Equal(l.DifficultyName == "Normal", l.cleared));
        }

        [Fact]
        public void ASaveLeavesAFileItCouldNotReadAsItIs()
        {
            Reset();
            ChooseDevice();
            string folder = Directory.CreateDirectory(Path.Combine(SaveFolder, "Merger", "Merger Save")).FullName;
            string[] files = { "savegame.sav", "leveldata_" + Game1.gamerProfile.Gamertag + ".sav", "medaldata_" + Game1.gamerProfile.Gamertag + ".sav" };
            foreach (string file in files)
                File.WriteAllText(Path.Combine(folder, file), "<?xml version=\"1.0\"?>\n<ArrayOf");

            Run(() => Game1.DoSaveGame(new SaveGameData { PlayerName = "new", Score = 100 }));
            Run(() => Game1.DoSaveLevelData("Easy", "Level 1"));
            Run(() => Game1.DoSaveMedalData(Medal.REACH_LOW, Game1.screenManager, PlayerIndex.One));

            Assert.All(files, file => Assert.Equal("<?xml version=\"1.0\"?>\n<ArrayOf", File.ReadAllText(Path.Combine(folder, file))));
        }
    }
}
