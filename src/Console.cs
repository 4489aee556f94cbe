using mivoza;

/// <summary>
/// The game's console: hands each text to DevConsoleLogger as a plain log.
/// </summary>
public static class Console
{
    public static void Log(string text)
    {
        DevConsoleLogger.Instance.addLog(text, mivoza.LogType.LT_LOG);
    }
}
