using System;
using Microsoft.Xna.Framework;

namespace Merger
{
    /// <summary>
    /// One line of a MenuScreen; Selected fires when the player picks it.
    /// </summary>
    class MenuEntry
    {
        public string Text { get; set; }

        public event EventHandler<PlayerIndexEventArgs> Selected;

        public MenuEntry(string text)
        {
            Text = text;
        }

        public void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }
    }

    /// <summary>
    /// Tells an event handler which player caused the event.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; private set; }
    }
}
