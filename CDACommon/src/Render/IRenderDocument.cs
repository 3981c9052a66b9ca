/*
 * Defines the renderer contract that FlatCcda uses: render a raw document using either user
 * section preferences or an explicit section list, optionally to an output path.
 */
using CDACommon.Service.SectionPreference;
using System.Collections.Generic;

namespace CDACommon.Render {
    public interface IRenderDocument<T> {
        RenderResult Render(T rawDocument, UserSectionPreferences preferences);
        /// <summary>
        /// Sections defaults to null; FlatCcda's single-section mode passes a one-element array.
        /// </summary>
        RenderResult Render(T rawDocument, IEnumerable<string> sections = null);

        RenderResult Render(T rawDocument, string outputPath, UserSectionPreferences preferences);
        RenderResult Render(T rawDocument, string outputPath, IEnumerable<string> sections = null);
    }

    public enum SheetFileType { Style, Supplemental };
    public enum SheetSource { EmbeddedResource, ExternalFile };
}
