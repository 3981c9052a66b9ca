/* FlatCcda's section list and preferences, rendering to HTML, and saving and loading preferences. */
using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using CDACommon.Document;
using CDACommon.Filing.Utilities;
using CDACommon.Service.SectionPreference;
using Xunit;

namespace CDACommon.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// Reads the HTML file that the document rendered last.
        /// </summary>
        private static string Html(FlatCcda doc) => File.ReadAllText(doc.RenderedDocument.FilePath);

        private static string[] Order(string html, params string[] titles) =>
            titles.Where(t => html.Contains("<h2>" + t + "</h2>")).OrderBy(t => html.IndexOf("<h2>" + t + "</h2>")).ToArray();

        [Theory]
        [InlineData("ccda21.xml", new[] { "Allergies", "Medications", "Problems" })]
        [InlineData("ccd.xml", new[] { "Vital Signs", "Problems" })]
        public void FlatCcdaAppliesPreferences(string file, string[] titles)
        {
            // With empty preferences the sections keep the document's own order, and each section
            // gets a preference in that same order.
            var flat = new FlatCcda(Doc.Load(file), new UserSectionPreferences());
            Assert.Equal(titles, flat.Sections.Select(s => s.SectionTitle));
            Assert.Equal(titles, Order(Html(flat), titles));
            Assert.Equal(flat.Sections.Select(s => s.SectionID), flat.Preferences.Sections.Select(p => p.SectionID));

            // Hiding the first section re-renders without it and records it in the preferences.
            flat.Sections[0].IsVisible = false;
            // The test relies on a change to IsVisible rendering the document again at once.
            Assert.DoesNotContain("<h2>" + titles[0] + "</h2>", Html(flat));
            Assert.False(flat.Preferences.Sections[0].IsVisible);

            // Moving the last section to the front (as a drop does) is picked up after the debounce.
            var sections = flat.Sections;
            var moved = sections.Last().SectionID;
            // Moving the item and then renumbering every OrderIndex is what a drop does; the
            // preferences change only after the debounce timer has fired.
            sections.Move(sections.Count - 1, 0);
            for (var i = 0; i < sections.Count; i++)
                sections[i].OrderIndex = i;
            Pump(() => flat.Preferences.Sections.Single(p => p.OrderIndex == 0).SectionID == moved);
            // Applying the new order is expected to build a new Sections collection.
            Assert.NotSame(sections, flat.Sections);
            // The last title comes first, then the middle ones; the first title stays hidden. With
            // three titles, e.g. Allergies, Medications, Problems, that is Problems, Medications.
            Assert.Equal(new[] { titles.Last() }.Concat(titles.Skip(1).Take(titles.Length - 2)).ToArray(), Order(Html(flat), titles));

            // Show all brings the hidden section back; a reset puts the document's own order back.
            flat.ShowAllSectionsCommand.Execute(null);
            Assert.All(flat.Sections, s => Assert.True(s.IsVisible));
            Assert.Equal(titles.Length, Order(Html(flat), titles).Length);
            // Empty preferences give back the document's order with every section shown.
            flat.RecalculateState(new UserSectionPreferences());
            Assert.Equal(titles, Order(Html(flat), titles));
        }

        /// <summary>Runs the dispatcher of this thread until the condition holds (the order-change timer calls back through it).</summary>
        private static void Pump(Func<bool> done)
        {
            var until = DateTime.Now.AddSeconds(5);
            // Gives the debounce timer up to 5 seconds.
            while (!done() && DateTime.Now < until)
            {
                var frame = new DispatcherFrame();
                // The frame ends once this Background item runs, so Normal-priority callbacks that
                // are already queued, such as the timer's, run first.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
                // Leaves the timer thread time to fire between pumps.
                System.Threading.Thread.Sleep(20);
            }
            Assert.True(done());
        }

        [Fact]
        public void SavedPreferencesComeBackInANewDocument()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            var old = SectionPreferencePersistence.Persister;
            // A unique temp file keeps this test apart from the user's real preferences; the old
            // persister is put back in finally.
            SectionPreferencePersistence.Persister = new JsonFileSectionPreferencePersister(path);
            try
            {
                Assert.Empty(SectionPreferencePersistence.GetPreferences().Sections);
                var prefs = new UserSectionPreferences();
                // The first ID is shown at order 0 and the second is hidden at order 1.
                prefs.Sections.Add(new SectionPreference("11450-4", 0, true));
                prefs.Sections.Add(new SectionPreference("48765-2", 1, false));
                SectionPreferencePersistence.SavePreferences(prefs);

                // Problems (shared by both samples) leads in each; the hidden Allergies stays out.
                var ccda = new FlatCcda(Doc.Load("ccda21.xml"));
                Assert.Equal(new[] { "Problems", "Medications" }, Order(Html(ccda), "Allergies", "Medications", "Problems"));
                var ccd = new FlatCcda(Doc.Load("ccd.xml"));
                Assert.Equal(new[] { "Problems", "Vital Signs" }, Order(Html(ccd), "Vital Signs", "Problems"));
            }
            finally
            {
                SectionPreferencePersistence.Persister = old;
                File.Delete(path);
            }
        }

        [Fact]
        public void RendersOneNamedSectionAndCleansUpTempFiles()
        {
            // The second argument names the one section to render; the document header is still
            // rendered.
            var flat = new FlatCcda(Doc.Load("ccda21.xml"), "Medications");
            var html = Html(flat);
            Assert.Contains("Continuity of Care Document", html);
            Assert.Contains("Patient Demo", html);
            Assert.Contains("<li>Lisinopril 10 mg daily</li>", html);
            Assert.Equal(new[] { "Medications" }, Order(html, "Allergies", "Medications", "Problems"));

            // The render had no output path, so its temp file is one of those deleted here.
            XmlRendererBase.CleanUpTempDocuments();
            Assert.False(File.Exists(flat.RenderedDocument.FilePath));
        }
    }
}
