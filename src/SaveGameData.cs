namespace Merger
{
    /// <summary>
    /// One entry of the high-score table that Game1 stores.
    /// </summary>
    public class SaveGameData
    {
        public string PlayerName;
        public int Score;
    }
}
