/*
 * log4net appender that sends each rendered log message to the Unity console and picks the Unity
 * call by level.
 */
using log4net.Appender;
using log4net.Core;


namespace Zallelia.Mynos.Systems.Logging
{
    public class ConsoleAppender : AppenderSkeleton
    {
        protected override void Append(LoggingEvent loggingEvent)
        {
            string loggingMessage = RenderLoggingEvent(loggingEvent);

            // Error and above, including Fatal, use LogError; Warn uses LogWarning; Info, Debug
            // and lower levels use Log.
            if (loggingEvent.Level >= Level.Error)
            {
                UnityEngine.Debug.LogError(loggingMessage);
            }
            else if (loggingEvent.Level >= Level.Warn)
            {
                UnityEngine.Debug.LogWarning(loggingMessage);
            }
            else
            {
                UnityEngine.Debug.Log(loggingMessage);
            }
        }
   
    }
}
