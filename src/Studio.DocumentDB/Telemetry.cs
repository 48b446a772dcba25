using System.Diagnostics;

namespace Studio.DocumentDB
{
    /// <summary>
    /// Records each use of a Studio feature through Trace; it contacts no telemetry service.
    /// </summary>
    public class Telemetry
    {
        public enum Feature
        {
            Document,
            Query
        }

        public static readonly Telemetry Instance = new Telemetry();

        public void UseFeature(Feature feature)
        {
            Trace.WriteLine("Feature used: " + feature);
        }
    }
}
