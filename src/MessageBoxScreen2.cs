namespace Merger
{
    /// <summary>
    /// A notice: the message alone, closed with A or B.
    /// </summary>
    class MessageBoxScreen2 : MessageBoxScreen
    {
        public MessageBoxScreen2(string message)
            : base(message, false)
        {
        }
    }
}
