using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Merger;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Merger.Tests
{
    /// <summary>
    /// Runs one Game1, as Program.Main creates it, on a thread of its own (the graphics context
    /// belongs to one thread), steps its ScreenManager at 60 frames a second and hands the
    /// screen that has the focus the presses a test makes.
    /// </summary>
    static class GameDriver
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        public static Game1 Game;
        public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "merger-tests-" + Environment.ProcessId);
        static TimeSpan total;

        static Thread thread;

        public static void Run(Action action)
        {
            if (thread == null)
            {
                // The storage replacement keeps its containers in the user's data folder.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveFolder);
                thread = new Thread(() => { foreach (Action item in work.GetConsumingEnumerable()) item(); });
                thread.IsBackground = true;
                thread.Start();
                work.Add(() => { Game = new Game1(); Game.RunOneFrame(); });
            }

            if (Thread.CurrentThread == thread)
            {
                action();
                return;
            }

            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() => { try { action(); } catch (Exception e) { error = e; } done.Set(); });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static T Run<T>(Func<T> func)
        {
            T result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// A fresh start: trial mode on, no storage device, no saves, no profile, and only the
        /// screens given.
        /// </summary>
        public static void Reset(params GameScreen[] screens)
        {
            Guide.SimulateTrialMode = true;
            Game1.device2 = null;
            Game1.gamerProfile = null;
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
            Run(() =>
            {
                foreach (GameScreen screen in Game1.screenManager.GetScreens())
                    Game1.screenManager.RemoveScreen(screen);
                foreach (GameScreen screen in screens)
                    Game1.screenManager.AddScreen(screen, PlayerIndex.One);
            });
        }

        public static void Frames(int count)
        {
            Run(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    TimeSpan elapsed = TimeSpan.FromSeconds(1 / 60.0);
                    total += elapsed;
                    GameTime gameTime = new GameTime(total, elapsed);
                    Game1.screenManager.Update(gameTime);
                    Game1.screenManager.Draw(gameTime);
                }
            });
        }

        public static GameScreen[] Screens
        {
            get { return Run(() => Game1.screenManager.GetScreens()); }
        }

        /// <summary>
        /// The screen the ScreenManager gives the input to: the topmost one that is on.
        /// </summary>
        public static GameScreen Focused
        {
            get { return Screens.Last(s => !s.IsExiting && (s.ScreenState == ScreenState.TransitionOn || s.ScreenState == ScreenState.Active)); }
        }

        public static T Top<T>() where T : GameScreen
        {
            return Screens.OfType<T>().Last();
        }

        /// <summary>
        /// Player One's pad: the buttons held down this frame, the stick, and nothing the frame before.
        /// </summary>
        public static InputState Pad(Vector2 leftStick, params Buttons[] buttons)
        {
            InputState input = new InputState();
            input.CurrentGamePadStates[0] = new GamePadState(leftStick, Vector2.Zero, 0, 0, buttons);
            return input;
        }

        public static InputState Keys(params Keys[] keys)
        {
            InputState input = new InputState();
            input.CurrentKeyboardStates[0] = new KeyboardState(keys);
            return input;
        }

        /// <summary>
        /// Hands the input to the focused screen, then lets the next frames see everything released.
        /// </summary>
        public static void Press(InputState input, int framesAfter = 40)
        {
            Run(() => Focused.HandleInput(input));
            Frames(framesAfter);
        }

        public static void Press(params Buttons[] buttons)
        {
            Press(Pad(Vector2.Zero, buttons));
        }

        public static GameSceneObject Scene()
        {
            return Field<List<GameSceneObject>>(Top<GameplayScreen>(), "gameScenes")[0];
        }

        /// <summary>
        /// The player marks the piece, holds A and pushes the stick toward the target cell, then lets go.
        /// </summary>
        public static void Merge(GameSceneObject scene, GameObject piece, Vector2 target)
        {
            SetField(scene, "markedObject", piece);
            Vector2 direction = target - piece.boardPosition;
            Press(Pad(Vector2.Normalize(new Vector2(direction.X, -direction.Y)), Buttons.A), 30);
        }

        /// <summary>
        /// Plays the puzzle's stored solution by hand, last split first. The cells are followed
        /// rather than the pieces: on a cell with two pieces the game merges either one.
        /// </summary>
        public static void SolveByHand(GameSceneObject scene)
        {
            List<GameObject> pieces = scene.gameObjects;
            List<Move> solution = Field<List<Move>>(scene, "solutionList").ToList();
            Dictionary<GameObject, Vector2> cells = pieces.ToDictionary(g => g, g => g.boardPosition);
            for (int i = solution.Count - 1; i >= 0; i--)
            {
                GameObject first = null, second = null;
                solution[i].getObjects(ref first, ref second);
                Vector2 from = cells[first], to = cells[second];
                cells[first] = (from + to) / 2;
                cells[second] = new Vector2(-2, -2);
                Merge(scene, pieces.First(g => g.boardPosition == from), to);
            }
        }

        /// <summary>
        /// Steps frames until the condition holds, for at most a minute of game time.
        /// </summary>
        public static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 360 && !condition(); i++)
                Frames(10);
            Assert.True(condition());
        }

        /// <summary>
        /// The board fits the playfield and every stored move, last first, is a valid merge into a
        /// free cell, ending with one piece.
        /// </summary>
        public static void AssertSolvable(GameSceneObject scene)
        {
            List<GameObject> pieces = scene.gameObjects;
            List<Move> solution = Field<List<Move>>(scene, "solutionList");
            Assert.Equal(pieces.Count - 1, solution.Count);
            Assert.All(pieces, g => Assert.True(g.boardPosition.X >= 1 && g.boardPosition.X <= 9 && g.boardPosition.Y >= 1 && g.boardPosition.Y <= 9));
            for (int i = solution.Count - 1; i >= 0; i--)
            {
                GameObject first = null, second = null;
                solution[i].getObjects(ref first, ref second);
                Vector2 middle = (first.boardPosition + second.boardPosition) / 2;
                Assert.True(scene.checkValidMerge(first.boardPosition, second.boardPosition));
                Assert.DoesNotContain(pieces, g => g.boardPosition == middle);
                first.boardPosition = middle;
                second.boardPosition = new Vector2(-2, -2);
            }
            Assert.Single(pieces, g => g.boardPosition.X > 0);
        }

        /// <summary>
        /// A field of the object's class or of a class it derives from, private ones too.
        /// </summary>
        static FieldInfo PrivateField(object owner, string name)
        {
            for (Type type = owner.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    return field;
            }
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)PrivateField(owner, name).GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            PrivateField(owner, name).SetValue(owner, value);
        }
    }

    /// <summary>
    /// Starts the game before a test builds its screens, which play music as they are made.
    /// </summary>
    public abstract class GameTest
    {
        protected GameTest()
        {
            GameDriver.Run(() => { });
        }
    }
}
