/*
 * Builds the proxy form in code and fills it from GlobalPrefs. OK writes every field back and
 * closes with OK, while Cancel and Escape close without writing. The address, port and login
 * fields are enabled only while the manual option is chosen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuabeLix.Utils
{
	/// <summary>
	/// Proxy settings of the program's web requests: the system's own, or a proxy given here with
	/// an optional login. OK keeps them in GlobalPrefs for this and the next runs.
	/// </summary>
	public class frmProxy : System.Windows.Forms.Form
	{
		private RadioButton rbDefault = new RadioButton();
		private RadioButton rbManual = new RadioButton();
		private TextBox txtURL = new TextBox();
		private NumericUpDown numPort = new NumericUpDown();
		private TextBox txtLogin = new TextBox();
		private TextBox txtPassword = new TextBox();
		private Button btOK = new Button();
		private Button btCancel = new Button();

		public frmProxy()
		{
			addControl(rbDefault, "rbDefault", "Use the system's proxy settings", 12, 12, 360);
			addControl(rbManual, "rbManual", "Use this proxy:", 12, 40, 360);
			addControl(new Label(), "lbURL", "Address", 32, 72, 80);
			addControl(txtURL, "txtURL", GlobalPrefs.Proxy_URL, 120, 70, 250);
			addControl(new Label(), "lbPort", "Port", 32, 102, 80);
			// The port gets empty text here; its value is set further down, once its range allows
			// it.
			addControl(numPort, "numPort", "", 120, 100, 80);
			addControl(new Label(), "lbLogin", "Login", 32, 132, 80);
			addControl(txtLogin, "txtLogin", GlobalPrefs.Proxy_Login, 120, 130, 250);
			addControl(new Label(), "lbPassword", "Password", 32, 162, 80);
			addControl(txtPassword, "txtPassword", GlobalPrefs.Proxy_Password, 120, 160, 250);
			addControl(btOK, "btOK", "OK", 214, 200, 75);
			addControl(btCancel, "btCancel", "Cancel", 295, 200, 75);

			// Maximum must be raised before Value is set, because the default maximum of 100 would
			// make any higher stored port throw.
			numPort.Maximum = 65535;
			numPort.Value = GlobalPrefs.Proxy_Port;
			txtPassword.PasswordChar = '*';
			rbManual.CheckedChanged += new EventHandler(rbManual_CheckedChanged);
			rbManual.Checked = GlobalPrefs.Proxy_Type == GlobalPrefs.ProxyType.Manual;
			rbDefault.Checked = !rbManual.Checked;
			// Setting Checked to a value it already has raises no event, so the handler is called
			// once here to match the enabled state of the fields to the option.
			rbManual_CheckedChanged(null, null);
			btOK.Click += new EventHandler(btOK_Click);
			btCancel.DialogResult = DialogResult.Cancel;

			AcceptButton = btOK;
			CancelButton = btCancel;
			ClientSize = new Size(384, 237);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Proxy";
		}

		private void addControl(Control control, string name, string text, int left, int top, int width)
		{
			control.Name = name;
			control.Text = text;
			control.SetBounds(left, top, width, 23);
			Controls.Add(control);
		}

		private void rbManual_CheckedChanged(object sender, EventArgs e)
		{
			txtURL.Enabled = rbManual.Checked;
			numPort.Enabled = rbManual.Checked;
			txtLogin.Enabled = rbManual.Checked;
			txtPassword.Enabled = rbManual.Checked;
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			GlobalPrefs.Proxy_Type = rbManual.Checked ? GlobalPrefs.ProxyType.Manual : GlobalPrefs.ProxyType.Default;
			// Address and login are trimmed but the password is kept as typed; an empty login
			// makes WebUtils send no credentials.
			GlobalPrefs.Proxy_URL = txtURL.Text.Trim();
			// Minimum stays at its default of 0, so any port from 0 to 65535 can be stored.
			GlobalPrefs.Proxy_Port = (int)numPort.Value;
			GlobalPrefs.Proxy_Login = txtLogin.Text.Trim();
			GlobalPrefs.Proxy_Password = txtPassword.Text;
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
