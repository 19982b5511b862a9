using System;
using System.Collections.Generic;
using Ixdaria.Rexcel.R1C1.Dto;

namespace Ixdaria.Rexcel.Addin.Gui.Components.Library.Templates
{
    /// <summary>
    /// Event handler when a user requests detailed view of a template
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="templateName"></param>
    public delegate void OpenTemplateDetailsEventHandler(object sender, String templateName);

    /// <summary>
    /// View of the templates tab, driven by TemplatesController.
    /// </summary>
    public interface ITemplatesView
    {
        /// <summary>
        /// Raised with the template name when a template's details are opened.
        /// </summary>
        event OpenTemplateDetailsEventHandler TemplateDetailsOpened;

        /// <summary>
        /// Replaces the recent list with these names, most recent first.
        /// </summary>
        void SetRecentTemplateList(List<String> templates);

        /// <summary>
        ///  Clears and rebuilds the categories list
        /// </summary>
        /// <param name="categories"></param>
        void AddCategories(List<Category> categories);

        /// <summary>
        /// Clears and rebuilds the templates list
        /// </summary>
        /// <param name="templates"></param>
        void AddTemplates(List<Template> templates);

        /// <summary>
        /// Show the new template notification for set name
        /// </summary>
        /// <param name="templateName"></param>
        void ShowNewTemplateNotification(string templateName);

        /// <summary>
        /// Hide the new template notification
        /// </summary>
        void HideNewTemplateNotification();
    }
}
