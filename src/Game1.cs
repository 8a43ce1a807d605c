/*
 * Sets up a 1280x720 game that starts on a splash screen through a shared screen manager, and
 * loads two songs and five sound effects into static lists that other code plays by index. Storage
 * runs through static state: openDeviceWithPlayer and openDevice show the storage selector
 * asynchronously, and their callbacks store the chosen device in device2 or device. Each save
 * method for scores, level progress and medals first loads the current list, changes it in memory,
 * then reopens the container, replaces the file and writes the list as XML. The level and medal
 * loads build default lists when device2 is missing or there is no file yet; the score load does
 * so only when the file is absent or short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace Merger
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Static so that the static storage methods and selector callbacks can reach it;
        /// DoSaveLevelData passes it on to DoSaveMedalData so a medal popup can be pushed.
        /// </summary>
        public static ScreenManager screenManager;
        /// <summary>
        /// DoLoadLevelData builds twenty levels for each of these names, and DoSaveLevelData
        /// compares against the same three literals when deciding which medal a full clear earns.
        /// </summary>
        public static string[] difficulty = { "Easy", "Normal", "Hard" };
        /// <summary>
        /// Filled in LoadContent, so the index passed to playMusic follows load order: 0 and 1 for
        /// the two songs.
        /// </summary>
        public static List<Song> songList = new List<Song>();
        /// <summary>
        /// Also indexed by load order: 0 Backing, 1 Merge, 2 MoveSelector, 3 Selecting, 4 Unmerge,
        /// as used by playSound.
        /// </summary>
        public static List<SoundEffect> soundList = new List<SoundEffect>();
        private bool GameSaveRequested = false;
        /// <summary>
        /// Set to true by GetDevice once a connected device is chosen; no code in this class sets
        /// it back to false.
        /// </summary>
        public static bool wantsToShowGuide = false;
        public static PlayerIndex playerIndex;
        /// <summary>
        /// Its Gamertag becomes part of the level and medal file names; while it is null those
        /// files use "Guest".
        /// </summary>
        public static SignedInGamer gamerProfile;
        KeyboardState lastKeyboardState;


        private bool once = true;
        private bool once2 = true;

        ContentManager content;
        IAsyncResult result;
        static object stateobj;

        int newRecord = 11; // initialize to rank higher than 10
        int scoreToSave;
        /// <summary>
        /// device is filled only by GetDevice, device2 only by GetDevice2; every save and load
        /// method reads device2 alone.
        /// </summary>
        public static StorageDevice device;
        public static StorageDevice device2;

        public Game1()
        {
            // The graphics manager has to be created in the constructor, before the game runs, so
            // the preferred back buffer size below takes effect when the device is created.
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // Frame buffer resolution
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.ApplyChanges();

            // show the mouse cursor
            this.IsMouseVisible = true;
            // The gamer services component supplies the Guide state that openDevice and
            // openDeviceWithPlayer check before showing the selector.
            Components.Add(new GamerServicesComponent(this));

        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Created and added as a component before base.Initialize, so that call also
            // initializes the screen manager; the splash screen is the first screen and takes no
            // controlling player.
            screenManager = new ScreenManager(this);
            Components.Add(screenManager);
            screenManager.AddScreen(new SplashScreen(), null);
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Order matters: the position in songList is the index playMusic uses.
            songList.Add(Content.Load<Song>("Super_Friendly"));
            songList.Add(Content.Load<Song>("Itty_Bitty_8_Bit"));

            // Order matters here too, since playSound picks a sound by its position in soundList.
            soundList.Add(Content.Load<SoundEffect>("Sounds/Backing"));
            soundList.Add(Content.Load<SoundEffect>("Sounds/Merge"));
            soundList.Add(Content.Load<SoundEffect>("Sounds/MoveSelector"));
            soundList.Add(Content.Load<SoundEffect>("Sounds/Selecting"));
            soundList.Add(Content.Load<SoundEffect>("Sounds/Unmerge"));
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Updates all registered components, including the screen manager that drives the
            // active screens.
            base.Update(gameTime);
        }


        //************************************************
        // Opens the guide for a given player
        //************************************************
        public static void openDeviceWithPlayer(PlayerIndex playerIndex)
        {
            try
            {
                // The selector is only shown while the Guide is closed. Both devices are cleared
                // first, so until GetDevice2 runs, the save methods return early and the level and
                // medal loads return their defaults.
                if (!Guide.IsVisible)
                {
                        device = null;
                        device2 = null;
                        // The parameter hides the static field, so the class name is needed to
                        // store it.
                        Game1.playerIndex = playerIndex;
						object stateobj = "GetDevice for All Players";
                        // Returns at once; GetDevice2 runs later as the callback and fills
                        // device2.
                        StorageDevice.BeginShowSelector(new AsyncCallback(GetDevice2), stateobj);
                }
            }
            catch (Exception e)
            {
                if (screenManager.GetScreens().Length > 2)
                {

                }
            }
        }

        //************************************************
        // Opens the guide without a player
        //************************************************
        public static void openDevice()
        {
            try
            {
                if (!Guide.IsVisible)
                {
                        // Only device is cleared here, so any device2 chosen earlier stays in use
                        // by the save and load methods.
                        device = null;
                        object stateobj = null;
                        StorageDevice.BeginShowSelector(new AsyncCallback(GetDevice), stateobj);
                }
            }
            catch (Exception e)
            {
                if (screenManager.GetScreens().Length > 2)
                {

                }
            }
        }

        //************************************************
        // Plays a songs given the index of the song
        //************************************************
        public static void playMusic(int index)
        {
            // An index outside songList throws ArgumentOutOfRangeException. Repeat and volume are
            // set after Play and apply to the song now playing.
            MediaPlayer.Play(Game1.songList[index]);
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Volume = 0.9f;
        }

        //************************************************
        // Plays sound given the index of the sound
        //************************************************
        public static void playSound(int index)
        {
            // Each call starts a new fire-and-forget playback of the effect, so fast repeated
            // calls overlap.
            Game1.soundList[index].Play();
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Cleared before base.Draw so whatever the components, including the screen manager,
            // draw lands on a fresh frame.
            graphics.GraphicsDevice.Clear(Color.CornflowerBlue);

            base.Draw(gameTime);
        }

        //**************************************************
        // Gets a device without a player
        //**************************************************
        static void GetDevice(IAsyncResult result)
        {
            try
            {
                // Completes the selector started by openDevice; a null or disconnected result
                // leaves wantsToShowGuide unchanged.
                device = StorageDevice.EndShowSelector(result);
                if (device != null && device.IsConnected)
                {
                    wantsToShowGuide = true;
                }
                if (device == null || !device.IsConnected)
                {
                    if (screenManager.GetScreens().Length > 2)
                    {

                    }
                }
            }
            catch (Exception e)
            {
                if (screenManager.GetScreens().Length > 2)
                {

                }
            }
        }

        //**************************************************
        // Gets a device with a certain player
        //**************************************************
        public static void GetDevice2(IAsyncResult result)
        {

            try
            {
                // The device chosen here is the one every save and load method uses.
                device2 = StorageDevice.EndShowSelector(result);
                    if (device2 == null || !device2.IsConnected)
                    {
                        if (screenManager.GetScreens().Length > 2)
                        {
                        }
                    }
            }
            catch (Exception e)
            {
                if (screenManager.GetScreens().Length > 2)
                {

                }
            }
        }

        //**************************************************
        // Saves SaveGameData to the storage device
        //**************************************************
        public static void DoSaveGame(SaveGameData data)
        {
            // Without a connected device2 the score is not saved at all.
            if (device2 == null || !device2.IsConnected)
                return;
            // The load opens and disposes its own container, so it has to run before this method
            // opens one. A table that could not be read is left as it is.
            List<SaveGameData> scores = DoLoadGame();
            // DoLoadGame returns null only when reading threw, since its catch leaves the list
            // unassigned.
            if (scores == null)
                return;
            Stream stream = null;
            StorageContainer container = null;
            try
            {
                // Waiting on the handle makes the asynchronous open blocking, so the container is
                // ready on the next line; the handle is closed once EndOpenContainer has taken the
                // result.
                IAsyncResult r = device2.BeginOpenContainer("Merger Save", null, null);
                r.AsyncWaitHandle.WaitOne();
                container = device2.EndOpenContainer(r);
                r.AsyncWaitHandle.Close();

                string filename = "savegame.sav";
                // The old file is removed and a new one created, so the file holds only the list
                // serialized below.
                if (container.FileExists(filename))
                    container.DeleteFile(filename);

                stream = container.CreateFile(filename);
				
				// The loaded table is expected in descending order; the new entry goes before the
				// first score it equals or beats, so a tie ranks above the older entry. Example:
				// scores 500, 300, 0... and data.Score 300 inserts at index 1. A score lower than
				// every entry is not inserted.
				for (int i = 0; i < scores.Count; i++)
                {               

                    if (data.Score >= scores[i].Score)
                    {
                        scores.Insert(i, data);
						
						break;
                    }
                }

                // One insertion makes eleven entries from a table of ten, so removing index 10
                // drops the lowest and keeps the top ten.
                if (scores.Count > 10)
                    scores.RemoveAt(10);

                // The whole table is written back as XML; any exception is swallowed, and the
                // finally block closes the stream before disposing the container.
                XmlSerializer serializer = new XmlSerializer(typeof(List<SaveGameData>));
                serializer.Serialize(stream, scores);
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }

                if (container != null)
                {
                    container.Dispose();
                    container = null;
                }
            }
        }

        //**************************************************
        // Saves LevelData to the storage device
        //**************************************************
        public static void DoSaveLevelData(string difficultyName, string levelName)
        {
            // No connected device means progress is not recorded.
            if (device2 == null || !device2.IsConnected)
                return;
            // Loaded before the container is opened here, since the load opens and disposes its
            // own.
            List<LevelData> level = DoLoadLevelData();
            // Progress that could not be read is left as it is.
            if (level == null)
                return;
            Stream stream = null;
            StorageContainer container = null;
            try
            {
                IAsyncResult r = device2.BeginOpenContainer("Merger Save", null, null);
                r.AsyncWaitHandle.WaitOne();
                container = device2.EndOpenContainer(r);
                r.AsyncWaitHandle.Close();

                string name = (gamerProfile != null) ? gamerProfile.Gamertag : "Guest";

                // One progress file per profile, for example leveldata_Guest.sav.
                string filename = "leveldata_" + name + ".sav";
                if (container.FileExists(filename))
                    container.DeleteFile(filename);

                stream = container.CreateFile(filename);

                // Stays true only if, once the named level is marked, every level of the same
                // difficulty is cleared. Example: nineteen Easy levels cleared and "Level 20" just
                // marked keeps it true and earns CLEAR_EASY.
                bool clearedAll = true;
                foreach (LevelData l in level)
                {
                    // String.Equals is an exact, case-sensitive match, so the names must be
                    // spelled as stored, such as "Normal" and "Level 7".
                    if (l.DifficultyName.Equals(difficultyName) && l.LevelName.Equals(levelName))
                    {
                        l.cleared = true;
                        foreach (LevelData k in level)
                        {
                            if (k.DifficultyName.Equals(difficultyName) && !k.cleared)
                                clearedAll = false;
                        }
                        break;
                    }
                }

                XmlSerializer serializer = new XmlSerializer(typeof(List<LevelData>));
                serializer.Serialize(stream, level);

                // Closed and nulled before the medal save because DoSaveMedalData loads and opens
                // the same container on device2; nulling stops the finally block from closing them
                // a second time.
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }

                if (container != null)
                {
                    container.Dispose();
                    container = null;
                }

                // Only the three names in difficulty map to a medal; any other name earns nothing.
                // The popup gets no controlling player.
                if (clearedAll)
                {
                    if (difficultyName.Equals("Easy"))
                    {
                        DoSaveMedalData(Medal.CLEAR_EASY, Game1.screenManager, null);
                    }
                    else if (difficultyName.Equals("Normal"))
                    {
                        DoSaveMedalData(Medal.CLEAR_NORMAL, Game1.screenManager, null);
                    }
                    else if (difficultyName.Equals("Hard"))
                    {
                        DoSaveMedalData(Medal.CLEAR_HARD, Game1.screenManager, null);
                    }
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }

                if (container != null)
                {
                    container.Dispose();
                    container = null;
                }
            }
        }

        //**************************************************
        // Saves MedalData to the storage device
        //**************************************************
        public static void DoSaveMedalData(Medal medalType, ScreenManager aScreenManager, PlayerIndex? playerIndex)
        {
            // Without a connected device the medal is neither saved nor announced.
            if (device2 == null || !device2.IsConnected)
                return;
            // Loaded before this method opens its container, because the load opens and disposes
            // its own. Medals that could not be read are left as they are.
            List<MedalData> medals = DoLoadMedalData();
            if (medals == null)
                return;
            Stream stream = null;
            StorageContainer container = null;
            try
            {
                IAsyncResult r = device2.BeginOpenContainer("Merger Save", null, null);
                r.AsyncWaitHandle.WaitOne();
                container = device2.EndOpenContainer(r);
                r.AsyncWaitHandle.Close();

                string name = (gamerProfile != null) ? gamerProfile.Gamertag : "Guest";

                // One medal file per profile, for example medaldata_Guest.sav.
                string filename = "medaldata_" + name + ".sav";
                if (container.FileExists(filename))
                    container.DeleteFile(filename);

                stream = container.CreateFile(filename);

                // Finds the entry for medalType; the popup appears only the first time it is
                // earned, but the file is rewritten even when it was already owned.
                foreach (MedalData m in medals)
                {
                    if (m.mMedal.Equals(medalType))
                    {
                        if (!m.mOwn)
                        {
                            aScreenManager.AddScreen(new MedalsPopup(medalType), playerIndex);
                        }
                        m.mOwn = true;
                        break;
                    }
                }


                XmlSerializer serializer = new XmlSerializer(typeof(List<MedalData>));
                serializer.Serialize(stream, medals);
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }

                if (container != null)
                {
                    container.Dispose();
                    container = null;
                }
            }
        }

        //**************************************************
        // Loads SaveGameData from the storage device
        //**************************************************
        public static List<SaveGameData> DoLoadGame()
        {
            // With no device an empty list comes back, which DoSaveGame never reaches since it
            // returns earlier on the same check.
            if (device2 == null || !device2.IsConnected)
                return new List<SaveGameData>();
            // Stays null if any exception is caught below, which tells DoSaveGame the table could
            // not be read.
            List<SaveGameData> scores = null;
            Stream stream = null;
            StorageContainer container = null;
            try
            {
                IAsyncResult r = device2.BeginOpenContainer("Merger Save", null, null);
                r.AsyncWaitHandle.WaitOne();
                container = device2.EndOpenContainer(r);
                r.AsyncWaitHandle.Close();
                string filename = "savegame.sav";
                // With no file yet, a default table of ten is returned: one entry with
                // HighscoreScreen.CREATOR_SCORE followed by nine blank entries scoring 0.
                if (!container.FileExists(filename))
                {
                    scores = new List<SaveGameData>();
                    scores.Add(new SaveGameData { PlayerName = "Taldavex", Score = HighscoreScreen.CREATOR_SCORE });
                    for (int i = 0; i < 9; i++)
                    {
                        scores.Add(new SaveGameData { PlayerName = "", Score = 0 });
                    }
                    container.Dispose();
                    return scores;
                }

                stream = container.OpenFile(filename, FileMode.Open);
                XmlSerializer serializer = new XmlSerializer(typeof(List<SaveGameData>));
                scores = (List<SaveGameData>)serializer.Deserialize(stream);
                // A null result or a table shorter than ten is swapped for the same default table,
                // so a successful load always gives at least ten entries; for example a file with
                // seven entries is discarded.
                if (scores == null || scores.Count < 10)
                {
                    scores = new List<SaveGameData>();
                    scores.Add(new SaveGameData { PlayerName = "Taldavex", Score = HighscoreScreen.CREATOR_SCORE });
                    for (int i = 0; i < 9; i++)
                    {
                        scores.Add(new SaveGameData { PlayerName = "", Score = 0 });
                    }
                }

            }
            catch (Exception e)
            {
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }

                if (container != null)
                {
                    container.Dispose();
                    container = null;
                }
            }

            return scores;
        }

        //**************************************************
        // Loads LevelData from the storage device
        //**************************************************
        public static List<LevelData> DoLoadLevelData()
        {
            // With no device, default progress is built in memory: three difficulties times twenty
            // levels gives sixty entries named "Level 1" to "Level 20", none cleared.
            if (device2 == null || !device2.IsConnected)
            {
                List<LevelData> level = new List<LevelData>();
                foreach(String s in difficulty) 
                {
                    for (int i = 1; i <= 20; i++)
                    {
                        LevelData newLevel = new LevelData();
                        newLevel.DifficultyName = s;
                        newLevel.LevelName = "Level " + i;
                        newLevel.cleared = false;
                        level.Add(newLevel);
                    }
                }
                return level;
            }
            List<LevelData> level2 = null;
            Stream stream = null;
            StorageContainer container = null;
            try
            {
                IAsyncResult r = device2.BeginOpenContainer("Merger Save", null, null);
                r.AsyncWaitHandle.WaitOne();
                container = device2.EndOpenContainer(r);
                r.AsyncWaitHandle.Close();

                string name = (gamerProfile != null) ? gamerProfile.Gamertag : "Guest";

                string filename = "leveldata_" + name + ".sav";
                // A profile without a progress file gets the same sixty uncleared entries.
                if (!container.FileExists(filename))
                {
                    level2 = new List<LevelData>();
                    foreach(String s in difficulty) 
                    {
                        for (int i = 1; i <= 20; i++)
                        {
                            LevelData newLevel = new LevelData();
                            newLevel.DifficultyName = s;
                            newLevel.LevelName = "Level " + i;
                            newLevel.cleared = false;
                            level2.Add(newLevel);
                        }
                    }
                    container.Dispose();
                    return level2;
                }

                stream = container.OpenFile(filename, FileMode.Open);
                XmlSerializer serializer = new XmlSerializer(typeof(List<LevelData>));
                // XmlSerializer reports malformed XML as InvalidOperationException; level2 then
                // stays null, and DoSaveLevelData returns without writing.
                try
                {
                    level2 = (List<LevelData>)serializer.Deserialize(stream);
                }
                catch(System.InvalidOperationException e)
                {
                }

            }
            catch (Exception e)
            {
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }

                if (container != null)
                {
                    container.Dispose();
                    container = null;
                }
            }
            return level2;
        }

        //**************************************************
        // Loads MedalData from the storage device
        //**************************************************
        public static List<MedalData> DoLoadMedalData()
        {
            // With no device, the ten medals are built in memory, one entry per listed Medal
            // value.
            if (device2 == null || !device2.IsConnected)
            {
                List<MedalData> medals = new List<MedalData>();
                medals.Add(new MedalData(Medal.CLEAR_EASY, "Level Mode Novice", "Clear all easy levels in Level Mode"));
                medals.Add(new MedalData(Medal.CLEAR_NORMAL, "Level Mode Expert", "Clear all normal levels in Level Mode"));
                medals.Add(new MedalData(Medal.CLEAR_HARD, "Level Mode Master", "Clear all hard levels in Level Mode"));
                medals.Add(new MedalData(Medal.NO_BACKING, "Don't Look Back", "Don't undo a single move on an level 15 or higher puzzle in Endless Mode"));
                medals.Add(new MedalData(Medal.BEAT_HIGHSCORE, "Beat The Creator", "Beat the creators highscore"));
                medals.Add(new MedalData(Medal.REACH_LOW, "Endless Mode Novice", "Beat level 15 in Endless Mode"));
                medals.Add(new MedalData(Medal.REACH_MED, "Endless Mode Expert", "Beat level 30 in Endless Mode"));
                medals.Add(new MedalData(Medal.REACH_HIGH, "Endless Mode Master", "Beat level 45 in Endless Mode"));
                medals.Add(new MedalData(Medal.SPEEDY_SOLVER, "Quick Draw", "Solve a Level 15 or higher puzzle under 7 seconds in Endless Mode"));
                medals.Add(new MedalData(Medal.ROW_SOLVER, "Merger Grandmaster", "Solve 30 levels on the same life in Endless Mode"));
                return medals;
            }
            List<MedalData> medals2 = null;
            Stream stream = null;
            StorageContainer container = null;
            try
            {
                IAsyncResult r = device2.BeginOpenContainer("Merger Save", null, null);
                r.AsyncWaitHandle.WaitOne();
                container = device2.EndOpenContainer(r);
                r.AsyncWaitHandle.Close();

                string name = (gamerProfile != null) ? gamerProfile.Gamertag : "Guest";

                string filename = "medaldata_" + name + ".sav";
                // A profile without a medal file gets the same ten entries; unlike the other
                // loads, the container is left for the finally block to dispose.
                if (!container.FileExists(filename))
                {
                    medals2 = new List<MedalData>();
                    medals2.Add(new MedalData(Medal.CLEAR_EASY, "Level Mode Novice", "Clear all easy levels in Level Mode"));
                    medals2.Add(new MedalData(Medal.CLEAR_NORMAL, "Level Mode Expert", "Clear all normal levels in Level Mode"));
                    medals2.Add(new MedalData(Medal.CLEAR_HARD, "Level Mode Master", "Clear all hard levels in Level Mode"));
                    medals2.Add(new MedalData(Medal.NO_BACKING, "Don't Look Back", "Don't undo a single move on an level 15 or higher puzzle in Endless Mode"));
                    medals2.Add(new MedalData(Medal.BEAT_HIGHSCORE, "Beat The Creator", "Beat the creators highscore"));
                    medals2.Add(new MedalData(Medal.REACH_LOW, "Endless Mode Novice", "Beat level 15 in Endless Mode"));
                    medals2.Add(new MedalData(Medal.REACH_MED, "Endless Mode Expert", "Beat level 30 in Endless Mode"));
                    medals2.Add(new MedalData(Medal.REACH_HIGH, "Endless Mode Master", "Beat level 45 in Endless Mode"));
                    medals2.Add(new MedalData(Medal.SPEEDY_SOLVER, "Quick Draw", "Solve a Level 15 or higher puzzle under 7 seconds in Endless Mode"));
                    medals2.Add(new MedalData(Medal.ROW_SOLVER, "Merger Grandmaster", "Solve 30 levels on the same life in Endless Mode"));
                }
                else
                {
                    stream = container.OpenFile(filename, FileMode.Open);
                    XmlSerializer serializer = new XmlSerializer(typeof(List<MedalData>));
                    try
                    {
                        // Malformed XML leaves medals2 null, so DoSaveMedalData writes nothing.
                        medals2 = (List<MedalData>)serializer.Deserialize(stream);
                    }
                    catch (System.InvalidOperationException e)
                    {
                    }
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }

                if (container != null)
                {
                    container.Dispose();
                    container = null;
                }
            }
            return medals2;
        }



        //**************************************************
        // Creates a save-file
        //**************************************************
        static void DoCreate(StorageDevice device)
        {
            IAsyncResult r = device.BeginOpenContainer("Merger Save", null, null);
            r.AsyncWaitHandle.WaitOne();

            StorageContainer container = device.EndOpenContainer(r);
            r.AsyncWaitHandle.Close();

            // This file is separate from the score, progress and medal files that the save methods
            // write.
            string filename = "save.sav";

            // Only creates an empty file when none exists; an existing file is left as it is.
            if (!container.FileExists(filename))
            {
                // Create the file.
                Stream stream = container.CreateFile(filename);

                // Dispose the stream.
                stream.Close();
            }

            container.Dispose();
        }


        //**************************************************
        // Opens a save-file
        //**************************************************
        static void DoOpen(StorageDevice device)
        {
            // The stream is opened and closed without reading; FileMode.Open throws
            // FileNotFoundException if save.sav is absent.
            if (device == null || !device.IsConnected)
                return;

            IAsyncResult r = device.BeginOpenContainer("Merger Save", null, null);
            r.AsyncWaitHandle.WaitOne();

            StorageContainer container = device.EndOpenContainer(r);
            r.AsyncWaitHandle.Close();
            string filename = "save.sav";
            Stream stream = container.OpenFile(filename, FileMode.Open);

            stream.Close();

            container.Dispose();
        }

        //**************************************************
        // Prints out the list of files in the dir
        //**************************************************
        static void DoEnumerate(StorageDevice device)
        {
            IAsyncResult r = device.BeginOpenContainer("Merger Save", null, null);
            r.AsyncWaitHandle.WaitOne();
            StorageContainer container = device.EndOpenContainer(r);
            r.AsyncWaitHandle.Close();

            // Writes the name of each file in the container to the console, one per line.
            string[] filenames = container.GetFileNames();
            foreach (string filename in filenames)
                Console.WriteLine(filename);
            container.Dispose();
        }

        //**************************************************
        // Deletes a save-file
        //**************************************************
        static void DoDelete(StorageDevice device)
        {
            IAsyncResult r = device.BeginOpenContainer("Merger Save", null, null);
            r.AsyncWaitHandle.WaitOne();

            StorageContainer container = device.EndOpenContainer(r);
            r.AsyncWaitHandle.Close();

            string filename = "save.sav";

            // Removes only save.sav; the score, progress and medal files stay.
            if (container.FileExists(filename))
            {
                container.DeleteFile(filename);
            }

            container.Dispose();
        }

        //************************************************
        // Opens a title content file and prints its size.
        //************************************************
        public static void DoOpenFile()
        {
            try
            {
                // TitleContainer reads from the game's own install location, and a missing file is
                // caught rather than passed on.
                Stream stream = TitleContainer.OpenStream("ship.dds");

                Console.WriteLine("File Size: " + stream.Length);

                stream.Close();
            }
            catch (FileNotFoundException e)
            {

            }
        }
    }

    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            // The using block disposes the game once Run returns, which happens when the game
            // exits.
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
