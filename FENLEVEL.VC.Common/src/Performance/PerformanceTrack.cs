/*
 * Times nested units of work on each thread and logs them as an indented graph. Track finds or
 * creates a PerformanceTrack keyed by track id plus thread. It then opens a TrackingToken whose
 * PerformancePoint hangs under the track's active point; disposing the token stops that point and
 * makes its parent active again. Tracks live in a thread-static dictionary that is mirrored in a
 * process-wide map by managed thread id. When the root point stops, the track closes, may log its
 * whole graph, and is removed from both; tokens must be disposed in reverse order of opening,
 * since the active point is a single field per track.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Logging = FENLEVEL.VC.Common.Service.Logging;

namespace FENLEVEL.VC.Common.Performance {
   public class PerformanceTrack {
      public string Title { get; private set; }
      public PerformancePoint RootPoint { get; private set; }
      private PerformancePoint ActivePoint { get; set; }
      public long StartTime { get; private set; }

      /// <summary>
      /// Every thread's track dictionary, keyed by ManagedThreadId; an entry is added when a thread
      /// first touches Tracks and removed when its last track closes.
      /// </summary>
      private static readonly ConcurrentDictionary<int, Dictionary<string, PerformanceTrack>> _allThreadTracks = new ConcurrentDictionary<int, Dictionary<string, PerformanceTrack>>();
      /// <summary>
      /// ThreadStatic gives each thread its own field, so points opened on one thread never nest
      /// under another thread's active point; the field starts null on every thread.
      /// </summary>
      [ThreadStatic]
      private static Dictionary<string, PerformanceTrack> _tracks = null;

      /// <summary>
      /// When false, Track returns null and no points are created; a using block and the Comment
      /// extensions both accept that null token.
      /// </summary>
      public static bool EnablePerformanceLogging {
         get; set;
      }
      /// <summary>
      /// GraphCompleted logs the whole tree once the root point stops; PointCompleted logs each point as
      /// its token is disposed.
      /// </summary>
      public static LogEvent LogTrigger { get; set; }
      private const string DEFAULT_TRACK = "DEFAULT";
      /// <summary>
      /// Lazily builds this thread's dictionary and registers it under the thread id; after
      /// _detachTrack resets the field, the next access builds a fresh one.
      /// </summary>
      private static Dictionary<string, PerformanceTrack> Tracks {
         get {
            if (_tracks == null) {
               Dictionary<string, PerformanceTrack> tracks = new Dictionary<string, PerformanceTrack>();
               _allThreadTracks.TryAdd(Thread.CurrentThread.ManagedThreadId, tracks);
               _tracks = tracks;
            }
            return _tracks;
         }
      }

      /// <summary>
      /// Location is the method that called Track, read from stack frame 1 as
      /// "Namespace.Type.Method". The key appends the thread name, or the managed id if the thread
      /// is unnamed, so "DEFAULT" on unnamed thread 12 becomes "DEFAULT (12)".
      /// </summary>
      public static TrackingToken Track(string trackId = DEFAULT_TRACK) {
         if (!EnablePerformanceLogging) {
            return null;
         }
         MethodBase mb = new StackFrame(1).GetMethod();
         string threadId = Thread.CurrentThread.Name;
         if (string.IsNullOrEmpty(threadId)) {
            threadId = Thread.CurrentThread.ManagedThreadId.ToString();
         }

         return _track(mb.DeclaringType.FullName + "." + mb.Name, trackId + " (" + threadId + ")");
      }

      /// <summary>
      /// An open track is reused so the new point nests under its active point. A closed track
      /// under this key is renamed with the first free suffix (for example "DEFAULT (12)_1" when no
      /// "_1" exists), and a new track takes the plain key.
      /// </summary>
      private static TrackingToken _track(string location, string trackId) {
         PerformanceTrack pt;
         if (!Tracks.TryGetValue(trackId, out pt)) {
            pt = new PerformanceTrack(trackId);
            Tracks.Add(trackId, pt);
         } else if (pt._isClosed) {
            int idNum = 1;
            while (Tracks.Keys.Any(x => x == $"{trackId}_{idNum}")) {
               idNum++;
            }
            pt.Title = $"{trackId}_{idNum}";
            Tracks.Remove(trackId);
            Tracks.Add(pt.Title, pt);
            pt = new PerformanceTrack(trackId);
            Tracks.Add(trackId, pt);
         }
         return pt._openToken(location);
      }

      private bool _isClosed = false;
      private PerformanceTrack(string trackId) {
         Title = trackId;
         StartTime = DateTime.UtcNow.Ticks;
      }

      [Obsolete("For serialization purposes only")]
      public PerformanceTrack() { }

      /// <summary>
      /// The point's parent was taken from ActivePoint in the TrackingToken constructor; the point
      /// then becomes active, and the first point ever opened becomes the root whose stop closes
      /// the track.
      /// </summary>
      private TrackingToken _openToken(string location) {
         if (_isClosed) {
            throw new InvalidOperationException("Cannot open a new point--the track is closed.");
         }
         TrackingToken token = new TrackingToken(this, location);
         ActivePoint = token.Point;
         if (RootPoint == null) {
            RootPoint = token.Point;
         }
         return token;
      }

      /// <summary>
      /// Stopping also stops any still-open descendants. When the root stops, the graph is logged
      /// before _detachTrack, which must run on the owning thread because it edits the
      /// thread-static dictionary.
      /// </summary>
      private void _stopPoint(TrackingToken token, Logging.Caller source) {
         token.Point.Stop();
         ActivePoint = token.Point.Parent;
         if (token.Point == RootPoint) {
            _isClosed = true;
            if (LogTrigger == LogEvent.GraphCompleted && EnablePerformanceLogging) {
               _logTrack(source);
            }
            _detachTrack();
         }
      }

      private void _logTrack(Logging.Caller source) {
         string logMessage = _logPoint(RootPoint);
         Logging.LogService.DebugCustom("Performance", source, logMessage, "Performance Graph");
      }

      /// <summary>
      /// Each level indents two more spaces; trailing whitespace and newlines are trimmed so a
      /// child's result, appended with AppendLine, leaves no blank lines.
      /// </summary>
      private string _logPoint(PerformancePoint point, int depth = 0) {
         StringBuilder sb = new StringBuilder(new string(' ', depth * 2));

         sb.AppendLine(point.ToString());
         foreach (PerformancePoint child in point.ChildPoints) {
            sb.AppendLine(_logPoint(child, depth + 1));
         }

         return sb.ToString().TrimEnd(new[] { ' ', '\n', '\r', '\t' });
      }

      /// <summary>
      /// Once the thread has no tracks left, its entry in the global map is dropped and the field
      /// reset, so Tracks recreates it on next use.
      /// </summary>
      private void _detachTrack() {
         Tracks.Remove(Title);
         if (Tracks.Count == 0) {
            Dictionary<string, PerformanceTrack> dummy;
            _allThreadTracks.TryRemove(Thread.CurrentThread.ManagedThreadId, out dummy);
            _tracks = null;
         }
      }

      public class TrackingToken : IDisposable {
         private readonly PerformanceTrack _parent;
         public string Location { get; private set; }
         public Guid ID { get; }
         public PerformancePoint Point { get; }

         /// <summary>
         /// Only builds the point under the parent's ActivePoint; ActivePoint and RootPoint are
         /// updated by _openToken, which is the path Track takes.
         /// </summary>
         public TrackingToken(PerformanceTrack parent, string location, string comment = null) {
            _parent = parent;
            Location = location;
            ID = Guid.NewGuid();
            Point = new PerformancePoint(parent.ActivePoint, location, comment);
         }

         [Obsolete("For serialization purposes only")]
         public TrackingToken() { }

         /// <summary>
         /// The point is stopped first, so the per-point log entry below already carries its stop
         /// time.
         /// </summary>
         public void Dispose() {
            var caller = Logging.Caller.MyCaller();
            _parent._stopPoint(this, caller); // pass the caller in case we're supposed to log
            if (LogTrigger == LogEvent.PointCompleted && EnablePerformanceLogging) {
               Logging.LogService.DebugCustom("Performance", Logging.Caller.MyCaller(), Point.ToString(), "Performance Point");
            }
         }
      }

      // Performance points are 1:1 with tracking tokens
      public class PerformancePoint {
         public PerformancePoint Parent;
         public bool IsOpen => StopTime == 0;
         public List<PerformancePoint> ChildPoints { get; } = new List<PerformancePoint>();
         public List<string> Comments { get; } = new List<string>();

         /// <summary>
         /// Null comments are dropped, and the point adds itself to its parent's children; a point
         /// with no parent is a root.
         /// </summary>
         public PerformancePoint(PerformancePoint parent, string location, params string[] comments) {
            Parent = parent;
            Location = location;
            Comments.AddRange(comments.Where(x => x != null));
            StartTime = DateTime.UtcNow.Ticks;
            parent?.ChildPoints.Add(this);
         }

         [Obsolete("For serialization purposes only")]
         public PerformancePoint() { }

         public string Location { get; }
         public long StartTime { get; }
         public long StopTime { get; private set; }
         /// <summary>
         /// Rounded milliseconds between start and stop ticks, e.g. 25,000,000 ticks gives 2500;
         /// meaningful only after Stop sets StopTime.
         /// </summary>
         public long TotalMs {
            get { return Convert.ToInt64(TimeSpan.FromTicks(StopTime - StartTime).TotalMilliseconds); }
         }

         /// <summary>
         /// A second call returns early and keeps the first stop time; children stopped earlier
         /// also keep theirs.
         /// </summary>
         public void Stop() {
            if (StopTime != 0) {
               return;
            }
            StopTime = DateTime.UtcNow.Ticks;
            foreach (PerformancePoint child in ChildPoints) {
               child.Stop();
            }
         }

         /// <summary>
         /// Shows time spent in this point alone beside the total: a 120ms total with children of
         /// 30ms and 50ms prints "(40ms / Total 120ms) Location", while with no children the two
         /// agree and it prints "(120ms) Location". Open points print no timing.
         /// </summary>
         public override string ToString() {
            StringBuilder sb = new StringBuilder();

            long totalMs = TotalMs,
                 selfMs = TotalMs;
            foreach (PerformancePoint child in ChildPoints) {
               selfMs -= child.TotalMs;
            }

            if (StopTime != 0) {
               if (selfMs == totalMs) {
                  sb.Append($"({TotalMs}ms) ");
               } else {
                  sb.Append($"({selfMs}ms / Total {TotalMs}ms) ");
               }
            }
            if (Location != null) {
               sb.Append($"{Location ?? ""}");
            }
            if (Comments.Count > 0) {
               sb.Append(" - Comments: " + string.Join("\n", Comments.ToArray()));
            }
            while (sb[sb.Length - 1] == '\n') {
               sb.Length -= 1;
            }
            return sb.ToString().Trim();
         }
      }
   }
}
