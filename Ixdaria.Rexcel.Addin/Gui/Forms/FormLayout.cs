using System.Windows.Forms;

namespace Ixdaria.Rexcel.Addin.Gui.Forms
{
    /// <summary>Puts a dialog together: label/control rows in two columns, then a row of buttons.</summary>
    internal static class FormLayout
    {
        public static void Build(Form form, string title, (string Label, Control Control)[] rows, params Control[] buttons)
        {
            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            foreach (var (label, control) in rows)
            {
                if (!control.AutoSize)
                {
                    control.Width = 260;
                }

                table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
                table.Controls.Add(control);
            }

            var buttonRow = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            buttonRow.Controls.AddRange(buttons);
            table.Controls.Add(buttonRow);
            table.SetColumnSpan(buttonRow, 2);
            form.Text = title;
            form.Controls.Add(table);
            form.AutoSize = true;
            form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
