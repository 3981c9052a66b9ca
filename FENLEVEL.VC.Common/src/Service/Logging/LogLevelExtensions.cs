/*
 * Maps each LogLevel to a short tag that the text outputs place after the timestamp, such as
 * "(WN)" for Warn.
 */
using System;

namespace FENLEVEL.VC.Common.Service.Logging
{
    public static class LogLevelExtensions
    {
        public static string Tag(this LogLevel me)
        {
            switch (me)
            {
                case LogLevel.Info:
                    return "(IN)";
                case LogLevel.Warn:
                    return "(WN)";
                case LogLevel.Error:
                    return "(ER)";
                case LogLevel.Debug:
                    return "(DB)";
                case LogLevel.DebugError:
                    return "(DE)";
                // All custom debug levels share this one tag; the custom level name itself reaches
                // only outputs that read CustomDebugLevel.
                case LogLevel.DebugCustom:
                    return "(CM)";
                default:
                    // A LogLevel value without a case here makes every text output throw when it
                    // formats an entry of that level.
                    throw new NotImplementedException($"Unrecognized LogLevel: {me}");
            }
        }
    }
}
