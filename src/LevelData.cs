/*
 * Holds one level's difficulty name, level name and whether it is cleared.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Merger
{
    public class LevelData
    { 
        public string DifficultyName;
        public string LevelName;
        

        public bool cleared;
        
    }
}
