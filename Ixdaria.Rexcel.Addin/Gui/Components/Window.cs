using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdaria.Rexcel.Addin.Gui.Components
{
    /// <summary>Base of the add-in's windows: one instance is kept and shown again, so closing only hides it.</summary>
    public class Window : Form
    {
        /// <summary>Screen DPI / 96 (1 when there is no display).</summary>
        public static double WindowsScalingFactor()
        {
            try
            {
                using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    return graphics.DpiX / 96.0;
                }
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /// <summary>Called each time before the window is shown.</summary>
        public virtual void BeforeShow()
        {
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }

            base.OnFormClosing(e);
        }
    }
}
