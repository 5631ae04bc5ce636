/*
 * Lists log severities from Debug (0) up to Off (5), in order.
 */
namespace Zallelia.Utilities
{
    public enum LogLevels
    {
        Debug,
        Info,
        Warning,
        Error,
        Fatal,
        Off
    }
}
