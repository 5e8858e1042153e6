namespace wellatra
{
    /// <summary>
    /// Context of a message on the iproepos pipe (first 8 bytes, little endian)
    /// </summary>
    public enum DeviceContext : ulong
    {
        /// <summary>
        /// Values are sent as the first 8 bytes of every pipe message. Members are numbered from 0
        /// in order, so inserting or reordering them changes what the other side reads.
        /// </summary>
        Undefined = 0,
        Pipe,
        Eft,
        Atm,
        Ctrl,
        Tag,
    }

    /// <summary>
    /// Command of a card payment request (tagEft)
    /// </summary>
    public enum EftCmd
    {
        Open,
        Debit,
        Credit,
        Void,
        Balance,
    }

    /// <summary>
    /// Command of a request to the second terminal type (tagAtm)
    /// </summary>
    public enum AtmCmd
    {
        Open,
        Debit,
        Credit,
        Void,
        Balance,
    }
}
