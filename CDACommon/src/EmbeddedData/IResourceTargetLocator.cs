/*
 * Contract for a type that reports a resource target directory as a string.
 */
namespace CDACommon.EmbeddedData {
    public interface IResourceTargetLocator {
        string GetResourceTargetDir();
    }
}
