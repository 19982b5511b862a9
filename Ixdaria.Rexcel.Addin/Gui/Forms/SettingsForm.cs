using System;
using System.Linq;
using System.Windows.Forms;
using Ixdaria.Rexcel.Addin.Gui.Components;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Common.Config.WebProxy;

namespace Ixdaria.Rexcel.Addin.Gui.Forms
{
    /// <summary>The "Network" window: server URL, web proxy and metal unit.</summary>
    public class SettingsForm : Window
    {
        private readonly TextBox _serverUrl = new TextBox { Name = "serverUrl" };
        private readonly TextBox _proxyAddress = new TextBox { Name = "proxyAddress" };
        private readonly TextBox _proxyUser = new TextBox { Name = "proxyUser" };
        private readonly TextBox _proxyPassword = new TextBox { Name = "proxyPassword", UseSystemPasswordChar = true };
        private readonly ComboBox _metalUnit = new ComboBox { Name = "metalUnit", DropDownStyle = ComboBoxStyle.DropDownList };

        public SettingsForm()
        {
            _metalUnit.Items.AddRange(MetalUnit.All.ToArray<object>());
            var save = new Button { Name = "save", Text = "Save" };
            save.Click += OnSave;
            FormLayout.Build(this, "Network", new (string, Control)[]
            {
                ("Server URL", _serverUrl), ("Proxy address", _proxyAddress), ("Proxy user", _proxyUser),
                ("Proxy password", _proxyPassword), ("Metal unit", _metalUnit)
            }, save);
        }

        public override void BeforeShow()
        {
            var webProxy = Configuration.Instance.GetWebProxy();
            _serverUrl.Text = Configuration.Instance.GetIxdariaURL();
            _proxyAddress.Text = webProxy.Address;
            _proxyUser.Text = webProxy.User;
            _proxyPassword.Text = webProxy.Password;
            _metalUnit.SelectedItem = Configuration.Instance.GetMetalUnit();
        }

        private void OnSave(object sender, EventArgs e)
        {
            Configuration.Instance.SetIxdariaURL(_serverUrl.Text);
            Configuration.Instance.SetWebProxy(new WebProxyConfig
            {
                Address = _proxyAddress.Text, User = _proxyUser.Text, Password = _proxyPassword.Text
            });
            Configuration.Instance.SetMetalUnit((MetalUnit)_metalUnit.SelectedItem);
            Hide();
        }
    }
}
