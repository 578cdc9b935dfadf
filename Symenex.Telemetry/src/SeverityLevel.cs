/*
 * Trace severities, converted by member name into Application Insights levels; any unmatched value
 * becomes Information.
 */
namespace Symenex.Telemetry
{
    public enum SeverityLevel
    {
        /// <summary>
        /// Numbers follow alphabetical order rather than severity, so comparing them does not rank
        /// levels.
        /// </summary>
        Critical = 0,
        Error = 1,
        Information = 2,
        Verbose = 3,
        Warning = 4
    }
}
