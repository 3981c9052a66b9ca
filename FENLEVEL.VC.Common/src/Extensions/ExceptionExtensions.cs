/*
 * Extension methods on exceptions: Unroll gives the full text of an exception, its data and stack
 * trace followed by those of each inner exception, and AddData attaches a value to its Data.
 */
using System;
using System.Collections;
using System.Text;

namespace FENLEVEL.VC.Common.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Type, message, data entries and stack trace of the exception and of every inner
        /// exception (all of them for an AggregateException), outermost first.
        /// </summary>
        public static string Unroll(this Exception ex)
        {
            var sb = new StringBuilder();
            _unroll(ex, sb, 0);
            return sb.ToString();
        }

        private static void _unroll(Exception ex, StringBuilder sb, int depth)
        {
            if (ex == null) return;

            if (depth > 0) sb.AppendLine().AppendLine($"---> Inner exception ({depth}):");
            sb.AppendLine($"{ex.GetType().FullName}: {ex.Message}");
            foreach (DictionaryEntry entry in ex.Data)
                sb.AppendLine($"  [{entry.Key}] = {entry.Value}");
            if (ex.StackTrace != null) sb.AppendLine(ex.StackTrace);

            if (ex is AggregateException aggregate)
                foreach (var inner in aggregate.InnerExceptions)
                    _unroll(inner, sb, depth + 1);
            else
                _unroll(ex.InnerException, sb, depth + 1);
        }

        /// <summary>
        /// Stores value under key in the exception's Data, replacing an earlier value.
        /// </summary>
        public static Exception AddData(this Exception ex, string key, object value)
        {
            ex.Data[key] = value;
            return ex;
        }
    }
}
