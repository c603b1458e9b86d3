/*
 * Builds the login message window in code: a read-only text box above an OK button that Enter also
 * presses.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QuabeLix.Utils
{
	/// <summary>
	/// Shows the message the server sent at login; the caller fills rtbMessageBox.
	/// </summary>
	public class frmLoginMessage : System.Windows.Forms.Form
	{
		public RichTextBox rtbMessageBox;

		public frmLoginMessage()
		{
			rtbMessageBox = new RichTextBox();
			rtbMessageBox.Name = "rtbMessageBox";
			rtbMessageBox.ReadOnly = true;
			rtbMessageBox.Dock = DockStyle.Fill;
			Button btOK = new Button();
			btOK.Name = "btOK";
			btOK.Text = "OK";
			btOK.DialogResult = DialogResult.OK;
			btOK.Dock = DockStyle.Bottom;
			// Docking lays out the last-added control first, so the button takes the bottom strip
			// and the text box fills what remains.
			Controls.Add(rtbMessageBox);
			Controls.Add(btOK);
			AcceptButton = btOK;
			ClientSize = new Size(420, 260);
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			Text = "QuabeLix";
		}
	}
}
