using System.Runtime.InteropServices;
using System.Windows.Forms;
using Ixdaria.Rexcel.Addin.Gui.Components.Library.StressTests;
using Ixdaria.Rexcel.Addin.Gui.Components.Library.Templates;

namespace Ixdaria.Rexcel.Addin.Gui.Components.Library
{
    /// <summary>Content of the library side panel: one tab per <see cref="Context"/>; switching tabs raises <see cref="ContextChanged"/>.</summary>
    [ComVisible(true)]
    public class LibraryComponent : UserControl
    {
        private readonly TabControl _contexts = new TabControl { Name = "contexts", Dock = DockStyle.Fill };

        public event ContextChangedEventHandler ContextChanged;

        public TemplatesView TemplatesView { get; } = new TemplatesView { Dock = DockStyle.Fill };

        public StressTestsView StressTestsView { get; } = new StressTestsView { Dock = DockStyle.Fill };

        public LibraryComponent()
        {
            // Tab order sets the initial selection: Templates comes first, which matches the
            // context LibraryManager starts with.
            AddContext("Templates", Context.Templates, TemplatesView);
            AddContext("Stress tests", Context.StressTests, StressTestsView);
            // Every tab's Tag holds its Context, set in AddContext. A tab added without one would
            // fail this cast.
            _contexts.SelectedIndexChanged += (sender, e) => ContextChanged?.Invoke(this, (Context)_contexts.SelectedTab.Tag);
            Controls.Add(_contexts);
        }

        private void AddContext(string title, Context context, Control view)
        {
            var page = new TabPage(title) { Tag = context };
            page.Controls.Add(view);
            _contexts.TabPages.Add(page);
        }
    }
}
