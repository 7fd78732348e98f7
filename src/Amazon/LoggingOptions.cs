using System;
using ThirdParty.Json.LitJson;

namespace Amazon
{
    /// <summary>
    /// Defines additional logging options for the AWS SDK.
    /// </summary>
    /// 
    [Flags]
    public enum LoggingOptions
    {
        /// <summary>
        /// No addition logging
        /// </summary>
        None = 0,
        /// <summary>
        /// Logging using log4net.
        /// </summary>
        Log4Net = 1,
        /// <summary>
        /// Logging using System.Diagnostics.
        /// </summary>
        SystemDiagnostics = 1 << 1,
        /// <summary>
        /// Logging using the Unity logger.
        /// </summary>
        UnityLogger = 1 << 2
    }

    /// <summary>
    /// Flags indicating whether SDK metrics should be logged and if so, which format.
    /// </summary>
    public enum LogMetricsFormatOption
    {
        /// <summary>
        /// SDK metrics will be logged in standard format.
        /// </summary>
        Standard,
        /// <summary>
        /// SDK metrics will be logged in JSON format.
        /// </summary>
        JSON
    }

    /// <summary>
    /// Flags indicating whether responses should be logged by LogResponseHandler and for which circumstances.
    /// </summary>
    public enum ResponseLoggingOption
    {
        /// <summary>
        /// Responses are not logged.
        /// </summary>
        Never,
        /// <summary>
        /// Responses are logged only if error occurred.
        /// </summary>
        OnError,
        /// <summary>
        /// Responses are always logged.
        /// </summary>
        Always
    }
}
