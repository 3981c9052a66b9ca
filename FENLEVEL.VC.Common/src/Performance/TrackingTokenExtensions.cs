/*
 * Null-safe extensions that add comments to a token's point and return the token for chaining, so
 * a disabled tracker's null token needs no checks.
 */
namespace FENLEVEL.VC.Common.Performance {
   public static class TrackingTokenExtensions {
      public static PerformanceTrack.TrackingToken Comment(this PerformanceTrack.TrackingToken me, string comment) {
         if (me != null) {
            me.Point.Comments.Add(comment);
         }
         return me;
      }

      public static PerformanceTrack.TrackingToken Comment(this PerformanceTrack.TrackingToken me, params string[] comments) {
         if (me != null) {
            me.Point.Comments.AddRange(comments);
         }
         return me;
      }
   }
}
