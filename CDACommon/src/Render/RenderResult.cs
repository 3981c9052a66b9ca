/*
 * Where a renderer wrote its HTML.
 */
namespace CDACommon.Render {
    public class RenderResult {
        public string FilePath { get; }

        public RenderResult(string filePath) {
            FilePath = filePath;
        }
    }
}
