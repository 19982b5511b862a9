using System.Linq;
using Ixdaria.Rexcel.Addin.Services.Templates;
using Ixdaria.Rexcel.Common.Utils;

namespace Ixdaria.Rexcel.Addin.Gui.Components.Library.Templates
{
    /// <summary>Fills the templates view from <see cref="TemplatesService"/> and keeps its recent templates.</summary>
    public class TemplatesController : ILibraryController
    {
        private readonly ITemplatesView _templatesView;
        private readonly TemplatesService _templatesService;
        private readonly RecentList _recentTemplates;
        private bool _loaded;

        public TemplatesController(ITemplatesView templatesView, TemplatesService templatesService, RecentList recentTemplates)
        {
            _templatesView = templatesView;
            _templatesService = templatesService;
            _recentTemplates = recentTemplates;
            _templatesView.TemplateDetailsOpened += OnTemplateDetailsOpened;
        }

        public void VisibilityChanged(bool visible)
        {
            // The notification is rechecked each time the tab is shown, since the active workbook
            // may have changed.
            if (visible)
            {
                ShowNewTemplateNotification();
            }
        }

        /// <summary>
        /// Categories must come before templates, because the view files each template under an
        /// existing category node.
        /// </summary>
        public void LoadData()
        {
            _templatesView.AddCategories(_templatesService.GetCategories());
            _templatesView.AddTemplates(_templatesService.GetTemplates());
            _templatesView.SetRecentTemplateList(_recentTemplates.GetList());
            _loaded = true;
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        private void OnTemplateDetailsOpened(object sender, string templateName)
        {
            // Unlike recent stress tests, recent templates are not written to configuration.
            _recentTemplates.AddEntry(templateName);
            _templatesView.SetRecentTemplateList(_recentTemplates.GetList());
        }

        /// <summary>Tells the user when the active workbook was created from an older version of a template.</summary>
        private void ShowNewTemplateNotification()
        {
            // Hidden first so a notice left over from a previously active workbook does not
            // remain.
            _templatesView.HideNewTemplateNotification();
            var templateInfo = TemplatesWatcher.Instance.GetCurrentFileTemplateInfo();
            if (templateInfo == null)
            {
                return;
            }

            var template = _templatesService.GetTemplates().FirstOrDefault(t => t.Name == templateInfo.Name);
            // Only a strictly higher version shows the notice. A template that is no longer listed
            // shows nothing.
            if (template != null && template.Version > templateInfo.Version)
            {
                _templatesView.ShowNewTemplateNotification(template.Name);
            }
        }
    }
}
