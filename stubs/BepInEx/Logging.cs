// Stand-in for BepInEx's log source: writes "[Level:Source] text" to standard output.
namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public void LogInfo(object data)
        {
            Log("Info", data);
        }

        public void LogWarning(object data)
        {
            Log("Warning", data);
        }

        public void LogError(object data)
        {
            Log("Error", data);
        }

        private void Log(string level, object data)
        {
            // Prints directly, while BepInEx instead hands each entry to its registered log
            // listeners.
            System.Console.WriteLine("[" + level + ":" + SourceName + "] " + data);
        }
    }
}
