/*
 * Holds a medal, its name and description, and whether it is owned.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Merger
{
    public class MedalData
    { 
        public Medal mMedal;
        public string mMedalName;
        public bool mOwn;
        public string  mMedalDescription;
        public MedalData()
        { }

        /// <summary>
        /// A newly created medal always starts as not owned.
        /// </summary>
        public MedalData(Medal medal, string medalName, string medalDescription)
        {
            mMedal = medal;
            mMedalName = medalName;
            mOwn = false;
            mMedalDescription = medalDescription;
        }
        
    }
}
