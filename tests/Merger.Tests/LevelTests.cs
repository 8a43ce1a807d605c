/*
 * Drives the game through the level grid and gameplay screens, and checks how levels unlock, load,
 * clear, restart and save. Each test rebuilds the screen stack with Reset, advances it with Frames
 * and Press, and reads screen and scene state by field name. StartLevel sets up a profile and
 * opens a level directly. Stands turns the grid's twenty stands into one flag per stand, which is
 * compared with a pattern built from Enumerable.Range.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Merger.Tests.GameDriver;

namespace Merger.Tests
{
    public class LevelTests : GameTest
    {
        /// <summary>
        /// Builds the stack a player would have reached and sets player one's storage device and
        /// gamer profile, as Start on the title screen does. The 100 frames let the gameplay screen
        /// load the level before its scene is returned.
        /// </summary>
        static GameSceneObject StartLevel(string difficulty, string level)
        {
            Reset(new BackgroundScreen(), new PushStartScreen(), new MainMenuScreen(), new DifficultyMenuScreen(), new GameplayScreen(difficulty, level));
            Game1.openDeviceWithPlayer(PlayerIndex.One);
            Game1.gamerProfile = Gamer.SignedInGamers[PlayerIndex.One];
            Frames(100);
            return Scene();
        }

        /// <summary>
        /// Any field value other than "locked" reads each stand's levelData.cleared. Index 0 is
        /// Level 1.
        /// </summary>
        static bool[] Stands(LevelMenuScreen grid, string field)
        {
            IList stands = Field<IList>(grid, "levelObjectList");
            return stands.Cast<object>().Select(stand => field == "locked" ? Field<bool>(stand, "locked") : Field<LevelData>(stand, "levelData").cleared).ToArray();
        }

        [Fact]
        public void TheTrialLocksTheSecondRowWithThePurchaseInfoAndMarketplaceAnswer()
        {
            Reset(new BackgroundScreen(), new DifficultyMenuScreen(), new LevelMenuScreen("Hard"));
            Frames(40);
            LevelMenuScreen grid = Top<LevelMenuScreen>();
            // Stands 1 to 10 are open and stands 11 to 20 are locked.
            Assert.Equal(Enumerable.Range(1, 20).Select(n => n > 10), Stands(grid, "locked"));

            // Down on the stick (negative Y) moves the cursor to the first stand of the second
            // row, which is locked, so the purchase info shows.
            Press(Pad(new Vector2(0, -1)));
            Assert.Equal(new Vector2(0, 1), Field<Vector2>(grid, "cursor"));
            Assert.True(Field<bool>(grid, "showPurchaseInfo"));
            // A on a locked stand opens the marketplace message box instead of starting a load.
            Press(Buttons.A);
            Assert.StartsWith("This Profile can not use the Marketplace", Field<string>(Assert.IsType<MessageBoxScreen2>(Focused), "message"));
            Assert.DoesNotContain(Screens, s => s is LoadingScreen);
            Press(Buttons.B);

            // Down from the second row reaches Back, which leaves the grid.
            Press(Pad(new Vector2(0, -1)));
            Assert.Equal(new Vector2(4, 2), Field<Vector2>(grid, "cursor"));
            Press(Buttons.A);
            Assert.IsType<DifficultyMenuScreen>(Focused);
        }

        [Fact]
        public void AnOpenStandPlaysItsLevelFileWithoutATimer()
        {
            Reset(new BackgroundScreen(), new DifficultyMenuScreen(), new LevelMenuScreen("Normal"));
            Frames(40);
            Press(Pad(new Vector2(1, 0)));
            Press(Buttons.A);
            // Right moved the cursor to Level 2, and A replaced every screen with the gameplay
            // screen.
            Assert.IsType<GameplayScreen>(Screens.Single());

            GameSceneObject scene = Scene();
            Assert.Equal(GameModes.Story, scene.gameMode);
            Assert.Equal("Normal", scene.difficultyLevel);
            Assert.Equal("Level 2", Field<string>(scene, "levelToLoad"));
            // A level file lists one piece per line up to the "moves" line. The string forms of
            // the loaded pieces must match those lines in order.
            Assert.Equal(File.ReadAllLines("Content/Levels/Normal/Level 2.txt").TakeWhile(l => l != "moves"), scene.gameObjects.Select(g => g.ToString()));
            Frames(120);
            // After 120 frames the timer still holds 100, so Story mode has not counted it down.
            Assert.Equal(100f, Field<float>(scene, "currentTimer"));
        }

        [Fact]
        public void ASolvedLevelIsClearedAndOffersTheNextOne()
        {
            GameSceneObject scene = StartLevel("Easy", "Level 1");
            SolveByHand(scene);
            Assert.StartsWith("Start next level?", Field<string>(Top<MessageBoxScreen>(), "message"));
            // Solving the level saves exactly one cleared record for Easy Level 1.
            Assert.Single(Game1.DoLoadLevelData(), l => l.cleared && l.DifficultyName == "Easy" && l.LevelName == "Level 1");

            Press(Buttons.A);
            Assert.Equal("Level 2", Field<string>(scene, "levelToLoad"));
            Assert.Equal(File.ReadAllLines("Content/Levels/Easy/Level 2.txt").TakeWhile(l => l != "moves"), scene.gameObjects.Select(g => g.ToString()));

            SolveByHand(scene);
            Press(Buttons.B);
            Frames(60);
            LevelMenuScreen grid = Assert.IsType<LevelMenuScreen>(Focused);
            // B on the second prompt returns to the grid, where only stands 1 and 2 show cleared.
            Assert.Equal(Enumerable.Range(1, 20).Select(n => n <= 2), Stands(grid, "cleared"));
        }

        [Fact]
        public void TheTrialReturnsToTheGridAfterLevelTen()
        {
            GameSceneObject scene = StartLevel("Easy", "Level 10");
            SolveByHand(scene);
            // The stand after Level 10 is locked, so A on the prompt returns to the grid instead
            // of loading another level.
            Press(Buttons.A);
            Frames(60);
            Assert.IsType<LevelMenuScreen>(Focused);
            Assert.DoesNotContain(Screens, s => s is GameplayScreen);
        }

        [Fact]
        public void AStuckBoardSaysSoAndLRestartsTheLevel()
        {
            GameSceneObject scene = StartLevel("Easy", "Level 1");
            List<GameObject> pieces = scene.gameObjects;
            // These positions mean that once the first piece merges onto the second, no merge is
            // left, and the scene reports this in foundValidMoveLeft.
            pieces[0].boardPosition = new Vector2(1, 1);
            pieces[1].boardPosition = new Vector2(3, 1);
            pieces[2].boardPosition = new Vector2(7, 7);
            Merge(scene, pieces[0], pieces[1].boardPosition);
            Assert.False(Field<bool>(scene, "foundValidMoveLeft"));

            // L reloads the level from its file, so the edited positions give way to the shipped
            // layout.
            Press(Keys(Microsoft.Xna.Framework.Input.Keys.L));
            Assert.True(Field<bool>(scene, "foundValidMoveLeft"));
            Assert.Equal(new[] { "6,6", "5,4", "3,4" }, scene.gameObjects.Select(g => g.ToString()));
        }

        [Fact]
        public void SWritesThePuzzleInLoadsFormatAndLLoadsItBack()
        {
            string shipped = File.ReadAllText("Content/Levels/Hard/Level 7.txt");
            StartLevel("Hard", "Level 7");
            // Saving an unchanged shipped level must reproduce its file byte for byte, so S writes
            // the format that Load reads.
            Press(Keys(Microsoft.Xna.Framework.Input.Keys.S));
            Assert.Equal(shipped, File.ReadAllText("Content/Levels/Hard/Level 7.txt"));

            // An Endless puzzle has no level name: it goes to Content/Levels//.txt.
            Reset(new GameplayScreen(20));
            Frames(100);
            GameSceneObject scene = Scene();
            string[] start = scene.gameObjects.Select(g => g.ToString()).ToArray();
            Press(Keys(Microsoft.Xna.Framework.Input.Keys.S));
            Press(Keys(Microsoft.Xna.Framework.Input.Keys.E));
            Assert.NotEqual(start, scene.gameObjects.Select(g => g.ToString()));

            Press(Keys(Microsoft.Xna.Framework.Input.Keys.L));
            // The file is deleted before the assertions, so a failing check does not leave it
            // behind.
            File.Delete("Content/Levels//.txt");
            Assert.Equal(start, scene.gameObjects.Select(g => g.ToString()));
            AssertSolvable(scene);
        }

        [Fact]
        public void EveryShippedLevelIsSolvableByItsMovesAndGrowsWithTheDifficulty()
        {
            Dictionary<string, int[]> sizes = new Dictionary<string, int[]>();
            // Loads every level straight into a scene without screens, records its piece count and
            // checks that its stored moves solve it.
            foreach (string difficulty in Game1.difficulty)
            {
                sizes[difficulty] = new int[20];
                for (int n = 1; n <= 20; n++)
                {
                    GameSceneObject scene = new GameSceneObject(GameModes.Level, difficulty, "Level " + n);
                    scene.gameObjects = scene.Load(difficulty, "Level " + n);
                    sizes[difficulty][n - 1] = scene.gameObjects.Count;
                    AssertSolvable(scene);
                }
            }
            // For each level number, Easy has fewer pieces than Normal, and Normal fewer than
            // Hard. Easy Level 20 also has more pieces than Easy Level 1.
            for (int n = 0; n < 20; n++)
                Assert.True(sizes["Easy"][n] < sizes["Normal"][n] && sizes["Normal"][n] < sizes["Hard"][n]);
            Assert.True(sizes["Easy"][0] < sizes["Easy"][19]);
            Assert.Null(new GameSceneObject(GameModes.Level).Load("Easy", "Level 21"));
        }
    }
}
