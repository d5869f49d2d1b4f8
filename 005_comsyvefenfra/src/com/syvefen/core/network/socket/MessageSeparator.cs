namespace com.syvefen.core.network.socket
{
    /// <summary>
    /// How DirtySocket splits the incoming byte stream into messages.
    /// </summary>
    public enum MessageSeparator
    {
        ByteHeader,
        NewLine,
        JsonBrackets,
        SquareBrackets
    }
}
