/*
 * Drives Endless mode end to end through GameDriver. Each test builds its screens with Reset,
 * steps fixed 1/60-second frames, hands input to the focused screen, and reads or sets private
 * fields of the scene and screens by reflection. The tests cover the start of a run, merging and
 * undo, scoring and the level rise, medals, giving up, timeouts, the end of a run in the highscore
 * table, the pause menu and the debug keys. They also check that generated boards can be solved by
 * their stored solution.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Merger.Tests.GameDriver;

namespace Merger.Tests
{
    public class EndlessTests : GameTest
    {
        /// <summary>
        /// Reset clears Game1.device2 and Game1.gamerProfile, so this helper sets player One up
        /// again before stepping 100 frames.
        /// </summary>
        static GameSceneObject StartEndless(int level)
        {
            Reset(new GameplayScreen(level));
            Game1.openDeviceWithPlayer(PlayerIndex.One);
            Game1.gamerProfile = Gamer.SignedInGamers[PlayerIndex.One];
            Frames(100);
            return Scene();
        }

        [Fact]
        public void EndlessModeStartsAGeneratedPuzzleWithARunningTimer()
        {
            Reset(new BackgroundScreen(), new MainMenuScreen());
            // Reset turns trial mode back on, so it is switched off only after Reset.
            Guide.SimulateTrialMode = false;
            // Only one frame follows the press, so the LoadingScreen is still on top when it is
            // checked.
            Press(Pad(Vector2.Zero, Buttons.A), 1);
            Assert.IsType<LoadingScreen>(Screens.Last());
            Frames(60);
            GameplayScreen gameplay = Assert.IsType<GameplayScreen>(Screens.Single());
            Assert.Equal(PlayerIndex.One, gameplay.ControllingPlayer);

            GameSceneObject scene = Scene();
            Assert.Equal(GameModes.Endless, scene.gameMode);
            Assert.Equal(6, scene.gameObjects.Count);

            // Some other blob lies within 45 degrees of one of the eight stick directions.
            GameObject marked = Field<GameObject>(scene, "markedObject");
            // Tries the eight stick directions 45 degrees apart, for 5 frames each. It stops as
            // soon as the marked piece changes. For example, i = 2 gives angle pi/2, which is the
            // stick straight up.
            for (int i = 0; i < 8 && Field<GameObject>(scene, "markedObject") == marked; i++)
            {
                double angle = i * System.Math.PI / 4;
                Press(Pad(new Vector2((float)System.Math.Cos(angle), (float)System.Math.Sin(angle))), 5);
            }
            Assert.NotSame(marked, Field<GameObject>(scene, "markedObject"));

            Frames(120);
            // 120 frames are two seconds of game time.
            Assert.True(Field<float>(scene, "currentTimer") < 99);
            Assert.Equal(3, Field<int>(scene, "lives"));
        }

        [Fact]
        public void AValidMergeAnimatesAndBUndoesIt()
        {
            GameSceneObject scene = StartEndless(1);
            // Solutions are played last move first, so this is the first merge the player can
            // make.
            Move last = Field<List<Move>>(scene, "solutionList").Last();
            GameObject first = null, second = null;
            last.getObjects(ref first, ref second);
            Vector2 firstStart = first.boardPosition, secondStart = second.boardPosition;

            // Another piece may share the target cell; the game then takes the first one on it.
            Merge(scene, first, secondStart);
            // The merged piece lands halfway between the two: (3,5) and (5,5) give (4,5).
            Assert.Equal((firstStart + secondStart) / 2, first.boardPosition);
            // The piece that is taken goes to (-2,-2), off the board.
            GameObject taken = scene.gameObjects.Single(g => g.boardPosition == new Vector2(-2, -2));
            Assert.Same(scene.gameObjects.First(g => g == taken || g.boardPosition == secondStart), taken);
            Assert.Equal(4, Field<int>(scene, "numberOfMoves"));

            // A drag onto a piece a knight's move away, not two cells straight or diagonal, merges nothing.
            GameObject other = scene.gameObjects.First(g => g.boardPosition.X > 0 && g != first);
            // With an offset of (2,1), the halfway point (1,0.5) is not a cell, so the drag must
            // be refused.
            Vector2 otherStart = other.boardPosition = first.boardPosition + new Vector2(2, 1);
            Merge(scene, first, otherStart);
            Assert.Equal(otherStart, other.boardPosition);
            // Only the first merge is recorded.
            Assert.Single(scene.moveList);

            // B undoes the merge and puts both pieces back on their starting cells.
            Press(Buttons.B);
            Assert.Equal(firstStart, first.boardPosition);
            Assert.Equal(secondStart, taken.boardPosition);
            Assert.Equal(5, Field<int>(scene, "numberOfMoves"));
            Assert.False(Field<bool>(scene, "dontLookBack"));
        }

        [Fact]
        public void ASolvedPuzzleScoresRaisesTheLevelAndGeneratesTheNext()
        {
            GameSceneObject scene = StartEndless(1);
            List<GameObject> solved = scene.gameObjects;
            // SolveByHand plays every stored merge, and the last one brings up the scoring popup.
            SolveByHand(scene);

            ScoringBoxScreen box = Top<ScoringBoxScreen>();
            Assert.True(scene.score > 0);
            // The popup's points equal the whole score, since this is the first puzzle of the run.
            Assert.Equal(scene.score, Field<int>(box, "points"));
            Assert.Equal(2, Field<int>(scene, "level"));
            Assert.NotSame(solved, scene.gameObjects);
            Assert.Equal(6, scene.gameObjects.Count);
            // 150 frames are 2.5 seconds, longer than the popup's two seconds plus its 0.2-second
            // fade.
            Frames(150);
            Assert.DoesNotContain(box, Screens);
            Assert.IsType<GameplayScreen>(Focused);
        }

        [Fact]
        public void SolvingLevelFifteenFastWithoutUndoEarnsThreeMedalsOnce()
        {
            GameSceneObject scene = StartEndless(15);
            // No B is pressed, so no move is undone.
            SolveByHand(scene);

            Assert.Equal(new[] { Medal.NO_BACKING, Medal.REACH_LOW, Medal.SPEEDY_SOLVER },
                         Game1.DoLoadMedalData().Where(m => m.mOwn).Select(m => m.mMedal));
            // One popup is shown for each medal earned.
            Assert.Equal(3, Screens.OfType<MedalsPopup>().Count());
        }

        [Fact]
        public void GivingUpCostsALifeAndTheSolverPlaysTheSolution()
        {
            GameSceneObject scene = StartEndless(1);
            // Y asks for confirmation, and A confirms it.
            Press(Buttons.Y);
            Assert.StartsWith("Are you sure you want to give up?", Field<string>(Top<MessageBoxScreen>(), "message"));
            Press(Buttons.A);
            Assert.Equal(2, Field<int>(scene, "lives"));
            Assert.True(Field<bool>(scene, "solvingPuzzle"));

            // 400 frames, about 6.7 seconds, give the solver time to play the whole solution.
            // After it the score stays 0 and the level stays 1.
            Frames(400);
            Assert.False(Field<bool>(scene, "dead"));
            Assert.False(Field<bool>(scene, "solvingPuzzle"));
            Assert.Equal(0, scene.score);
            Assert.Equal(1, Field<int>(scene, "level"));
        }

        [Fact]
        public void ATimeoutAsksToStayAndNoStartsTheSolver()
        {
            GameSceneObject scene = StartEndless(1);
            // Two frames are enough to run the timer out from 0.01 seconds.
            SetField(scene, "currentTimer", 0.01f);
            Frames(2);
            Assert.StartsWith("Timeout!", Field<string>(Top<MessageBoxScreen>(), "message"));
            Assert.Equal(2, Field<int>(scene, "lives"));
            // B answers no, which starts the solver.
            Press(Buttons.B);
            Assert.True(Field<bool>(scene, "solvingPuzzle"));
        }

        [Fact]
        public void TheLastLifeEndsTheRunInTheHighscoreTable()
        {
            GameSceneObject scene = StartEndless(1);
            // With one life left, giving up ends the run. GiveUp runs on the game thread through
            // Run, and Until then steps up to 3600 frames.
            SetField(scene, "lives", 1);
            scene.score = 60000;
            Run(() => scene.GiveUp());
            Until(() => Screens.Any(s => s is HighscoreScreen));

            // The run returns to the menus with the highscore table and a medal popup on top.
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(PushStartScreen), typeof(MainMenuScreen), typeof(HighscoreScreen), typeof(MedalsPopup) },
                         Screens.Select(s => s.GetType()));
            SaveGameData best = Field<List<SaveGameData>>(Top<HighscoreScreen>(), "scores")[0];
            Assert.Equal(Gamer.SignedInGamers[PlayerIndex.One].Gamertag, best.PlayerName);
            Assert.Equal(60000, best.Score);
            Assert.Contains(Game1.DoLoadMedalData(), m => m.mMedal == Medal.BEAT_HIGHSCORE && m.mOwn);

            // After 300 frames, A leaves the table and gives the focus back to the main menu.
            Frames(300);
            Press(Buttons.A);
            Assert.IsType<MainMenuScreen>(Focused);
        }

        [Fact]
        public void ThePauseMenuCoversTheBoardAndOffersGiveUpInEndlessOnly()
        {
            GameSceneObject scene = StartEndless(1);
            GameplayScreen gameplay = Top<GameplayScreen>();
            Press(Buttons.Start);
            PauseMenuScreen pause = Assert.IsType<PauseMenuScreen>(Focused);
            // The gameplay screen reports itself paused while the menu covers it.
            Assert.True(gameplay.IsStatePaused);
            Assert.Equal(new[] { "Resume Game", "Give Up", "Quit Game" }, Field<List<MenuEntry>>(pause, "menuEntries").Select(e => e.Text));

            // A selects the first entry, Resume Game.
            Press(Buttons.A);
            Assert.False(gameplay.IsStatePaused);

            // Escape opens the pause menu again. As the stack asserted afterwards shows, DPadUp
            // then A quits to the menus.
            Press(Keys(Microsoft.Xna.Framework.Input.Keys.Escape));
            Press(Buttons.DPadUp);
            Press(Buttons.A);
            Frames(60);
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(PushStartScreen), typeof(MainMenuScreen) }, Screens.Select(s => s.GetType()));

            // This constructor starts a non-Endless puzzle, whose pause menu has no Give Up entry.
            Reset(new GameplayScreen("Easy", "Level 1"));
            Frames(100);
            Press(Buttons.Start);
            Assert.Equal(new[] { "Resume Game", "Quit Game" }, Field<List<MenuEntry>>(Focused, "menuEntries").Select(e => e.Text));
        }

        [Fact]
        public void KeyEGeneratesANewPuzzleAndKeyBShowsTheCreatorMedal()
        {
            GameSceneObject scene = StartEndless(1);
            List<GameObject> before = scene.gameObjects;
            // E replaces the board list with a new one.
            Press(Keys(Microsoft.Xna.Framework.Input.Keys.E));
            Assert.NotSame(before, scene.gameObjects);

            // Only one frame follows B, so the medal popup is still on top when it is read.
            Press(Keys(Microsoft.Xna.Framework.Input.Keys.B), 1);
            Assert.Equal(Medal.BEAT_HIGHSCORE, Field<Medal>(Top<MedalsPopup>(), "medal"));
            Assert.Equal("Beat The Creator", Field<string>(Top<MedalsPopup>(), "medalName"));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(45)]
        public void EveryGeneratedPuzzleIsSolvableByItsStoredSolution(int level)
        {
            // Builds 20 fresh scenes for each level outside the screen stack, passing null as the
            // first argument to init. AssertSolvable then checks each one: the solution holds one
            // move fewer than there are pieces, every piece lies within 1..9, and every merge is
            // valid into a free cell.
            for (int i = 0; i < 20; i++)
            {
                GameSceneObject scene = new GameSceneObject(GameModes.Endless, level);
                scene.init(null, PlayerIndex.One);
                AssertSolvable(scene);
            }
        }
    }
}
