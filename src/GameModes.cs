namespace Merger
{
    public enum GameModes
    {
        HowToPlay,
        Endless,
        Story,
        Daily,
        /// <summary>
        /// The Level Selector's mode: the same mode as Story, under the name GameplayScreen uses.
        /// </summary>
        Level = Story
    }
}
