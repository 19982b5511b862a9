using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ixdaria.Rexcel.R1C1.Dto;

namespace Ixdaria.Rexcel.Addin.Gui.Components.Library.Templates
{
    /// <summary>Templates by category, the recently opened ones and the new-template notification; opening a template shows its details.</summary>
    public class TemplatesView : UserControl, ITemplatesView
    {
        private readonly Label _newTemplateNotification = new Label
        {
            Name = "newTemplateNotification", Dock = DockStyle.Top, Height = 40, Visible = false, BackColor = Color.LightYellow
        };
        private readonly ListBox _recentTemplates = new ListBox { Name = "recentTemplates", Dock = DockStyle.Top, Height = 80 };
        /// <summary>
        /// HideSelection is false so the opened template stays highlighted after focus leaves. Node
        /// tooltips carry the descriptions.
        /// </summary>
        private readonly TreeView _templates = new TreeView { Name = "templates", Dock = DockStyle.Fill, HideSelection = false, ShowNodeToolTips = true };
        private readonly Label _templateDetails = new Label { Name = "templateDetails", Dock = DockStyle.Bottom, Height = 80 };

        public event OpenTemplateDetailsEventHandler TemplateDetailsOpened;

        public TemplatesView()
        {
            var openButton = new Button { Name = "openTemplate", Text = "Open", Dock = DockStyle.Bottom };
            openButton.Click += (sender, e) => OpenTemplate(_templates.SelectedNode);
            _templates.NodeMouseDoubleClick += (sender, e) => OpenTemplate(e.Node);
            // Matched by node text, which is the template name; the first match wins. With nothing
            // selected, nothing opens.
            _recentTemplates.DoubleClick += (sender, e) => OpenTemplate(FindTemplateNode((string)_recentTemplates.SelectedItem));
            // Docking is applied in reverse order of addition. The tree fills what is left. The
            // notification sits at the very top, above the label and recent list. The open button
            // sits at the very bottom, below the details.
            Controls.Add(_templates);
            Controls.Add(_recentTemplates);
            Controls.Add(new Label { Text = "Recent templates", Dock = DockStyle.Top, Height = 20 });
            Controls.Add(_newTemplateNotification);
            Controls.Add(_templateDetails);
            Controls.Add(openButton);
        }

        public void SetRecentTemplateList(List<string> templates)
        {
            _recentTemplates.Items.Clear();
            _recentTemplates.Items.AddRange(templates.ToArray<object>());
        }

        public void AddCategories(List<Category> categories)
        {
            _templates.Nodes.Clear();
            foreach (var category in categories)
            {
                // The node Name is the category name, so AddTemplates can find it by key.
                _templates.Nodes.Add(new TreeNode(category.Name) { Name = category.Name, ToolTipText = category.Description });
            }
        }

        public void AddTemplates(List<Template> templates)
        {
            // Only the templates are cleared; category nodes stay.
            foreach (TreeNode categoryNode in _templates.Nodes)
            {
                categoryNode.Nodes.Clear();
            }

            foreach (var template in templates)
            {
                foreach (var category in template.Categories)
                {
                    // Templates whose category has no node are dropped. A template in several
                    // categories appears under each.
                    _templates.Nodes[category]?.Nodes.Add(new TreeNode(template.Name) { Tag = template, ToolTipText = template.Description });
                }
            }

            _templates.ExpandAll();
        }

        public void ShowNewTemplateNotification(string templateName)
        {
            _newTemplateNotification.Text = $"A new version of the template \"{templateName}\" is available.";
            _newTemplateNotification.Visible = true;
        }

        public void HideNewTemplateNotification()
        {
            _newTemplateNotification.Visible = false;
        }

        private void OpenTemplate(TreeNode node)
        {
            if (!(node?.Tag is Template template))
            {
                return;
            }

            _templates.SelectedNode = node;
            _templateDetails.Text = $"{template.Name} (version {template.Version})\n{template.Description}\n{template.DocumentationUrl}";
            TemplateDetailsOpened?.Invoke(this, template.Name);
        }

        private TreeNode FindTemplateNode(string templateName)
        {
            // Only template nodes are searched, so a category that shares a template's name is
            // never matched.
            return _templates.Nodes.Cast<TreeNode>().SelectMany(category => category.Nodes.Cast<TreeNode>())
                .FirstOrDefault(node => node.Text == templateName);
        }
    }
}
