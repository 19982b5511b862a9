using System;
using System.Linq;
using System.Windows.Forms;
using Ixdaria.Rexcel.Addin.Gui.Components;
using Ixdaria.Rexcel.Common.Config.AssetProxy;
using Ixdaria.Rexcel.Common.Error;

namespace Ixdaria.Rexcel.Addin.Gui.Forms
{
    /// <summary>The asset proxies: pairs of an asset and the proxy asset used in its place.</summary>
    public class AssetProxySetupForm : Window
    {
        private readonly DataGridView _assets = new DataGridView { Name = "assets", Height = 200, AllowUserToResizeRows = false };
        private readonly Label _status = new Label { Name = "status", AutoSize = true };

        public AssetProxySetupForm()
        {
            _assets.Columns.Add("AssetId", "Asset");
            _assets.Columns.Add("ProxyId", "Proxy");
            var save = new Button { Name = "save", Text = "Save" };
            save.Click += OnSave;
            FormLayout.Build(this, "Asset proxies", new (string, Control)[] { ("Asset → proxy", _assets), ("", _status) }, save);
        }

        public override void BeforeShow()
        {
            _assets.Rows.Clear();
            foreach (var asset in AssetProxyConfig.Instance.GetAssets())
            {
                _assets.Rows.Add(asset.AssetId, asset.ProxyId);
            }

            _status.Text = "";
        }

        private void OnSave(object sender, EventArgs e)
        {
            var assets = _assets.Rows.Cast<DataGridViewRow>()
                .Where(row => !row.IsNewRow && !string.IsNullOrWhiteSpace(row.Cells[0].Value as string))
                .Select(row => new AssetProxy((string)row.Cells[0].Value, (string)row.Cells[1].Value ?? ""))
                .ToList();
            try
            {
                AssetProxyConfig.Instance.SaveAssets(assets);
                Hide();
            }
            catch (ExplainedException exception)
            {
                _status.Text = exception.Message;
            }
        }
    }
}
