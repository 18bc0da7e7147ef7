using System;
using System.Diagnostics;

namespace IXVEVO.Valvara.Core.Common.Extensions
{
    /// <summary>
    /// Logging extensions, written through System.Diagnostics.Trace with the caller's type name
    /// </summary>
    public static class LogExtensions
    {
        /// <summary>
        /// Logs an exception as an error
        /// </summary>
        /// <param name="source">Calling object</param>
        /// <param name="exception">Exception</param>
        /// <param name="message">Message</param>
        public static void LogException(this object source, Exception exception, string message)
        {
            Trace.TraceError("{0}: {1} {2}", source.GetType().Name, message, exception);
        }

        /// <summary>
        /// Logs an error
        /// </summary>
        /// <param name="source">Calling object</param>
        /// <param name="message">Message</param>
        public static void LogError(this object source, string message)
        {
            Trace.TraceError("{0}: {1}", source.GetType().Name, message);
        }

        /// <summary>
        /// Logs an error of a method
        /// </summary>
        /// <param name="source">Calling object</param>
        /// <param name="message">Message</param>
        /// <param name="methodName">Calling method name</param>
        public static void LogError(this object source, string message, string methodName)
        {
            Trace.TraceError("{0}.{1}: {2}", source.GetType().Name, methodName, message);
        }

        /// <summary>
        /// Logs an information
        /// </summary>
        /// <param name="source">Calling object</param>
        /// <param name="message">Message</param>
        public static void LogInfo(this object source, string message)
        {
            Trace.TraceInformation("{0}: {1}", source.GetType().Name, message);
        }
    }
}
