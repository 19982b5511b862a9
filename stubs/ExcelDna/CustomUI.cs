// Stands in for Excel-DNA's ExcelDna.Integration.CustomUI and ExcelDna.IntelliSense (not the real packages):
// ribbon callbacks are driven by ExcelStandIn.Click; a task pane is a plain WinForms window.
using System;
using System.Windows.Forms;

namespace ExcelDna.Integration.CustomUI
{
    public class ExcelRibbon
    {
        internal string DnaCustomUI;

        /// <summary>The ribbon XML; by default the CustomUI of the .dna file, as in Excel-DNA.</summary>
        public virtual string GetCustomUI(string RibbonID)
        {
            return DnaCustomUI;
        }

        /// <summary>
        /// Always null here; Excel-DNA looks the id up among the .dna file's images.
        /// </summary>
        public virtual object LoadImage(string imageId)
        {
            return null;
        }
    }

    public interface IRibbonUI
    {
        void Invalidate();
    }

    /// <summary>The control passed to a callback; the add-in reads nothing from it.</summary>
    public interface IRibbonControl
    {
    }

    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionRight = 2
    }

    public class CustomTaskPane
    {
        private Form _form;
        private Control _content;

        internal CustomTaskPane(Type userControlType, string title)
        {
            ExcelStandIn.OnUi(() =>
            {
                _content = (Control)Activator.CreateInstance(userControlType);
                _content.Dock = DockStyle.Fill;
                _form = new Form { Text = title, Width = 300, Height = 600, ShowInTaskbar = false };
                _form.Controls.Add(_content);
                // The close button of a task pane hides it.
                _form.FormClosing += (sender, e) =>
                {
                    e.Cancel = true;
                    _form.Hide();
                };
            });
        }

        public object ContentControl => _content;
        /// <summary>
        /// The value is stored only; the pane stays a floating window.
        /// </summary>
        public MsoCTPDockPosition DockPosition { get; set; }

        public bool Visible
        {
            get => ExcelStandIn.OnUi(() => _form.Visible);
            set => ExcelStandIn.OnUi(() => _form.Visible = value);
        }

        public int Width
        {
            get => ExcelStandIn.OnUi(() => _form.Width);
            set => ExcelStandIn.OnUi(() => _form.Width = value);
        }

        public void Delete()
        {
            ExcelStandIn.OnUi(() => _form.Dispose());
        }
    }

    public static class CustomTaskPaneFactory
    {
        public static CustomTaskPane CreateCustomTaskPane(Type userControlType, string title)
        {
            return new CustomTaskPane(userControlType, title);
        }
    }
}

namespace ExcelDna.IntelliSense
{
    /// <summary>Excel-DNA shows function tooltips in Excel's formula bar; the stand-in has no formula bar, so there is nothing to install.</summary>
    public static class IntelliSenseServer
    {
        public static void Install()
        {
        }

        public static void Uninstall()
        {
        }
    }
}
