/*
 * Log severity levels with fixed values 0 to 2, and a separate list of log entry kinds.
 */
namespace UniversalPackageBuilder3
{
    public enum LogLevel
    {
        Message = 0,
        Warning = 1,
        Error = 2
    }

    public enum LogType
    {
        Information,
        Start,
        Success,
        Failed,
        Stop,
        Tip,
        Add,
        Up,
        Right,
        Warning,
        Block
    }
}
