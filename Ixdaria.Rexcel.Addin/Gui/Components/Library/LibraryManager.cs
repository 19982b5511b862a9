using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using ExcelDna.Integration.CustomUI;
using Ixdaria.Rexcel.Addin.Gui.Components.Library.StressTests;
using Ixdaria.Rexcel.Addin.Gui.Components.Library.Templates;
using Ixdaria.Rexcel.Addin.Services.Scenarios;
using Ixdaria.Rexcel.Addin.Services.Templates;
using Ixdaria.Rexcel.Common.Config;
using log4net;

namespace Ixdaria.Rexcel.Addin.Gui.Components.Library
{
    /// <summary>Owner of the "Library" side panel: one tab per <see cref="Context"/>, each run by an <see cref="ILibraryController"/>.</summary>
    public class LibraryManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly Dictionary<Context, ILibraryController> _controllers = new Dictionary<Context, ILibraryController>();
        private CustomTaskPane _libraryTaskPane;
        private Context _currentContext = Context.Templates;

        /// <summary>
        /// Single shared instance. The pane and its controllers are built lazily on the first
        /// toggle.
        /// </summary>
        public static LibraryManager Instance { get; } = new LibraryManager();

        private LibraryManager()
        {
        }

        public void ChangeSidePanelVisibility()
        {
            if (_libraryTaskPane == null)
            {
                BuildLibraryTaskPane();
            }

            // The pane is built hidden, so the first call always shows it.
            _libraryTaskPane.Visible = !_libraryTaskPane.Visible;
            if (_libraryTaskPane.Visible)
            {
                ShowContext(_currentContext);
            }
            else
            {
                _controllers[_currentContext].VisibilityChanged(false);
            }
        }

        private void BuildLibraryTaskPane()
        {
            _libraryTaskPane = CustomTaskPaneFactory.CreateCustomTaskPane(typeof(LibraryComponent), "Library");
            _libraryTaskPane.Visible = false;
            // Scaled by the Windows display scaling; for example, 320 at 150% gives 480.
            _libraryTaskPane.Width = (int)(320 * Window.WindowsScalingFactor());
            _libraryTaskPane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
            var libraryComponent = (LibraryComponent)_libraryTaskPane.ContentControl;
            // Recent templates start empty each time the pane is built. Only recent stress tests
            // are restored from configuration.
            _controllers[Context.Templates] = new TemplatesController(libraryComponent.TemplatesView,
                TemplatesService.Instance, new RecentList(new List<string>()));
            _controllers[Context.StressTests] = new StressTestsController(libraryComponent.StressTestsView,
                StressTestsService.Instance, new RecentList(Configuration.Instance.GetRecentStressTests()));
            libraryComponent.ContextChanged += OnContextChanged;
        }

        private void OnContextChanged(object sender, Context context)
        {
            // The previous context is told it is hidden before the new one is shown.
            _controllers[_currentContext].VisibilityChanged(false);
            _currentContext = context;
            ShowContext(context);
        }

        /// <summary>Loads the context's data the first time it is shown, then tells it that it is visible.</summary>
        private void ShowContext(Context context)
        {
            var controller = _controllers[context];
            if (!controller.IsLoaded())
            {
                try
                {
                    controller.LoadData();
                }
                catch (Exception e)
                {
                    Log.Error("The library cannot be loaded", e);
                    MessageBox.Show(e.GetBaseException().Message, "Library", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // After a load failure the controller is never told it is visible and stays
                    // unloaded, so the next show tries loading again.
                    return;
                }
            }

            controller.VisibilityChanged(true);
        }
    }
}
