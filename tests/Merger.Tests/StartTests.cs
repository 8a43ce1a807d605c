/*
 * Checks the title flow, the main menu entries and the screen manager's stacking rules by driving
 * the game frame by frame. Most tests reset the stack, move a menu cursor with pad or keyboard
 * presses, and assert which screen has focus. ProbeScreen is a bare screen that records its input
 * and covering, so the manager's rules can be checked without game content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static Merger.Tests.GameDriver;

namespace Merger.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void SplashFadesForThreeSecondsThenTheTitleScreenPlaysMusic()
        {
            Reset(new SplashScreen());
            // The back buffer is set to 1280 by 720.
            Assert.Equal(1280, Run(() => GameDriver.Game.GraphicsDevice.PresentationParameters.BackBufferWidth));
            Assert.Equal(720, Run(() => GameDriver.Game.GraphicsDevice.PresentationParameters.BackBufferHeight));

            // At 170 frames the splash screen is still alone. By 190 frames it has given way to
            // the background and title screens, and the first song is playing.
            Frames(170);
            Assert.IsType<SplashScreen>(Screens.Single());

            Frames(20);
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(PushStartScreen) }, Screens.Select(s => s.GetType()));
            Assert.Same(Game1.songList[0], MediaPlayer.Queue.ActiveSong);
        }

        [Fact]
        public void StartWithAProfileChoosesStorageAndOpensTheMainMenu()
        {
            Reset(new BackgroundScreen(), new PushStartScreen());
            Frames(10);

            // No profile is signed in on pad two: nothing opens.
            InputState padTwo = new InputState();
            // Index 1 of the current pad states is pad two.
            padTwo.CurrentGamePadStates[1] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.Start);
            Press(padTwo);
            Assert.IsType<PushStartScreen>(Focused);
            Assert.Null(Game1.device2);

            // Start on pad one opens the main menu for player one, chooses a storage device and
            // keeps the profile. The title screen stays underneath, hidden, which is why B returns
            // to it.
            Press(Buttons.Start);
            Assert.IsType<MainMenuScreen>(Focused);
            Assert.Equal(PlayerIndex.One, Focused.ControllingPlayer);
            Assert.NotNull(Game1.device2);
            Assert.Same(Gamer.SignedInGamers[PlayerIndex.One], Game1.gamerProfile);
            Assert.Equal(ScreenState.Hidden, Top<PushStartScreen>().ScreenState);

            // B goes back to the title screen.
            Press(Buttons.B);
            Assert.IsType<PushStartScreen>(Focused);
        }

        [Fact]
        public void LevelSelectorOpensTheDifficultyMenuAndAGridOfTwentyStands()
        {
            Reset(new BackgroundScreen(), new MainMenuScreen());
            Press(Pad(new Vector2(0, -1)));
            Press(Buttons.A);
            Assert.IsType<DifficultyMenuScreen>(Focused);

            // Down selects Normal, the second entry.
            Press(Keys(Microsoft.Xna.Framework.Input.Keys.Down));
            Press(Keys(Microsoft.Xna.Framework.Input.Keys.Enter));
            LevelMenuScreen grid = Assert.IsType<LevelMenuScreen>(Focused);
            Assert.Equal("Normal", Field<string>(grid, "difficultyLevel"));
            Assert.Equal(20, Field<System.Collections.IList>(grid, "levelObjectList").Count);
        }

        [Fact]
        public void HowToPlayPagesThroughSixPagesWithAAndLeavesWithB()
        {
            Reset(new BackgroundScreen(), new MainMenuScreen());
            // Two presses down reach the third entry, How to Play.
            Press(Buttons.DPadDown);
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            HowToPlayScreen howToPlay = Assert.IsType<HowToPlayScreen>(Focused);

            // Five A presses turn the pages from frame 0 to frame 5. A on the last page closes the
            // screen.
            for (int page = 1; page < 6; page++)
                Press(Buttons.A);
            Assert.Equal(5, Field<int>(howToPlay, "frame"));
            Assert.Same(howToPlay, Focused);
            Press(Buttons.A);
            Assert.IsType<MainMenuScreen>(Focused);

            // The screen reopens, and B leaves it from the first page too.
            Press(Buttons.A);
            Press(Buttons.B);
            Assert.IsType<MainMenuScreen>(Focused);
        }

        [Fact]
        public void MedalsShowNameAndDescriptionUnderTheCursor()
        {
            Reset(new BackgroundScreen(), new MainMenuScreen());
            // Up wraps from the first entry to the last, Credits, so two presses select Medals,
            // the entry before it.
            Press(Buttons.DPadUp);
            Press(Buttons.DPadUp);
            Press(Buttons.A);
            MedalsMenuScreen medals = Assert.IsType<MedalsMenuScreen>(Focused);
            Assert.Equal(10, Field<List<MedalData>>(medals, "medalList").Count);
            Assert.Equal("Level Mode Novice", Field<string>(medals, "name"));

            // The name and description follow the cursor to the second medal.
            Press(Pad(new Vector2(1, 0)));
            Assert.Equal("Level Mode Expert", Field<string>(medals, "name"));
            Assert.Equal("Clear all normal levels in Level Mode", Field<string>(medals, "description"));
            Press(Buttons.B);
            Assert.IsType<MainMenuScreen>(Focused);
        }

        [Fact]
        public void CreditsLeaveWithB()
        {
            Reset(new BackgroundScreen(), new MainMenuScreen());
            Press(Buttons.DPadUp);
            Press(Buttons.A);
            Assert.IsType<CreditsScreen>(Focused);
            Press(Buttons.B);
            Assert.IsType<MainMenuScreen>(Focused);
        }

        [Fact]
        public void EndlessModeInTrialGivesTheMarketplaceAnswer()
        {
            Reset(new BackgroundScreen(), new MainMenuScreen());
            // A on the first entry gives the marketplace message, and nothing is loaded.
            Press(Buttons.A);
            MessageBoxScreen2 notice = Assert.IsType<MessageBoxScreen2>(Focused);
            Assert.StartsWith("This Profile can not use the Marketplace", Field<string>(notice, "message"));
            Assert.DoesNotContain(Screens, s => s is GameplayScreen || s is LoadingScreen);
            Press(Buttons.B);
            Assert.IsType<MainMenuScreen>(Focused);
        }

        /// <summary>
        /// Records what the ScreenManager tells it.
        /// </summary>
        class ProbeScreen : GameScreen
        {
            /// <summary>
            /// Counts the HandleInput calls this screen receives.
            /// </summary>
            public int Inputs;
            public bool Covered;

            public ProbeScreen(bool isPopup, double transitionSeconds)
            {
                IsPopup = isPopup;
                TransitionOnTime = TransitionOffTime = TimeSpan.FromSeconds(transitionSeconds);
            }

            public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
            {
                // Keeps the covered flag from the most recent Update.
                Covered = coveredByOtherScreen;
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }

            public override void HandleInput(InputState input)
            {
                Inputs++;
            }
        }

        [Fact]
        public void OnlyTheTopScreenGetsInputAndOnlyFullScreensCover()
        {
            ProbeScreen bottom = new ProbeScreen(false, 0.5);
            ProbeScreen popup = new ProbeScreen(true, 0.5);
            Reset(bottom);
            // With a half-second transition, the screen is still coming on after 15 frames and is
            // Active after 35.
            Frames(15);
            Assert.Equal(ScreenState.TransitionOn, bottom.ScreenState);
            Frames(20);
            Assert.Equal(ScreenState.Active, bottom.ScreenState);

            Run(() => Game1.screenManager.AddScreen(popup, null));
            int before = bottom.Inputs;
            Frames(40);
            // While the popup is on top, it gets one input per frame and the bottom screen gets
            // none. The bottom screen is not covered, but it is no longer active.
            Assert.Equal(before, bottom.Inputs);
            Assert.Equal(40, popup.Inputs);
            Assert.False(bottom.Covered);
            Assert.False(bottom.IsActive);

            ProbeScreen full = new ProbeScreen(false, 0.5);
            Run(() => Game1.screenManager.AddScreen(full, null));
            Frames(40);
            // A full screen covers the popup and hides the bottom screen.
            Assert.True(popup.Covered);
            Assert.Equal(ScreenState.Hidden, bottom.ScreenState);

            Run(() => full.ExitScreen());
            // An exiting screen stays during its transition off. It is present after 10 frames and
            // gone after 40, and then the screens below become active again.
            Frames(10);
            Assert.Contains(full, Screens);
            Frames(30);
            Assert.DoesNotContain(full, Screens);
            Frames(40);
            Assert.True(popup.IsActive);
            Assert.Equal(ScreenState.Active, bottom.ScreenState);
        }

        [Fact]
        public void LoadingScreenWaitsForEveryScreenToLeaveThenAddsTheNewOnes()
        {
            Reset(new BackgroundScreen(), new MainMenuScreen());
            GameScreen[] next = { new BackgroundScreen(), new CreditsScreen() };
            Run(() => LoadingScreen.Load(Game1.screenManager, true, PlayerIndex.Two, next));
            // Load marks the two screens that were present before the call as exiting at once.
            // After 60 frames the stack holds exactly the new screens, in order, each controlled
            // by player two.
            Assert.All(Screens.Take(2), s => Assert.True(s.IsExiting));
            Frames(60);
            Assert.Equal(next, Screens);
            Assert.All(next, s => Assert.Equal(PlayerIndex.Two, s.ControllingPlayer));
        }

        [Fact]
        public void MenuSelectionWrapsAndCancelLeaves()
        {
            Reset(new BackgroundScreen(), new DifficultyMenuScreen());
            DifficultyMenuScreen menu = (DifficultyMenuScreen)Focused;
            Press(Buttons.DPadUp);
            // The menu has four entries, so Up from entry 0 wraps to 3, and Down wraps back to 0.
            Assert.Equal(3, Field<int>(menu, "selectedEntry"));
            Press(Keys(Microsoft.Xna.Framework.Input.Keys.Down));
            Assert.Equal(0, Field<int>(menu, "selectedEntry"));

            // The Back entry and Escape both leave.
            Press(Buttons.DPadUp);
            // With entry 0 selected, Up wraps to the last entry, Back, and A on it removes the
            // menu.
            Press(Buttons.A);
            Assert.DoesNotContain(menu, Screens);
            DifficultyMenuScreen second = new DifficultyMenuScreen();
            // A second menu is added for player one, so Escape is tried on a fresh screen.
            Run(() => Game1.screenManager.AddScreen(second, PlayerIndex.One));
            Press(Keys(Microsoft.Xna.Framework.Input.Keys.Escape));
            Assert.DoesNotContain(second, Screens);
        }
    }
}
