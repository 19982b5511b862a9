using System.Diagnostics;
using System.Windows.Forms;
using Ixdaria.Rexcel.Addin.Gui.Components;
using Ixdaria.Rexcel.Common.Config;

namespace Ixdaria.Rexcel.Addin.Gui.Forms
{
    /// <summary>The add-in's version and its documentation link.</summary>
    public class AboutForm : Window
    {
        public AboutForm()
        {
            var version = new Label { Name = "version", AutoSize = true, Text = Configuration.Instance.GetVersion() };
            var documentation = new LinkLabel { Name = "documentation", AutoSize = true, Text = Configuration.Instance.GetDocumentationUrl() };
            documentation.LinkClicked += (sender, e) => Process.Start(documentation.Text);
            var close = new Button { Name = "close", Text = "Close" };
            close.Click += (sender, e) => Hide();
            FormLayout.Build(this, "About Rexcel", new (string, Control)[] { ("Version", version), ("Documentation", documentation) }, close);
        }
    }
}
