#region File Description
// gamescene.cs
// 
// implemention of the actual gameplayscreen. 
#endregion

#region Using Statements
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Merger {
    /// <summary>
    /// Runs one player's puzzle board. A board is either grown from a single blob by random splits
    /// or read from a text file, and the player merges pairs that sit two cells apart, in a row or
    /// diagonally, into their midpoint until no merges are needed. Each split is recorded as a
    /// solution move and each player merge goes on an undo list. Giving up or timing out first
    /// rewinds the player's merges, then replays the recorded splits in reverse as merges. Update
    /// drives animation, timers, scoring and level changes, HandleInput turns pad and keyboard
    /// presses into selecting, merging, undoing and giving up, and Draw renders the board and the
    /// mode's side panel. LoadContent must run before init, and init before Update, because
    /// building a board needs the loaded textures and Update reads the marked blob that building
    /// sets.
    /// </summary>
    class GameSceneObject {
        // the different logical states.
        public List<Move> moveList;
        /// <summary>
        /// Splits recorded while generating, or index pairs read from a level file; the auto-solver
        /// pops them from the end, so the split made last is merged first.
        /// </summary>
        List<Move> solutionList;
        /// <summary>
        /// Every blob on the board, including merged-away ones, which stay in the list parked at
        /// (-2, -2) instead of being removed.
        /// </summary>
        public List<GameObject> gameObjects;
        /// <summary>
        /// Position-only copies of the board as built, before any merge; Save writes these, so a
        /// saved file holds the starting layout rather than the current one.
        /// </summary>
        List<GameObject> savingGameObjects;
        /// <summary>
        /// While true, HandleInput ignores the player and Update plays the automatic solution; set
        /// by GiveUp or by declining to stay after a timeout.
        /// </summary>
        bool solvingPuzzle;
        /// <summary>
        /// Solver phase: true while the player's own merges are still being undone, false once it
        /// replays solutionList.
        /// </summary>
        bool goingBackwards;
        
        /// <summary>
        /// Countdown between solver steps: 0.2 s per undone move, 0.3 s per replayed merge.
        /// </summary>
        float solvingTimer;

        /// <summary>
        /// Blob held with A; in a merge it is the survivor that ends on the midpoint.
        /// </summary>
        GameObject selectedObject;
        /// <summary>
        /// Partner in the running merge or undo; when a merge completes it is parked at (-2, -2).
        /// </summary>
        GameObject mergeToObject;
        /// <summary>
        /// Blob under the selector, moved by stick flicks; it must be set before Update runs, which
        /// reads its position every frame.
        /// </summary>
        GameObject markedObject;
        /// <summary>
        /// Target midpoint of the running merge; the value (-2, -2) instead marks the running
        /// animation as an undo.
        /// </summary>
        Vector2 mergeToPos;
        /// <summary>
        /// Screen point of the drag cursor while a blob is held; on A release the merge partner is
        /// the blob this point touches.
        /// </summary>
        Vector2 markerVector;
        /// <summary>
        /// Screen position of the selector, eased toward the marked blob so it slides rather than
        /// jumps.
        /// </summary>
        Vector2 markedVisualVector;
        /// <summary>
        /// Static, so split-screen boards all draw from one shared sequence.
        /// </summary>
        static Random random = new Random();

        SpriteFont gameFont;
        #region Consts
        /// <summary>
        /// Full timer and starting score timer, in seconds.
        /// </summary>
        const float MAX_TIME = 100f;
        /// <summary>
        /// Seconds of frozen timer bought by one time stopper.
        /// </summary>
        const float STOP_TIME = 10f;
        /// <summary>
        /// Seconds added to the timer per solved Endless board (capped at MAX_TIME); also the
        /// easing rate of the blob, selector and scale Lerps.
        /// </summary>
        const float BONUS_TIME = 20f;
        #endregion
        #region Textures / Models

        // Border around the entire level. Also has the buttons.
        Texture2D backgroundTexture;
        Texture2D menuFrame;

        // Stone frame
        Texture2D playfield;
        
        // The backgrounds of a merge gameObject.
        AnimatedSprite.AnimatedTexture blob;
        AnimatedSprite.AnimatedTexture blob2;
        
        Texture2D dragblob;
        Texture2D thingSprite;
        Texture2D selector;

        Texture2D timerBackground;
        Texture2D timerMask;
        Texture2D lifeBackground;
        Texture2D lifeMarker;

        Texture2D possibleMerge;
        Texture2D giveUpFrame;
        Texture2D warningFrame;

        #endregion
        #region Animation Members

        /// <summary>
        /// Merges still needed: the number of splits, or blob count minus one for a loaded board; a
        /// merge lowers it, an undo raises it, and zero ends the board.
        /// </summary>
        int numberOfMoves;
        /// <summary>
        /// True while a merge or undo is easing; input is ignored until the blobs snap into place.
        /// </summary>
        bool animating;

        #endregion
        #region Input variables
        MouseState lastMouseState;
        KeyboardState lastKeyboardState;
        GamePadState lastGamePadState;
        #endregion

        /// <summary>
        /// When true a cell may hold two blobs (a stack); IsPositionFree then rejects only a third.
        /// </summary>
        bool allowingDoubles;

        /// <summary>
        /// Displayed timer, eased toward currentTimer so the bar shrinks smoothly.
        /// </summary>
        float timer;
        /// <summary>
        /// Real seconds left in Endless; reaching zero costs a life.
        /// </summary>
        float currentTimer;
        /// <summary>
        /// Seconds left of a time stopper; while positive, currentTimer and scoreTimer do not
        /// drain.
        /// </summary>
        float stopTimer;
        /// <summary>
        /// Starts at MAX_TIME each board and drains one per second of unfrozen play; its whole part
        /// times the level is the points earned.
        /// </summary>
        float scoreTimer;
        /// <summary>
        /// Once this is zero, the next dead board that finishes ends the run on the high-score
        /// screen.
        /// </summary>
        int lives;
        /// <summary>
        /// Charges spent with X; each sets stopTimer to STOP_TIME.
        /// </summary>
        int timestoppers;
        /// <summary>
        /// Drives board size (5 + level/5 splits, at most 14), timer speed and the score
        /// multiplier.
        /// </summary>
        int level;
        /// <summary>
        /// Set on timeout or give-up: freezes the timer and means the current board scores nothing.
        /// </summary>
        bool dead;
        public string difficultyLevel;
        /// <summary>
        /// A name like "Level 7"; null makes init generate boards instead of reading a file.
        /// </summary>
        string levelToLoad;

        public GameModes gameMode;
        
        public int score = 0;
        /// <summary>
        /// Score as displayed, counting up toward score at 100 × level points per second.
        /// </summary>
        float shownScore = 0;
        /// <summary>
        /// Endless boards solved without losing a life; reset by timeout or give-up, and the
        /// ROW_SOLVER medal is awarded at 30.
        /// </summary>
        int levelsInRow = 0;

        GameplayScreen gps;
        PlayerIndex? controllingPlayer;

        public Viewport viewport;

        /// <summary>
        /// True once the stick is back near centre (under 0.2), arming the next flick (over 0.8) to
        /// move the selector; the gap keeps one flick from stepping twice.
        /// </summary>
        bool leftThumbZero = true;

        /// <summary>
        /// Set on the frame the pause menu opens and cleared by each Update.
        /// </summary>
        bool isPausing = false;
        /// <summary>
        /// Hides the blobs after a dialog or scoring box opens; cleared at the start of the next
        /// Update.
        /// </summary>
        bool invisible = false;
        
        /// <summary>
        /// False when merges remain but no pair has a valid merge with an empty midpoint; this
        /// shows the warning panel.
        /// </summary>
        bool foundValidMoveLeft = true;

        /// <summary>
        /// Number of the next Story level; LoadLevel sends trial players back to the menu once it
        /// passes 10.
        /// </summary>
        int newLevelNumber = 0;
        /// <summary>
        /// Eases to 0.75 while a blob is held and back to 1 otherwise.
        /// </summary>
        float selectorScale = 1;

        /// <summary>
        /// Stays true while no undo is used on the current board; the NO_BACKING medal needs it.
        /// </summary>
        bool dontLookBack;

        /// <summary>
        /// Three lives and a full timer at level 0; levelToLoad stays null in every mode here, so
        /// init generates a board.
        /// </summary>
        public GameSceneObject(GameModes gameMode) {
            this.gameMode = gameMode;

            if (gameMode == GameModes.HowToPlay) {
                levelToLoad = null;
                difficultyLevel = null;
            }

            animating = false;
            allowingDoubles = true;
            foundValidMoveLeft = true;
            timer = MAX_TIME;
            currentTimer = MAX_TIME;
            dead = false;
            lives = 3;
            timestoppers = 0;
            stopTimer = 0;
            level = 0;
        }

        /// <summary>
        /// Same start as the first constructor but at a chosen level, which sets the split count,
        /// timer speed and score multiplier of the first board.
        /// </summary>
        public GameSceneObject(GameModes gameMode, int startLevel) {
            this.gameMode = gameMode;
            levelToLoad = null;
            difficultyLevel = null;

            animating = false;
            allowingDoubles = true;
            foundValidMoveLeft = true;
            timer = MAX_TIME;
            currentTimer = MAX_TIME;
            dead = false;
            lives = 3;
            levelsInRow = 0;
            timestoppers = 0;
            stopTimer = 0;
            level = startLevel;
        }

        /// <summary>
        /// Story setup at level 1: a non-null levelToLoad makes init read the board from
        /// Content/Levels/&lt;difficulty&gt;/&lt;level&gt;.txt.
        /// </summary>
        public GameSceneObject(GameModes gameMode, string difficultyLevel, string levelToLoad) {
            this.gameMode = gameMode;

            this.levelToLoad = levelToLoad;
            this.difficultyLevel = difficultyLevel;

            animating = false;
            allowingDoubles = true;
            foundValidMoveLeft = true;
            timer = MAX_TIME;
            currentTimer = MAX_TIME;
            dead = false;
            lives = 3;
            levelsInRow = 0;
            timestoppers = 0;
            stopTimer = 0;
            level = 1;
        }
        
        /// <summary>
        /// Splits the screen for split-screen play. Two players halve the width, and three or more
        /// also halve the height. playerNumber % 2 picks the column and / 2 picks the row. With
        /// four players, player 3 gets column 1, row 1.
        /// </summary>
        public void LoadContent(ContentManager content, Viewport viewport, int playerNumber, int numberOfPlayers) {
            gameFont = content.Load<SpriteFont>("gamefont");
            blob = new AnimatedSprite.AnimatedTexture(Vector2.Zero, 0.0f, 1f, 1f);
            blob.Load(content, "Images/AnimatingBlob2", 6, 10);
            blob2 = new AnimatedSprite.AnimatedTexture(Vector2.Zero, 0.0f, 1f, 1f);
            blob2.Load(content, "Images/AnimatingBlob2-double3", 6, 10);
            dragblob = content.Load<Texture2D>("Images/drag-sprite3");
            thingSprite = content.Load<Texture2D>("Images/Thingy3");
            selector = content.Load<Texture2D>("Images/drag-selector");

            timerBackground = content.Load<Texture2D>("Images/timer-background");
            timerMask = content.Load<Texture2D>("Images/timer-mask");
            lifeBackground = content.Load<Texture2D>("Images/life-background");
            lifeMarker = content.Load<Texture2D>("Images/life-marker");

            backgroundTexture = content.Load<Texture2D>("Images/GameplayBackground");
            menuFrame = content.Load<Texture2D>("Images/MenuFrame3");
            playfield = content.Load<Texture2D>("Images/Playfield4");

            possibleMerge = content.Load<Texture2D>("Images/PossibleMerge");

            giveUpFrame = content.Load<Texture2D>("Images/GiveUpFrame");
            warningFrame = content.Load<Texture2D>("Images/Warning");

            // Copies only the bounds; the halving below then shrinks this copy to one player's
            // share of the screen.
            this.viewport = new Viewport(viewport.Bounds);

            if (numberOfPlayers >= 2)
            {
                this.viewport.Width = this.viewport.Width / 2;
            }
            if (numberOfPlayers >= 3)
            {
                this.viewport.Height = this.viewport.Height / 2;
            }

            // Example: three players on 1280×720 get 640×360 tiles, and player 2 lands at (0,
            // 360).
            this.viewport.X = (playerNumber % 2) * this.viewport.Width;
            this.viewport.Y = (playerNumber / 2) * this.viewport.Height;
        }

        /// <summary>
        /// Must follow LoadContent, because building a board creates GameObjects from the loaded
        /// blob textures and LoadLevel may use gps.
        /// </summary>
        public void init(GameplayScreen gps, PlayerIndex? controllingPlayer) {
            this.controllingPlayer = controllingPlayer;
            this.gps = gps;

            if (levelToLoad == null) {
                GenerateLevel();
            } else {
                LoadLevel();
            }
        }

        /// <summary>
        /// Builds a board with a fixed number of splits; CenteringObjects calls this to retry at
        /// the same size when a board grows wider than the playfield.
        /// </summary>
        private void GenerateLevel(int moves) {
            dontLookBack = true;
            
            moveList = new List<Move>();
            solutionList = new List<Move>();
            gameObjects = new List<GameObject>();
            // The puzzle grows from one blob at (0, 0); every split turns one blob into two, so n
            // splits leave n + 1 blobs and need n merges.
            gameObjects.Add(new GameObject(blob, blob2, possibleMerge, new Vector2(0, 0)));

            numberOfMoves = moves;

            solvingPuzzle = false;
            goingBackwards = true;
            foundValidMoveLeft = true;
            solvingTimer = 0.0f;

            // GENERATES THE PUZZLE

            for (int i = 0; i < moves; i++) {
                bool splitSuccessful = false;
                int attempts = 0;
                while (!splitSuccessful) {
                    int ranIndex = random.Next(gameObjects.Count);
                    int ranSplit = random.Next(4);
                    if (CheckValidSplit(ranIndex, ranSplit)) {
                        // After a successful split the new blob is last in the list, so this pair
                        // is exactly the two blobs one reverse merge joins again.
                        solutionList.Add(new Move(gameObjects[ranIndex], gameObjects.Last(), gameObjects));
                        splitSuccessful = true;
                    }
                    attempts++;
                    // Thirty misses on one split count as a dead end; the whole board is rebuilt
                    // through the parameterless overload, which takes its split count from level.
                    if (attempts > 30) {
                        GenerateLevel();
                        return;
                    }
                }
            }
            // CENTERS THE PUZZLE
            if (CenteringObjects()) {
                scoreTimer = MAX_TIME;
                // SAVE THE UNSOLVED LEVEL
                savingGameObjects = new List<GameObject>();
                // The selector starts on the blob nearest (4.9, 4.9); the strict < keeps the
                // earlier pick on ties.
                markedObject = gameObjects.Last();
                foreach (var thing in gameObjects) {
                    if (Vector2.Distance(new Vector2(4.9f, 4.9f), thing.boardPosition) < Vector2.Distance(new Vector2(4.9f, 4.9f), markedObject.boardPosition))
                        markedObject = thing;
                    // Textures are null because these copies only carry positions for Save.
                    savingGameObjects.Add(new GameObject(null, null, null, thing.boardPosition));
                }
                // Selector offset: 64 px per cell, 64 px right for the board margin, 18 px up-left
                // for the frame; a blob at (5, 5) gives (366, 302).
                markedVisualVector = markedObject.boardPosition * 64f - new Vector2(18,18) + new Vector2(64, 0);
                
            }
        }

        /// <summary>
        /// Split count starts at 5 and grows by one every five levels, capped at 14 from level 45;
        /// level 12 gives 5 + 2 = 7 splits.
        /// </summary>
        private void GenerateLevel() {
            dontLookBack = true;
            
            int moves = (5 + level / 5);
            if (moves > 14)
                moves = 14;
            moveList = new List<Move>();
            solutionList = new List<Move>();
            gameObjects = new List<GameObject>();
            gameObjects.Add(new GameObject(blob, blob2, possibleMerge, new Vector2(0, 0)));

            numberOfMoves = moves;

            solvingPuzzle = false;
            goingBackwards = true;
            foundValidMoveLeft = true;
            solvingTimer = 0.0f;

            // GENERATES THE PUZZLE

            for (int i = 0; i < moves; i++) {
                bool splitSuccessful = false;
                int attempts = 0;
                while (!splitSuccessful) {
                    int ranIndex = random.Next(gameObjects.Count);
                    int ranSplit = random.Next(4);
                    if (CheckValidSplit(ranIndex, ranSplit)) {
                        // Same pairing as the sized overload: the source blob and the one just
                        // appended.
                        solutionList.Add(new Move(gameObjects[ranIndex], gameObjects.Last(), gameObjects));
                        splitSuccessful = true;
                    }
                    attempts++;
                    // Restarting picks a fresh random layout with the same level-derived count.
                    if (attempts > 30) {
                        GenerateLevel();
                        return;
                    }
                }
            }
            // CENTERS THE PUZZLE
            if (CenteringObjects()) {
                scoreTimer = MAX_TIME;
                // SAVE THE UNSOLVED LEVEL
                savingGameObjects = new List<GameObject>();
                markedObject = gameObjects.Last();
                foreach (var thing in gameObjects) {
                    if (Vector2.Distance(new Vector2(4.9f, 4.9f), thing.boardPosition) < Vector2.Distance(new Vector2(4.9f, 4.9f), markedObject.boardPosition))
                        markedObject = thing;
                    savingGameObjects.Add(new GameObject(null, null, null, thing.boardPosition));
                }
                markedVisualVector = markedObject.boardPosition * 64f - new Vector2(18, 18) + new Vector2(64, 0);
            }
        }

        /// <summary>
        /// Reads a Story board from file, or returns to the level menu when the file is missing or
        /// a trial player is past level 10.
        /// </summary>
        private void LoadLevel() {
            dontLookBack = true;
            
            moveList = new List<Move>();
            // Load also refills solutionList from the same file.
            gameObjects = Load(difficultyLevel, levelToLoad);

            // newLevelNumber is only set by accepting the next-level prompt, so the trial limit
            // applies to levels reached in play.
            if (gameObjects == null || (Guide.IsTrialMode && newLevelNumber > 10)) {
                // Removes this gameplay screen before loading the menu stack, so the board isn't
                // left underneath.
                gps.ScreenManager.RemoveScreen(gps);
                LoadingScreen.Load(gps.ScreenManager, true, controllingPlayer,
                    new BackgroundScreen(),
                    new PushStartScreen(),
                    new MainMenuScreen(),
                    new DifficultyMenuScreen(),
                    new LevelMenuScreen(difficultyLevel));
            } else {
                solvingPuzzle = false;
                goingBackwards = true;
                foundValidMoveLeft = true;
                solvingTimer = 0.0f;

                // Each merge takes one blob out of play, so n blobs need n − 1 merges.
                numberOfMoves = gameObjects.Count() - 1;

                // Loaded positions are used as written; only generated boards go through
                // CenteringObjects.
                scoreTimer = MAX_TIME;
                // SAVE THE UNSOLVED LEVEL
                savingGameObjects = new List<GameObject>();
                markedObject = gameObjects.Last();
                foreach (var thing in gameObjects) {
                    if (Vector2.Distance(new Vector2(4.9f, 4.9f), thing.boardPosition) < Vector2.Distance(new Vector2(4.9f, 4.9f), markedObject.boardPosition))
                        markedObject = thing;
                    savingGameObjects.Add(new GameObject(null, null, null, thing.boardPosition));
                }
                markedVisualVector = markedObject.boardPosition * 64f - new Vector2(18, 18) + new Vector2(64, 0);
            }
        }

        /// <summary>
        /// Splits the blob at objectIndex along one axis: the blob moves one step one way and a new
        /// blob is added one step the other way, leaving a pair two cells apart, or diagonally 2√2,
        /// whose midpoint is the old cell, which is exactly what checkValidMerge accepts. Returns
        /// false and changes nothing if the blob shares its cell with another or either target cell
        /// is full.
        /// </summary>
        private bool CheckValidSplit(int objectIndex, int split) {
            GameObject g1 = gameObjects[objectIndex];
            Vector2 gpos = g1.boardPosition;
            foreach (GameObject g2 in gameObjects) {
                if(g2 != g1 && g2.boardPosition == gpos)
                    return false;
            }
            // Split 0 is horizontal, 2 vertical, 1 and 3 the two diagonals; for example case 1 on
            // (3, 4) moves the blob to (4, 5) and adds one at (2, 3).
            switch (split) {
                #region horizontal / vertical (+shape)
                        case 0:
                            if (IsPositionFree(new Vector2(gpos.X + 1, gpos.Y)) && IsPositionFree(new Vector2(gpos.X - 1, gpos.Y))) {
                                g1.boardPosition = new Vector2(gpos.X + 1, gpos.Y);
                                gameObjects.Add(new GameObject(blob, blob2, possibleMerge, new Vector2(gpos.X - 1, gpos.Y)));
                                return true;
                            }
                            break;
                        #endregion
                        #region positiv diagonal shape pNe (+shape)
                        case 1:
                            if (IsPositionFree(new Vector2(gpos.X + 1, gpos.Y + 1)) && IsPositionFree(new Vector2(gpos.X - 1, gpos.Y - 1))) {
                                g1.boardPosition = new Vector2(gpos.X + 1, gpos.Y + 1);
                                gameObjects.Add(new GameObject(blob, blob2, possibleMerge, new Vector2(gpos.X - 1, gpos.Y - 1)));
                                return true;
                            }
                            break;
                        #endregion
                        #region horizontal / vertical (+shape)
                        case 2:
                            if (IsPositionFree(new Vector2(gpos.X, gpos.Y + 1)) && IsPositionFree(new Vector2(gpos.X, gpos.Y - 1))) {
                                g1.boardPosition = new Vector2(gpos.X, gpos.Y + 1);
                                gameObjects.Add(new GameObject(blob, blob2, possibleMerge, new Vector2(gpos.X, gpos.Y - 1)));
                                return true;
                            }
                            break;
                        #endregion
                        #region negativ diagonal shape
                        case 3:
                            if (IsPositionFree(new Vector2(gpos.X - 1, gpos.Y + 1)) && IsPositionFree(new Vector2(gpos.X + 1, gpos.Y - 1))) {
                                g1.boardPosition = new Vector2(gpos.X - 1, gpos.Y + 1);
                                gameObjects.Add(new GameObject(blob, blob2, possibleMerge, new Vector2(gpos.X + 1, gpos.Y - 1)));
                                return true;
                            }
                            break;
                        #endregion
            }
            return false;
        }

        /// <summary>
        /// With stacks allowed, a cell counts as free while it holds at most one blob, so a split
        /// may create a stack of two; without them any blob makes the cell taken.
        /// </summary>
        private bool IsPositionFree(Vector2 pos) {
            int objects = 0;
            foreach (GameObject g in gameObjects) {
                if (g.boardPosition == pos) {
                    if (allowingDoubles) {
                        objects++;
                    } else {
                        return false;
                    }
                }
            }
            if (objects < 2) {
                return true;
            } else {
                return false;
            }
        }
        
        /// <summary>
        /// Stricter than IsPositionFree: a merge midpoint must be empty, because the survivor moves
        /// into it.
        /// </summary>
        private bool IsMergePositionFree(Vector2 pos) {
            foreach (GameObject g in gameObjects) {
                if (g.boardPosition == pos) {
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts a distance of exactly 2 (two cells apart in a row or column) or one between 2.5
        /// and 3, which on whole cells admits only the diagonal 2√2 ≈ 2.83; offsets like (2, 1) at
        /// √5 ≈ 2.24 and (3, 0) at 3 are rejected.
        /// </summary>
        public bool checkValidMerge(Vector2 pos1, Vector2 pos2) {
            float dist = Vector2.Distance(pos1, pos2);
            if (dist == 2f || (dist > 2.5f && dist < 3f)) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Shifts a generated board so its bounding box is centred in a 9×9 area starting at cell
        /// 1; a board spanning more than 8 cells on either axis is rebuilt instead. minX and minY
        /// are never positive here, since no split raises the lowest coordinate above the start at
        /// 0.
        /// </summary>
        private bool CenteringObjects() {
            int minX = 100;
            int minY = 100;
            int maxX = -100;
            int maxY = -100;
            foreach (GameObject g in gameObjects) {
                if (g.boardPosition.X < minX)
                    minX = (int)g.boardPosition.X;
                if (g.boardPosition.Y < minY)
                    minY = (int)g.boardPosition.Y;
                if (g.boardPosition.X > maxX)
                    maxX = (int)g.boardPosition.X;
                if (g.boardPosition.Y > maxY)
                    maxY = (int)g.boardPosition.Y;
            }
            if (maxX - minX > 8 || maxY - minY > 8) {
                GenerateLevel(numberOfMoves);
                return false;
            } else {
                Vector2 buffer = new Vector2(9 - (maxX - minX), 9 - (maxY - minY));
                // Example: X from −3 to 2 spans 5, so buffer.X is 4 and the shift is 3 + 1 +
                // (int)(3.5 / 2) = 5, moving the blobs to 2..7; a single cell (span 0) lands on 5,
                // the centre.
                Vector2 movement = new Vector2(Math.Abs(minX) + 1 + (int)((buffer.X - 0.5f)/2), Math.Abs(minY) + 1 + (int)((buffer.Y - 0.5f)/2));
                foreach (GameObject g in gameObjects) {
                    g.boardPosition += movement;
                }
                return true;
            }
        }

        /// <summary>
        /// Advances one frame. It animates the blobs and selector and flags the blobs the marked
        /// one could merge with. It drains the Endless timer, finishes merge or undo animations,
        /// and when no merges remain moves on to the next board or a menu. A timeout opens the
        /// stay-or-solve prompt, and while solving it feeds the next undo or solution merge into
        /// the animation.
        /// </summary>
        public void Update(GameTime gameTime) {
            if (invisible)
                invisible = false;

            float time = (gameTime.ElapsedGameTime.Milliseconds / 1000f);
            
            foreach (GameObject g in gameObjects) {
                g.Update(gameTime);
            }
            
            // Flags the blobs the marked one could merge with right now, so they can be drawn as
            // hints.
            foreach (GameObject g in gameObjects) {
                if (markedObject != null && markedObject != g) {
                    if (checkValidMerge(markedObject.boardPosition, g.boardPosition)) {
                        // Midpoint of the pair; for example (2, 3) and (4, 5) meet at (3, 4).
                        Vector2 mergePos = markedObject.boardPosition + (g.boardPosition - markedObject.boardPosition) / 2;

                        if (IsMergePositionFree(mergePos)) {
                            g.isPossible = true;
                        } else {
                            g.isPossible = false;
                        }
                    } else {
                        g.isPossible = false;
                    }
                } else {
                    g.isPossible = false;
                }
            }

            // Eases about a third of the way per frame at 60 fps (0.016 s × 20); markedObject must
            // already be set.
            markedVisualVector = Vector2.Lerp(markedVisualVector, markedObject.boardPosition * 64f - new Vector2(18, 18) + new Vector2(64, 0), time * BONUS_TIME);

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            blob.UpdateFrame(elapsed);
            blob2.UpdateFrame(elapsed);

            // Example: on level 3 the shown score climbs 300 points per second until it reaches
            // score.
            if (shownScore < score)
                shownScore += time * (100 * level);
            if (shownScore > score)
                shownScore = score;

            isPausing = false;

            // Story boards are untimed, and a dead board's timer stands still until the next
            // board.
            if (gameMode != GameModes.Story && !dead) {
                if (stopTimer > 0)
                    stopTimer -= time;
                else {
                    // The timer drains faster with level, at 1 + level/60 seconds per second,
                    // capped at double speed from level 60; level 30 drains 1.5 s per second.
                    float scaler = 1f + level / 60f;
                    if (scaler > 2f)
                        scaler = 2f;
                    Console.WriteLine(scaler);
                    currentTimer -= time * scaler;
                    scoreTimer -= time;
                }
                // Eases the displayed timer toward the real one at twice the frame time per frame.
                timer = MathHelper.Lerp(timer, currentTimer, time * 2);
            }
            
            if (animating) {
                // if it is a merge animation
                if (mergeToPos != new Vector2(-2, -2)) {
                    // Both blobs ease toward the midpoint until they are within 0.2 cells of each
                    // other, then snap.
                    if (Vector2.Distance(selectedObject.boardPosition, mergeToObject.boardPosition) > 0.2f) {
                        selectedObject.boardPosition = Vector2.Lerp(selectedObject.boardPosition, mergeToPos, time * BONUS_TIME);
                        mergeToObject.boardPosition = Vector2.Lerp(mergeToObject.boardPosition, mergeToPos, time * BONUS_TIME);
                    } else {
                        numberOfMoves--;
                        // The partner is parked off the board but kept in gameObjects, so an undo
                        // can bring it back from its stored Move.
                        mergeToObject.boardPosition = new Vector2(-2, -2);
                        selectedObject.boardPosition = mergeToPos;
                        animating = false;
                        selectedObject = null;
                        mergeToObject = null;
                        // Rechecks whether any pair can still merge with an empty midpoint, which
                        // drives the "No more valid moves" warning.
                        if (numberOfMoves > 0) {
                            foundValidMoveLeft = false;
                            foreach (GameObject g1 in gameObjects) {
                                foreach (GameObject g2 in gameObjects) {
                                    if (g1 != g2 && checkValidMerge(g1.boardPosition, g2.boardPosition)) {
                                        Vector2 mergePos = g1.boardPosition + (g2.boardPosition - g1.boardPosition) / 2;

                                        if (IsMergePositionFree(mergePos)) {
                                            foundValidMoveLeft = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                } else {

                    // if we are going backwards.
                    if (Vector2.Distance(selectedObject.boardPosition, moveList.Last().firstPosition) > 0.2f || Vector2.Distance(mergeToObject.boardPosition, moveList.Last().secondPosition) > 0.2f) {
                        // Undo: the partner starts on the survivor's cell and both ease back to
                        // the positions stored in the last Move until each is within 0.2 cells of
                        // them.
                        selectedObject.boardPosition = Vector2.Lerp(selectedObject.boardPosition, moveList.Last().firstPosition, time * BONUS_TIME);
                        mergeToObject.boardPosition = Vector2.Lerp(mergeToObject.boardPosition, moveList.Last().secondPosition, time * BONUS_TIME);
                    } else {
                        // Snap into place, count the merge as needed again and pop the undone
                        // move; the same valid-move scan follows.
                        numberOfMoves++;
                        selectedObject.boardPosition = moveList.Last().firstPosition;
                        mergeToObject.boardPosition = moveList.Last().secondPosition;
                        animating = false;
                        selectedObject = null;
                        mergeToObject = null;
                        moveList.RemoveAt(moveList.Count - 1);
                        if (numberOfMoves > 0) {
                            foundValidMoveLeft = false;
                            foreach (GameObject g1 in gameObjects) {
                                foreach (GameObject g2 in gameObjects) {
                                    if (g1 != g2 && checkValidMerge(g1.boardPosition, g2.boardPosition)) {
                                        Vector2 mergePos = g1.boardPosition + (g2.boardPosition - g1.boardPosition) / 2;

                                        if (IsMergePositionFree(mergePos)) {
                                            foundValidMoveLeft = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Zero remaining merges means the board is done; this runs on the frame the last merge
            // snaps.
            if (numberOfMoves == 0) {
                switch (gameMode) {
                    case GameModes.HowToPlay:
                        break;
                    // Endless: a dead board (timed out or given up, then auto-solved) scores
                    // nothing and either gives way to a fresh board or, at zero lives, ends the
                    // run.
                    case GameModes.Endless:
                        if (dead) {
                            if (lives > 0) {
                                GenerateLevel();
                                currentTimer = MAX_TIME;
                                dead = false;
                            } else {
                                LoadingScreen.Load(gps.ScreenManager, true, controllingPlayer,
                                    new BackgroundScreen(),
                                    new PushStartScreen(),
                                    new MainMenuScreen(),
                                    new HighscoreScreen(score));
                            }
                        } else {
                            // Medals and points are only handed out for boards the player solved.
                            if (!solvingPuzzle) {
                                if (level >= 15 && dontLookBack) {
                                    Game1.DoSaveMedalData(Medal.NO_BACKING, gps.ScreenManager, gps.ControllingPlayer);
                                }
                                // SPEEDY_SOLVER needs the board solved within 7 s of drained score
                                // time; frozen time and dead time don't count.
                                if (level >= 15 && (MAX_TIME - scoreTimer <= 7f)) {
                                    Game1.DoSaveMedalData(Medal.SPEEDY_SOLVER, gps.ScreenManager, gps.ControllingPlayer);
                                }
                                if (level == 15) {
                                    Game1.DoSaveMedalData(Medal.REACH_LOW, gps.ScreenManager, gps.ControllingPlayer);
                                }
                                if (level == 30) {
                                    Game1.DoSaveMedalData(Medal.REACH_MED, gps.ScreenManager, gps.ControllingPlayer);
                                }
                                if (level == 45) {
                                    Game1.DoSaveMedalData(Medal.REACH_HIGH, gps.ScreenManager, gps.ControllingPlayer);
                                }
                                // levelsInRow only counts up here and resets on any lost life, so
                                // ROW_SOLVER needs 30 boards in a row without losing one.
                                levelsInRow++;
                                if (levelsInRow == 30) {
                                    Game1.DoSaveMedalData(Medal.ROW_SOLVER, gps.ScreenManager, gps.ControllingPlayer);
                                }

                                invisible = true;

                                ScoringBoxScreen boxscreen = new ScoringBoxScreen(scoreTimer, level);
                                gps.ScreenManager.AddScreen(boxscreen, controllingPlayer);
                                // Whole seconds left times the level: 73.6 s on level 4 adds 73 ×
                                // 4 = 292.
                                score += (int)scoreTimer * level;
                                level++;
                                // Example: 85 s left plus 20 becomes 105, cut back to 100.
                                currentTimer += BONUS_TIME;
                                if(currentTimer > MAX_TIME)
                                    currentTimer = MAX_TIME;
                            }
                            // The new board uses the raised level for its split count.
                            GenerateLevel();
                            dead = false;
                        }
                        break;
                    case GameModes.Story:
                        // Story records this level as done before asking about the next one.
                        Game1.DoSaveLevelData(difficultyLevel, levelToLoad);

                        MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Start next level?");
                        confirmExitMessageBox.Accepted += ConfirmNextLevelMessageBoxAccepted;
                        confirmExitMessageBox.Cancelled += ConfirmNextLevelMessageBoxCancelled;
                        gps.ScreenManager.AddScreen(confirmExitMessageBox, controllingPlayer);

                        break;
                }
            }
            // A timeout costs one life only once, since dead blocks a repeat; the prompt either
            // keeps the board (untimed and unscored) or starts the solver.
            if (!dead && currentTimer <= 0 && !solvingPuzzle) {
                lives--;
                levelsInRow = 0;
                dead = true;
                
                MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Timeout!\nDo you still want to stay on this puzzle?");
                confirmExitMessageBox.Accepted += ConfirmStayMessageBoxAccepted;
                confirmExitMessageBox.Cancelled += ConfirmStayMessageBoxCancelled;
                gps.ScreenManager.AddScreen(confirmExitMessageBox, controllingPlayer);
            }

            

            // Solver: first undo each player move every 0.2 s until moveList is empty, which
            // restores the generated layout, then replay solutionList from its end every 0.3 s as
            // merges, each undoing the split recorded last.
            if (solvingPuzzle) {
                solvingTimer -= time;
                if (solvingTimer <= 0) {
                    if (goingBackwards == false) {
                        solvingTimer = 0.3f;
                        if (solutionList.Count > 0) {
                            // The pair is merged at its midpoint and dropped from the list at
                            // once; the animation finishes on its own.
                            solutionList.Last().getObjects(ref selectedObject, ref mergeToObject);
                            mergeToPos = selectedObject.boardPosition + (mergeToObject.boardPosition - selectedObject.boardPosition) / 2;
                            animating = true;
                            solutionList.Remove(solutionList.Last());
                        }
                    } else {
                        solvingTimer = 0.2f;
                        if (moveList.Count() > 0) {
                            // The undo step reuses the B-button undo path; the move is popped only
                            // when its animation ends.
                            moveList.Last().getObjects(ref selectedObject, ref mergeToObject);
                            mergeToObject.boardPosition = selectedObject.boardPosition;
                            mergeToPos = new Vector2(-2, -2);
                            animating = true;
                        } else {
                            goingBackwards = false;
                        }
                    }
                }
                
            }
            // The selector shrinks while a blob is held and grows back when it is released.
            if (selectedObject != null)
                selectorScale = MathHelper.Lerp(selectorScale, 0.75f, time * BONUS_TIME);
            else 
                selectorScale = MathHelper.Lerp(selectorScale, 1f, time * BONUS_TIME);
        }

        /// <summary>
        /// Takes the number from a name like "Level 7", adds one and loads "Level 8"; a missing
        /// file or the trial limit sends LoadLevel back to the level menu.
        /// </summary>
        private void ConfirmNextLevelMessageBoxAccepted(object sender, PlayerIndexEventArgs e) {
            //SAVING DONE IN UPDATE()

            newLevelNumber = Convert.ToInt32(levelToLoad.Replace("Level ", "")) + 1;

            levelToLoad = "Level " + newLevelNumber;

            LoadLevel();
        }

        /// <summary>
        /// Declining returns to the level menu for this difficulty, with the usual screens rebuilt
        /// beneath it.
        /// </summary>
        private void ConfirmNextLevelMessageBoxCancelled(object sender, PlayerIndexEventArgs e) {
            LoadingScreen.Load(gps.ScreenManager, true, gps.ControllingPlayer,
                new BackgroundScreen(),
                new PushStartScreen(),
                new MainMenuScreen(),
                new DifficultyMenuScreen(),
                new LevelMenuScreen(difficultyLevel));
        }

        /// <summary>
        /// Staying needs no action: dead stays set, so the timer stays frozen and finishing this
        /// board starts a new one without points.
        /// </summary>
        private void ConfirmStayMessageBoxAccepted(object sender, PlayerIndexEventArgs e) {
        }

        /// <summary>
        /// Leaving starts the automatic solution; the next board follows when it completes.
        /// </summary>
        private void ConfirmStayMessageBoxCancelled(object sender, PlayerIndexEventArgs e) {
            solvingPuzzle = true;
        }

        private void ConfirmNextLevelScoringBoxAccepted(object sender, PlayerIndexEventArgs e) {
        }

        private void ConfirmNextLevelScoringBoxCancelled(object sender, PlayerIndexEventArgs e) {

        }

        /// <summary>
        /// Clears the hint flags, takes a life unless this board already cost one, and hands the
        /// board to the solver.
        /// </summary>
        public void GiveUp() {
            foreach (GameObject g in gameObjects)
                g.isPossible = false;
            if (!dead) {
                lives--;
                levelsInRow = 0;
                dead = true;
            }
            solvingPuzzle = true;
        }

        /// <summary>
        /// Reads the controlling player's pad and keyboard only while nothing is animating or
        /// solving, comparing with the previous frame to act on presses and releases. Holding A
        /// picks up the marked blob, the stick aims, and releasing on a partner merges; B undoes, Y
        /// gives up and X spends a time stopper. Afterwards the drag cursor snaps onto any valid
        /// partner it touches.
        /// </summary>
        public void HandleInput(InputState input) {
            if (!animating && !solvingPuzzle) {
                if (input == null)
                    throw new ArgumentNullException("input");

                // controllingPlayer must be set; its index picks this player's entries in the
                // input arrays.
                int playerIndex = (int)controllingPlayer.Value;

                KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
                GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];


                // A pad that was connected and now isn't opens the pause menu.
                bool gamePadDisconnected = !gamePadState.IsConnected &&
                                           input.GamePadWasConnected[playerIndex];

                if (input.IsPauseGame(controllingPlayer) || gamePadDisconnected) {
                    Game1.playSound(3);
                    isPausing = true;
                    gps.ScreenManager.AddScreen(new PauseMenuScreen(this, gameMode), controllingPlayer);
                } else {
                    Vector2 control = new Vector2(0, 0);

                    // An A press grabs the marked blob; the A release below tries the merge.
                    if (gamePadState.IsButtonDown(Buttons.A) && lastGamePadState.IsButtonUp(Buttons.A)) {
                        selectedObject = markedObject;
                    }
                    if (gamePadState.IsButtonUp(Buttons.A) && lastGamePadState.IsButtonDown(Buttons.A)) {
                        bool validMoveIsDone = false;
                        // Forces the stick back to centre before the next flick can move the
                        // selector.
                        leftThumbZero = false;
                        foreach (GameObject g in gameObjects) {
                            if (g != selectedObject) {
                                // Only the first blob under the cursor is tried; the break ends
                                // the search whether or not it merges.
                                if (g.CheckTouch(markerVector)) {
                                    if (checkValidMerge(selectedObject.boardPosition, g.boardPosition)) {
                                        Vector2 mergePos = selectedObject.boardPosition + (g.boardPosition - selectedObject.boardPosition) / 2;

                                        if (IsMergePositionFree(mergePos)) {
                                            Game1.playSound(1);
                                            moveList.Add(new Move(selectedObject, g, gameObjects));
                                            mergeToObject = g;
                                            mergeToPos = selectedObject.boardPosition + (mergeToObject.boardPosition - selectedObject.boardPosition) / 2;
                                            animating = true;
                                            // The selector follows the survivor to the midpoint.
                                            markedObject = selectedObject;
                                            validMoveIsDone = true;
                                        }
                                    }
                                    break;
                                }
                            }
                        }

                        // A release away from any valid partner drops the grab.
                        if (!validMoveIsDone) {
                            selectedObject = null;
                        }
                    }

                    if (!isPausing && (gamePadState.IsButtonDown(Buttons.B) && lastGamePadState.IsButtonUp(Buttons.B))) {
                        // Undo only when there is a move to take back and the top screen has
                        // finished its transition.
                        if (moveList.Count() > 0 && gps.ScreenManager.GetScreens().Last().TransitionPosition <= 0f) {
                            Game1.playSound(4);
                            
                            moveList.Last().getObjects(ref selectedObject, ref mergeToObject);
                            
                            // Puts the partner back on the survivor's cell, so the undo animation
                            // spreads them apart from the merged spot.
                            mergeToObject.boardPosition = selectedObject.boardPosition;
                            mergeToPos = new Vector2(-2, -2);
                            animating = true;

                            // Any undo forfeits NO_BACKING for this board.
                            dontLookBack = false;
                        }
                    }

                    if (gamePadState.IsButtonDown(Buttons.Y) && lastGamePadState.IsButtonUp(Buttons.Y)) {
                        if (gameMode == GameModes.Endless) {
                            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to give up?");
                            invisible = true;
                            confirmExitMessageBox.Accepted += ConfirmGiveUpMessageBoxAccepted;
                            gps.ScreenManager.AddScreen(confirmExitMessageBox, controllingPlayer);
                        }
                    }

                    control.X = gamePadState.ThumbSticks.Left.X;
                    // Stick Y is positive upward while screen Y grows downward, hence the sign
                    // flip.
                    control.Y = -gamePadState.ThumbSticks.Left.Y;

                    float controlDist = Vector2.Distance(new Vector2(0, 0), new Vector2(control.X, control.Y));

                    if (selectedObject != null) {
                        // Stretches the stick from a circle to a square: scale so the larger axis
                        // is 1, then by the tilt. Full tilt at 45°, (0.71, 0.71), becomes (1, 1)
                        // and reaches the diagonal partner; (0.6, 0.3) becomes about (0.67, 0.34).
                        float biggest;
                        if (Math.Abs(control.X) > Math.Abs(control.Y)) {
                            biggest = 1f / (Math.Abs(control.X));
                        } else {
                            biggest = 1f / (Math.Abs(control.Y));
                        }
                        control.X *= biggest;
                        control.Y *= biggest;

                        control.X *= controlDist;
                        control.Y *= controlDist;

                        // The cursor is the held blob's centre plus up to 128 px (two cells) on
                        // each axis, so full tilt lands on a merge partner two cells away.
                        markerVector = selectedObject.boardPosition * 64 + control * 128 + new Vector2(32, 32) + new Vector2(64, 0); // the 128 is important, would be better as a variable.
                    } else {
                        if (leftThumbZero && controlDist > 0.8f) {
                            Game1.playSound(2);

                            leftThumbZero = false;
                            control.Normalize();
                            // The flick direction is normalized before choosing which blob the
                            // selector moves to.
                            selectNewObject(control);
                        } else if (!leftThumbZero && controlDist < 0.2f) {
                            leftThumbZero = true;
                        }
                    }
                    // A time stopper can't be spent on a dead board.
                    if ((keyboardState.IsKeyDown(Keys.X) && lastKeyboardState.IsKeyUp(Keys.X)) || (gamePadState.IsButtonDown(Buttons.X) && lastGamePadState.IsButtonUp(Buttons.X))) {
                        if (!dead) {
                            if (timestoppers > 0) {
                                timestoppers--;
                                stopTimer = STOP_TIME;
                            }
                        }
                    }
                    // Keyboard E regenerates, S saves the starting layout to the level file, L
                    // reloads the level file and B shows a medal popup.
                    if (keyboardState.IsKeyDown(Keys.E) && lastKeyboardState.IsKeyUp(Keys.E)) {
                        GenerateLevel();
                    }
                    if (keyboardState.IsKeyDown(Keys.S) && lastKeyboardState.IsKeyUp(Keys.S)) {
                        Save(savingGameObjects);
                    }
                    if (keyboardState.IsKeyDown(Keys.L) && lastKeyboardState.IsKeyUp(Keys.L)) {
                        LoadLevel();
                    }
                    if (keyboardState.IsKeyDown(Keys.B) && lastKeyboardState.IsKeyUp(Keys.B)) {
                        gps.ScreenManager.AddScreen(new MedalsPopup(Medal.BEAT_HIGHSCORE), null);
                    }
                    if (keyboardState.IsKeyDown(Keys.Y) && lastKeyboardState.IsKeyUp(Keys.Y)) {
                        if (gameMode == GameModes.Endless) {
                            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to give up?");
                            invisible = true;
                            confirmExitMessageBox.Accepted += ConfirmGiveUpMessageBoxAccepted;
                            gps.ScreenManager.AddScreen(confirmExitMessageBox, controllingPlayer);
                        }
                    }

                    // The previous states are stored only here, so presses made while animating,
                    // solving or on the pause frame are compared against the state from before
                    // those frames.
                    lastGamePadState = gamePadState;
                    lastKeyboardState = keyboardState;
                }
            }
            // While a blob is held, snaps the cursor to the centre of a touched blob that is a
            // valid partner with an empty midpoint, so the drag line locks on.
            if (!animating && !solvingPuzzle) {
                if (selectedObject != null) {
                    foreach (GameObject g in gameObjects) {
                        if (g != selectedObject) {
                            if (g.CheckTouch(markerVector)) {
                                if (checkValidMerge(selectedObject.boardPosition, g.boardPosition)) {
                                    Vector2 mergePos = selectedObject.boardPosition + (g.boardPosition - selectedObject.boardPosition) / 2;

                                    if (IsMergePositionFree(mergePos)) {
                                        // Cell centre on screen: cell (3, 4) gives (3·64 + 32 +
                                        // 64, 4·64 + 32) = (288, 288).
                                        markerVector = g.boardPosition * 64 + new Vector2(32, 32) + new Vector2(64, 0);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ConfirmGiveUpMessageBoxAccepted(object sender, PlayerIndexEventArgs e) {
            GiveUp();
        }

        /// <summary>
        /// Moves the selector to the blob that best lies in the stick direction: candidates must be
        /// within about 46° (dot &gt; 0.7), the cost is 1 − dot plus a quarter of the distance, and
        /// the lowest cost wins. With the stick right (1, 0), a blob two cells right costs 0 + 0.5
        /// = 0.5 and one at (+1, +1) costs 0.29 + 0.35 = 0.64, so the straight one wins. Nothing
        /// changes if no blob qualifies.
        /// </summary>
        public void selectNewObject(Vector2 control) {
            GameObject best = null;
            float bestCost = 0;
            foreach (GameObject g in gameObjects) {
                // X > 0 skips merged-away blobs parked at (−2, −2).
                if (g != markedObject && g.boardPosition.X > 0) {
                    Vector2 dir = g.boardPosition - markedObject.boardPosition;
                    dir.Normalize();

                    float temp = Vector2.Dot(control, dir);
                    if (temp > 0.7f) {
                        temp = 1 - temp;
                        float dist = Vector2.Distance(markedObject.boardPosition, g.boardPosition);
                        dist /= 4;
                        float cost = temp + dist;
                        System.Console.WriteLine("dot: " + temp + " dist: " + dist + " = " + cost);
                        if (best == null) {
                            best = g;
                            bestCost = cost;
                        } else {
                            if (cost < bestCost) {
                                best = g;
                                bestCost = cost;
                            }
                        }
                    }
                }
            }
            if (best != null) {
                System.Console.WriteLine("best vector: " + bestCost);
                System.Console.WriteLine();
                markedObject = best;
            }
        }

        /// <summary>
        /// Draws the board, selector and drag line unless the board is hidden, paused or the system
        /// guide is open, then the frame and the mode's side panel. Immediate sorting means later
        /// draws land on top.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Matrix matrix) {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            Rectangle ScreenRect = new Rectangle(0, 0, viewport.Width, viewport.Height);

            spriteBatch.Draw(playfield, new Vector2(128, 64), new Color(1, 1, 1, 0.3f));

            // Marks stacks: for each pair sharing a cell, the earlier blob draws as a double and
            // the later one is hidden, so a stack shows once.
            foreach (GameObject g1 in gameObjects) {
                int tempInt = gameObjects.IndexOf(g1);
                while (tempInt < gameObjects.Count) {
                    GameObject g2 = gameObjects[tempInt];
                    if (g1 != g2 && g1.boardPosition == g2.boardPosition) {
                        g1.isDouble = true;
                        g2.isInvisible = true;
                    }
                    tempInt++;
                }
            }

            if (!invisible && !gps.IsStatePaused && !Guide.IsVisible) {
                foreach (GameObject g in gameObjects) {
                    g.Draw(spriteBatch);
                    // The stack flags are cleared after drawing, so the scan above sets them
                    // afresh each frame.
                    g.isDouble = false;
                    g.isInvisible = false;
                }

                // The selector is hidden while the solver runs.
                if (markedObject != null && !solvingPuzzle) {
                    spriteBatch.Draw(selector, markedVisualVector + new Vector2(selector.Width / 2f, selector.Height / 2f), selector.Bounds, Color.White, 0f, new Vector2(selector.Width / 2f, selector.Height / 2f), selectorScale, SpriteEffects.None, 0f);
                }

                // Draws the drag-cursor
                if (selectedObject != null) {
                    // selectedObject position
                    Vector2 sOP = selectedObject.boardPosition * 64 + new Vector2(32, 32) + new Vector2(64, 0);
                    // markerVector if no animation
                    Vector2 mVOP = markerVector;

                    // if animation
                    if (animating)
                        mVOP = mergeToObject.boardPosition * 64 + new Vector2(32, 32) + new Vector2(64, 0);

                    // Draws one dragblob per pixel between the two points, stepping one pixel
                    // along the unit direction; while merging, the end point is the moving partner
                    // instead of the cursor.
                    float dist = Vector2.Distance(sOP, mVOP);
                    Vector2 drawVec = mVOP - sOP;

                    drawVec.Normalize();
                    int smallDist = (int)Math.Round(dist);

                    for (int i = 0; i < smallDist; i++) {
                        // metri runs from −1 to just under 1 along the line, so the scale
                        // |sin(metri)|/2 + 0.5 is about 0.92 at the ends and 0.5 in the middle,
                        // pinching the drag line at its centre.
                        float metri = ((float)i / smallDist) * 2 - 1;
                        sOP += drawVec;
                        spriteBatch.Draw(dragblob, sOP, null, Color.White, 0, new Vector2(32, 32), ((float)Math.Abs(Math.Sin(metri)) / 2 + 0.5f), SpriteEffects.None, 1);
                    }
                }
            }

            // Drawn after the blobs, so the frame lies over the board.
            spriteBatch.Draw(backgroundTexture, ScreenRect, Color.White);
            spriteBatch.Draw(menuFrame, new Vector2(765, 120), Color.White);
            switch (gameMode) {
                case GameModes.HowToPlay:
                    break;
                case GameModes.Story:
                    spriteBatch.DrawString(gameFont, difficultyLevel, new Vector2(800, 140), Color.White);
                    spriteBatch.DrawString(gameFont, levelToLoad, new Vector2(800, 200), Color.White);
                    if (!foundValidMoveLeft) {
                        spriteBatch.Draw(warningFrame, new Vector2(765, 287), Color.White);
                        spriteBatch.DrawString(gameFont, "No more valid moves", new Vector2(780, 302), Color.Black);
                    }
                    break;
                case GameModes.Endless:
                    spriteBatch.Draw(timerBackground, new Vector2(64 * 1, 640) + new Vector2(64, 0), Color.White);
                    spriteBatch.Draw(lifeBackground, new Vector2(765, 287), Color.White);

                    // The bar is 5.76 px wide per second left: 100 s shows 576 px, 50 s shows 288
                    // px.
                    spriteBatch.Draw(timerMask, new Vector2(64 * 1 + 7, 647) + new Vector2(64, 0), new Rectangle(0, 0, (int)(5.76f * timer), 32), Color.White);

                    spriteBatch.Draw(giveUpFrame, new Vector2(765, 385), Color.White);
                    spriteBatch.DrawString(gameFont, "Give up", new Vector2(855, 400), Color.White);

                    if (!foundValidMoveLeft) {
                        spriteBatch.Draw(warningFrame, new Vector2(765, 485), Color.White);
                        spriteBatch.DrawString(gameFont, "No more valid moves", new Vector2(780, 500), Color.Black);
                    }
                    // One marker per remaining life, 128 px apart.
                    for (int i = 0; i < lives; i++) {
                        spriteBatch.Draw(lifeMarker, new Vector2(800 + 128 * i, 300), Color.White);
                    }
                    spriteBatch.DrawString(gameFont, "Level: " + level, new Vector2(800, 140), Color.White);
                    spriteBatch.DrawString(gameFont, "Score: " + shownScore.ToString("0"), new Vector2(800, 200), Color.White);
                    break;
                case GameModes.Daily:
                    break;
            }
            
            spriteBatch.End();
        }

        #region Save / Load
        /// <summary>
        /// Writes the starting board and its solution to the file Load reads for this level.
        /// </summary>
        public void Save(List<GameObject> data) {
            using (StreamWriter sw = new StreamWriter(@"Content/Levels/" + difficultyLevel + "/" + levelToLoad + ".txt")) {
                foreach (GameObject g in data)
                    sw.WriteLine(g.ToString());
                // The "moves" line separates blobs from moves; Load reads blob lines up to it.
                sw.WriteLine("moves");
                // Writes whatever is left in solutionList, so saving after the solver has used
                // moves stores fewer of them.
                foreach (Move m in solutionList)
                    sw.WriteLine(m.ToString());
            }
        }
        ///
        /// <summary>
        /// Loads a file and converts it to a level for the puzzle.
        /// </summary>
        /// <param name="difficultyLevel">
        /// Folder of the difficulty the level belongs to.
        /// </param>
        /// <param name="levelToLoad">
        /// Name of the level file to attempt to load.
        /// </param>
        public List<GameObject> Load(string difficultyLevel, string levelToLoad) {
            // Blob lines are "x,y" integers and move lines are "i,j" indexes into the blob list;
            // the file must contain a "moves" line between the two parts.
            if (System.IO.File.Exists(@"Content/Levels/" + difficultyLevel + "/" + levelToLoad + ".txt")) {
                List<GameObject> returnList = new List<GameObject>();
                // Replaces solutionList as a side effect, even though only the blobs are returned.
                solutionList = new List<Move>();
                using (var stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(@"Content/Levels/" + difficultyLevel + "/" + levelToLoad + ".txt")) {
                    using (var sr = new StreamReader(stream)) {
                        String line;
                        while ((line = sr.ReadLine()) != "moves") {
                            string[] s = line.Split(',');
                            returnList.Add(new GameObject(blob, blob2, possibleMerge, new Vector2(Int32.Parse(s[0]), Int32.Parse(s[1]))));
                        }
                        while ((line = sr.ReadLine()) != null) {
                            string[] s = line.Split(',');
                            // The indexes refer to blob order in the file, so reordering blob
                            // lines changes which blobs each move joins.
                            solutionList.Add(new Move(returnList[Int32.Parse(s[0])], returnList[Int32.Parse(s[1])], returnList));
                        }
                    }
                }
                return returnList;
            }

                // null tells LoadLevel to fall back to the level menu.
                return null;
        }
        #endregion
    }
}
