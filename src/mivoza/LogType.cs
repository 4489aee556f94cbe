namespace mivoza
{
    /// <summary>
    /// Kind of a DevConsoleLogger entry: a plain log or a warning.
    /// </summary>
    public enum LogType
    {
        LT_LOG,
        LT_WARNING
    }
}
