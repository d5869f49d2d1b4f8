namespace com.syvefen.core.log {
    /// <summary>
    /// Severity of a log line, from the most verbose up; a Logger writes a line when its level is
    /// at or below the line's.
    /// </summary>
    public enum LogLevel {
        Trace,
        Debug,
        Info,
        Warn,
        Error
    }
}
