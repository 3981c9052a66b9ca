/*
 * Wraps a namespace-stripped clinical document as a bindable view model that lists its body
 * sections, merges them with the user's saved order and visibility, and renders the result.
 * RecalculateState is the central path: ResetSectionList rebuilds fresh SectionDefinition objects
 * from the XML, ApplyDisplayPreferences lays the saved preferences over them, UpdatePreferences
 * writes the normalised state back into Preferences, and RegenerateHtmlDocument renders with those
 * preferences. User edits to a section come back through Section_PropertyChanged: visibility
 * changes recalculate at once, while order changes are debounced through a one-shot timer. The
 * section-name constructor bypasses all of this and renders one named section only.
 */
using CDACommon.Debug;
using CDACommon.Render;
using CDACommon.Service.SectionPreference;
using FENLEVEL.VC.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;

namespace CDACommon.Document {
    public class FlatCcda : FlatXml, INotifyPropertyChanged {
        #region Fields...
        /// <summary>
        /// Debounce window in milliseconds, so a burst of OrderIndex changes is handled by one
        /// recalculation rather than one per change.
        /// </summary>
        private const int SectionOrderChangeDelayMS = 30;

        /// <summary>
        /// Backs HtmlDocument; the render path in this class sets RenderedDocument instead, so this
        /// stays empty unless assigned from outside.
        /// </summary>
        private string _htmlDocument = "";
        private IRenderDocument<string> _renderer;
        /// <summary>
        /// One-shot timer, because the constructor sets AutoReset to false; it only starts when an
        /// OrderIndex change is reported.
        /// </summary>
        private Timer _sectionOrderChangeTimer = new Timer(SectionOrderChangeDelayMS);
        /// <summary>
        /// The dispatcher of the thread that built this document and owns its sections; the timer
        /// hands order changes back to it.
        /// </summary>
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// True while ApplyDisplayPreferences assigns OrderIndex and IsVisible itself, so
        /// Section_PropertyChanged ignores those changes instead of recursing into another
        /// recalculation.
        /// </summary>
        private bool _pausePropertyChangeReactions;
        private ICommand _showAllSectionsCommand;
        private ObservableCollection<SectionDefinition> _sections = new ObservableCollection<SectionDefinition>();
        
        /// <summary>
        /// Set only by the section-name constructor; in that mode Preferences is never loaded and
        /// only _singleSectionTitle is rendered.
        /// </summary>
        private bool _singleSectionMode;
        private string _singleSectionTitle;
        private RenderResult _renderedDocument;
        #endregion

        #region Properties...

        public string HtmlDocument {
            get {
                return this._htmlDocument;
            }
            set {
                this._htmlDocument = value;
                this.NotifyPropertyChanged("HtmlDocument");
            }
        }

        /// <summary>
        /// Its FilePath is passed back to the renderer on the next render, so re-renders reuse the
        /// same output path.
        /// </summary>
        public RenderResult RenderedDocument {
            get {
                return _renderedDocument;
            }
            set {
                _renderedDocument = value;
                NotifyPropertyChanged("RenderedDocument");
            }
        }

        /// <summary>
        /// The same object is mutated in place by UpdatePreferences and ShowAllSectionsCommand, so
        /// callers holding it see those changes.
        /// </summary>
        public UserSectionPreferences Preferences { get; private set; }
        public ObservableCollection<SectionDefinition> Sections {
            get {
                return this._sections;
            }
            set {
                this._sections = value; this.NotifyPropertyChanged("Sections");
            }
        }

        public bool SingleSectionMode
        {
            get
            {
                return _singleSectionMode;
            }
        }

        #endregion

        #region Ctor(s)...
        /// <summary>
        /// Wires the timer before RecalculateState runs, so order changes made after construction
        /// are debounced; with no prefs given, the persisted preferences are loaded.
        /// </summary>
        public FlatCcda(string xmlContent, IRenderDocument<string> renderer, UserSectionPreferences prefs = null) : base(xmlContent) {
            _sectionOrderChangeTimer.AutoReset = false;
            _sectionOrderChangeTimer.Elapsed += _sectionOrderChangeTimer_Elapsed;

            _renderer = renderer;

            Preferences = prefs ?? SectionPreferencePersistence.GetPreferences();
            RecalculateState();
        }

        /// <summary>
        /// Chooses the renderer from the document's Class and DocumentVersion, then defers to the
        /// main constructor.
        /// </summary>
        public FlatCcda(ICdaDocument doc, UserSectionPreferences prefs = null) : this(doc.SourceXml, RendererFactory.GetRenderer(doc.Class, doc.DocumentVersion), prefs) {
        }
        
        /// <summary>
        /// Renders once with only the named section; the section list is not built, preferences are
        /// not loaded and the timer is never hooked up.
        /// </summary>
        public FlatCcda(ICdaDocument document, string sectionName) : base(document.SourceXml)
        {
            _singleSectionMode = true;
            _singleSectionTitle = sectionName;
            _renderer = RendererFactory.GetRenderer(document);
            RegenerateHtmlDocument();
        }
        #endregion


        #region Methods...
        /// <summary>
        /// UpdatePreferences must run first, because RecalculateState rebuilds sections from the
        /// XML and would otherwise discard the new order before it is saved.
        /// </summary>
        private void _sectionOrderChangeTimer_Elapsed(object sender, ElapsedEventArgs e) {
            _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                this.UpdatePreferences();
                this.RecalculateState();
            }));
        }

        /// <summary>
        /// Requires non-null prefs. Every section starts visible at index int.MaxValue, meaning
        /// last, even behind saved indexes above the section count. Saved entries then override
        /// matching IDs, and the list is sorted and renumbered. Example: sections A, B, C with
        /// prefs C:0, A:4 gives B index int.MaxValue, so the sort gives C, A, B, renumbered 0, 1, 2.
        /// </summary>
        public void ApplyDisplayPreferences(UserSectionPreferences prefs) {
            try {
                _pausePropertyChangeReactions = true;

                foreach (SectionDefinition sec in this.Sections) { //Make everything visible by default...
                    sec.OrderIndex = int.MaxValue;
                    sec.IsVisible = true;
                }


                if (prefs.Sections.Count == 0) { // if there are no prefs, set up a default (everything kept in the same order as the CCDA)
                    int i = 0;
                    foreach (SectionDefinition sec in this.Sections) {
                        sec.OrderIndex = i++;
                    }
                }
                else {
                    // Start with everything at the back
                    // Layer on preferences
                    using (IEnumerator<SectionPreference> ie = prefs.Sections.OrderBy(x => x.OrderIndex).GetEnumerator()) {
                        while (ie.MoveNext()) {
                            SectionPreference pref = ie.Current;
                            // Matches by SectionID; preferences whose ID is not in this document
                            // are skipped here.
                            SectionDefinition sec = Sections.FirstOrDefault(x => x.SectionID.Equals(pref.SectionID));
                            if (sec != null) {
                                sec.OrderIndex = pref.OrderIndex;
                                sec.IsVisible = pref.IsVisible;
                            }
                        }
                    }

                }

                List<SectionDefinition> sections = this.Sections.ToList<SectionDefinition>();
                // Ties in OrderIndex are broken by title, so sections with no saved preference,
                // which all share int.MaxValue, end up last in title order.
                sections.Sort(_sectionSorter);

                // Renumbers to 0..n-1 so indexes stay contiguous after gaps or ties.
                for (int i = 0; i < sections.Count; i++)
                    sections[i].OrderIndex = i;

                // Assigning through the setter raises PropertyChanged for Sections; the section
                // objects and their handlers are the same ones.
                this.Sections = sections.AsObservable();
            }
            finally {
                _pausePropertyChangeReactions = false;
            }
        }

        /// <summary>
        /// Stopping the timer drops a pending debounced order change, since this full recalculation
        /// supersedes it. A non-null prefs replaces Preferences, otherwise the current one is
        /// reused. The steps must run in this order: rebuild from XML, apply preferences, write the
        /// normalised state back (adding entries for new sections), then render with it.
        /// </summary>
        public void RecalculateState(UserSectionPreferences prefs = null) {
            _sectionOrderChangeTimer.Stop();

            Preferences = prefs ?? Preferences;

            ResetSectionList();

            ApplyDisplayPreferences(Preferences);
            UpdatePreferences();
            RegenerateHtmlDocument();
        }

        /// <summary>
        /// On the first render RenderedDocument is null, so the ?. passes a null output path and
        /// the renderer picks one.
        /// </summary>
        private void RegenerateHtmlDocument() {
            if (_singleSectionMode)
            {
                RenderedDocument = _renderer.Render(this.SourceXml, RenderedDocument?.FilePath, new string[] { _singleSectionTitle });
            }
            else
            {
                RenderedDocument = _renderer.Render(this.SourceXml, RenderedDocument?.FilePath, Preferences);
            }
        }


        /// <summary>
        /// Detaches from the old section objects first, so discarded sections can no longer trigger
        /// recalculation. The unprefixed XPath only works because FlatXml stripped the namespaces.
        /// </summary>
        private void ResetSectionList() {
            if (this.Sections != null) {
                foreach (SectionDefinition section in this.Sections)
                    section.PropertyChanged -= new PropertyChangedEventHandler(this.Section_PropertyChanged);
            }

            IEnumerable<XmlNode> nodes = this.SelectNodes(@"/ClinicalDocument/component/structuredBody/component/section").Cast<XmlNode>();

            // The lambda increments i for every section node, including ones dropped later for an
            // empty ID, so indexes follow position among all nodes. Example: IDs "", X, Y give X
            // index 1 and Y index 2.
            int i = 0; //Need a var to track where the sections are in the array

            this.Sections = nodes.Select(x => new SectionDefinition(x, i++)).Where(x => !string.IsNullOrEmpty(x.SectionID)).AsObservable();

            foreach (SectionDefinition section in this.Sections) {
                section.PropertyChanged += new PropertyChangedEventHandler(this.Section_PropertyChanged);
            }

        }

        /// <summary>
        /// Order changes are debounced through the timer; visibility changes recalculate
        /// immediately.
        /// </summary>
        private void Section_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (_pausePropertyChangeReactions) {
                return;
            }

            if (e.PropertyName.Equals("OrderIndex")) {
                _sectionOrderChangeTimer.Start();
            }
            else if (e.PropertyName.Equals("IsVisible")) {
                // The new visibility is saved first because RecalculateState recreates sections
                // from XML and reapplies Preferences.
                this.UpdatePreferences();
                this.RecalculateState();
            }
        }

        /// <summary>
        /// Created lazily on first get. Executing it marks every stored preference visible, then
        /// recalculates, which reapplies them to the sections.
        /// </summary>
        public ICommand ShowAllSectionsCommand {
            get {
                if (this._showAllSectionsCommand == null) {
                    this._showAllSectionsCommand = new CDACommon.ViewModel.CommandRelay(_ => {
                        this.Preferences.Sections.ForEach(x => x.IsVisible = true);
                        this.RecalculateState();
                    }, _ => true);
                }

                return this._showAllSectionsCommand;
            }
        }

        /// <summary>
        /// Copies each section's order and visibility into Preferences, adding an entry for any ID
        /// not yet stored. Entries for sections absent from this document are kept and sorted among
        /// the rest. Then all entries are renumbered 0..n-1. Example: stored Z:5 with sections X:0
        /// and Y:1 gives X, Y, Z renumbered 0, 1, 2.
        /// </summary>
        private void UpdatePreferences() {
            foreach (SectionDefinition section in this.Sections) {
                SectionPreference pref = this.Preferences.Sections.FirstOrDefault(x => x.SectionID == section.SectionID);

                if (pref == null) {
                    pref = new SectionPreference(section.SectionID, section.OrderIndex, section.IsVisible);
                    this.Preferences.Sections.Add(pref);
                }
                else {
                    pref.IsVisible = section.IsVisible;
                    pref.OrderIndex = section.OrderIndex;
                }
            }

            this.Preferences.Sections.Sort((x, y) => x.OrderIndex.CompareTo(y.OrderIndex));

            for (int i = 0; i < this.Preferences.Sections.Count; i++) {
                this.Preferences.Sections[i].OrderIndex = i;
            }
        }


        /// <summary>
        /// Orders by OrderIndex, then by a culture-sensitive SectionTitle comparison.
        /// </summary>
        private class SectionSortComparer : IComparer<SectionDefinition> {
            public int Compare(SectionDefinition x, SectionDefinition y) {
                if (x.OrderIndex != y.OrderIndex) {
                    return x.OrderIndex.CompareTo(y.OrderIndex);
                }

                return x.SectionTitle.CompareTo(y.SectionTitle);
            }
        }

        /// <summary>
        /// A single shared instance, reused by every sort.
        /// </summary>
        private static SectionSortComparer _sectionSorter = new SectionSortComparer();
        #endregion

        #region INotifyPropertyChanged Items...
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers pass the property name explicitly, so the CallerMemberName default is not relied
        /// on.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }
        #endregion
    }
}
