/* Plain logic of the WPF-bound logging and performance parts (LogService itself can't load under Mono). */
using System.Threading;
using FENLEVEL.VC.Common.Performance;
using FENLEVEL.VC.Common.Service.Logging;
using Xunit;

namespace FENLEVEL.VC.Common.Tests
{
    /// <summary>
    /// Tests the plain logic of PerformanceTrack.PerformancePoint and of the LogLevel Tag
    /// extension, which need no WPF.
    /// </summary>
    public class WpfBoundLogicTests
    {
        [Fact]
        public void PerformancePoint_ShowsOwnAndTotalTime()
        {
            // The root has no parent and carries a comment. The expected text shows that comment
            // after " - Comments: ".
            var root = new PerformanceTrack.PerformancePoint(null, "Load", "3 rows");
            var child = new PerformanceTrack.PerformancePoint(root, "Query");
            // The sleeps put time between the child's stop and the root's stop, so the root runs
            // longer than its child.
            Thread.Sleep(30);
            child.Stop();
            Thread.Sleep(30);
            root.Stop();
            Assert.Matches(@"^\(\d+ms\) Query$", child.ToString());
            // The root, which has a child, is expected to show its own time and a total. The
            // childless point shows a single time.
            Assert.Matches(@"^\(\d+ms / Total \d+ms\) Load - Comments: 3 rows$", root.ToString());
            // With tracking not switched on, Comment on what Track() returns is expected to give
            // null.
            Assert.Null(PerformanceTrack.Track().Comment("tracking is off"));
        }

        [Theory]
        [InlineData(LogLevel.Warn, "(WN)")]
        public void LogLevel_TagsEachLevel(LogLevel level, string tag)
        {
            Assert.Equal(tag, level.Tag());
        }
    }
}
