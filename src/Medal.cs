namespace Merger
{
    /// <summary>
    /// The ten medals; Game1 keeps the name and description of each.
    /// </summary>
    public enum Medal
    {
        CLEAR_EASY,
        CLEAR_NORMAL,
        CLEAR_HARD,
        NO_BACKING,
        BEAT_HIGHSCORE,
        REACH_LOW,
        REACH_MED,
        REACH_HIGH,
        SPEEDY_SOLVER,
        ROW_SOLVER
    }
}
