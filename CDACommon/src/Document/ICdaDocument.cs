/*
 * Describes a source document: its class, version, source and raw XML text.
 */
namespace CDACommon.Document
{
    public interface ICdaDocument
    {
        string Class { get; }
        string DocumentVersion { get; }
        string Source { get; }
        string SourceXml { get; }
    }
}
