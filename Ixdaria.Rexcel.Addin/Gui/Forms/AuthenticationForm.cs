using System;
using System.Windows.Forms;
using Ixdaria.Rexcel.Addin.Gui.Components;
using Ixdaria.Rexcel.Addin.Services.Authentication;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Http;

namespace Ixdaria.Rexcel.Addin.Gui.Forms
{
    /// <summary>The "Api key" window: authentication method and API key, with a connection test.</summary>
    public class AuthenticationForm : Window
    {
        private readonly ComboBox _authMethod = new ComboBox { Name = "authMethod", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox _apiKey = new TextBox { Name = "apiKey" };
        private readonly Label _status = new Label { Name = "status", AutoSize = true };

        public AuthenticationForm()
        {
            _authMethod.Items.AddRange(AuthenticationManager.Instance.GetAuthMethods().ToArray());
            var test = new Button { Name = "test", Text = "Test" };
            var save = new Button { Name = "save", Text = "Save" };
            test.Click += OnTest;
            save.Click += OnSave;
            FormLayout.Build(this, "Api key", new (string, Control)[]
            {
                ("Authentication method", _authMethod), ("API key", _apiKey), ("Connection", _status)
            }, save, test);
        }

        public override void BeforeShow()
        {
            _authMethod.SelectedItem = AuthenticationManager.Instance.GetCurrentAuthMethod().ToString();
            _apiKey.Text = Configuration.Instance.GetApiKey();
            _status.Text = "";
        }

        private async void OnTest(object sender, EventArgs e)
        {
            _status.Text = "Testing...";
            _status.Text = StatusText(await ConnectionTester.TestConnection(_apiKey.Text));
        }

        private void OnSave(object sender, EventArgs e)
        {
            Configuration.Instance.SetAuthMethod((string)_authMethod.SelectedItem);
            Configuration.Instance.SetApiKey(_apiKey.Text);
            Hide();
        }

        private static string StatusText(ConnectionStatus status)
        {
            if (status.Success)
            {
                return "Connection successful";
            }

            switch (status.Error)
            {
                case ConnectionStatus.ErrorType.Authentication:
                    return "Authentication failed: check the API key";
                case ConnectionStatus.ErrorType.Network:
                    return "Network error: check the Network settings";
                default:
                    return "Connection failed";
            }
        }
    }
}
