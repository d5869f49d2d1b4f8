namespace com.syvefen.fra.network
{
    /// <summary>
    /// Life of a client socket: Connecting until the first bytes arrive, then Connected.
    /// </summary>
    public enum SocketState
    {
        Connecting,
        Connected,
        Disconnected
    }
}
