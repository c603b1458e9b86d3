/*
 * Builds the message box in code: the label is sized to its wrapped text, the button row goes
 * below the label and the icon, and the window height depends on whether any button was added. An
 * optional timer, started once the box is shown, closes it with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuabeLix.Utils
{
	/// <summary>
	/// A message box placed by the program: its top edge centred on a given point, the buttons its
	/// flags ask for, and, with a timeout in ms (-1 for none), closing by itself with OK.
	/// </summary>
	public class frmMessageBox : System.Windows.Forms.Form
	{
		private Timer closeTimer = new Timer();
		private int buttonLeft = 390;

		public frmMessageBox(string text, bool yesButton, bool noButton, bool okButton, bool cancelButton, int timeout, MessageBoxIcon icon, Point position)
		{
			Label lbMessage = new Label();
			lbMessage.Name = "lbMessage";
			lbMessage.Text = text;
			lbMessage.Location = new Point(60, 20);
			// A height of 0 lets the label grow one line at a time while it wraps at 320 pixels.
			lbMessage.Size = TextRenderer.MeasureText(text, Font, new Size(320, 0), TextFormatFlags.WordBreak);
			Controls.Add(lbMessage);

			Icon systemIcon = getIcon(icon);
			if (systemIcon != null)
			{
				PictureBox picIcon = new PictureBox();
				picIcon.Image = systemIcon.ToBitmap();
				picIcon.SetBounds(16, 16, 32, 32);
				Controls.Add(picIcon);
			}

			// The floor of 48 keeps the buttons below the icon, which ends at 48; a one-line label
			// ending at 40 puts the buttons at 64.
			int buttonTop = Math.Max(lbMessage.Bottom, 48) + 16;
			addButton(cancelButton, "btCancel", "Cancel", DialogResult.Cancel, buttonTop);
			addButton(okButton, "btOK", "OK", DialogResult.OK, buttonTop);
			addButton(noButton, "btNo", "No", DialogResult.No, buttonTop);
			addButton(yesButton, "btYes", "Yes", DialogResult.Yes, buttonTop);

			// If buttonLeft is still 390, no button was shown, so the 36-pixel button row is left
			// out.
			ClientSize = new Size(400, buttonLeft < 390 ? buttonTop + 36 : buttonTop);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			TopMost = true;
			StartPosition = FormStartPosition.Manual;
			Location = new Point(position.X - Width / 2, position.Y);

			if (timeout > 0)
			{
				closeTimer.Interval = timeout;
				closeTimer.Tick += new EventHandler(closeTimer_Tick);
				// Starting the timer on Shown counts the timeout from when the box appears, not
				// from when it is built.
				Shown += delegate { closeTimer.Start(); };
			}
		}

		private void addButton(bool show, string name, string text, DialogResult result, int top)
		{
			if (!show)
			{
				return;
			}
			Button button = new Button();
			button.Name = name;
			button.Text = text;
			button.DialogResult = result;
			// Each shown button sits 85 pixels left of the previous one, in the call order Cancel,
			// OK, No, Yes; with only OK and Cancel, Cancel is at 305 and OK at 220.
			buttonLeft -= 85;
			button.SetBounds(buttonLeft, top, 75, 25);
			Controls.Add(button);
		}

		private static Icon getIcon(MessageBoxIcon icon)
		{
			switch (icon)
			{
				case MessageBoxIcon.Information:
					return SystemIcons.Information;
				case MessageBoxIcon.Question:
					return SystemIcons.Question;
				case MessageBoxIcon.Warning:
					return SystemIcons.Warning;
				case MessageBoxIcon.Error:
					return SystemIcons.Error;
			}
			return null;
		}

		private void closeTimer_Tick(object sender, EventArgs e)
		{
			closeTimer.Stop();
			DialogResult = DialogResult.OK;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				closeTimer.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
