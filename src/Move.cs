using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Merger
{
    /// <summary>
    /// A Move describes the last movement the player has made
    /// while playing a game.  It stores which GameObject pieces 
    /// got combined and where they were on the board.
    /// </summary>
    class Move
    {

        /// <summary>
        /// The two pieces a move merged or unmerged, with their board positions taken when the move
        /// was recorded.
        /// </summary>
        GameObject firstObject;
        GameObject secondObject;
        public Vector2 firstPosition;
        public Vector2 secondPosition;
        public List<GameObject> gameobjects;


        //************************************************
        // Constructor:
        //              This will take the pieces of a     
        //              board and its two pieces that were
        //              merged or unmerged.  
        //************************************************
        public Move(GameObject firstObject, GameObject secondObject, List<GameObject> gameobjects)
        {
            // gameobjects is the caller's list itself, not a copy, so ToString reflects later
            // changes to that list.
            this.firstObject = firstObject;
            this.secondObject = secondObject;
            this.gameobjects = gameobjects;
            // Vector2 is a struct, so these are copies. Later moves of the pieces do not change
            // them, and revMove can put the pieces back.
            firstPosition = firstObject.boardPosition;
            secondPosition = secondObject.boardPosition;
        }

        //************************************************
        // Changes the location of the two pieces to
        // what they were when the board state was
        // recorded.
        //************************************************
        public void revMove()
        {
            // Only these two pieces are restored. Other pieces on the board keep their current
            // positions.
            firstObject.boardPosition = firstPosition;
            secondObject.boardPosition = secondPosition;
        }

        /// <summary>
        /// Hands the two pieces back through the ref arguments. Any values passed in are
        /// overwritten.
        /// </summary>
        public void getObjects(ref GameObject aFirstObject, ref GameObject aSecondObject)
        {
            aFirstObject = firstObject;
            aSecondObject = secondObject;
        }

        //************************************************
        // ToString:
        //              Returns the indexes of the two 
        //              pieces in the list of pieces that
        //              is currently loaded, in the form
        //              1,2.
        //************************************************
        public override string ToString()
        {
            // IndexOf gives -1 for a piece that is no longer in the list, so the result can read
            // "-1,2".
            return String.Format("{0},{1}", gameobjects.IndexOf(firstObject), gameobjects.IndexOf(secondObject));
        }
    }
}
