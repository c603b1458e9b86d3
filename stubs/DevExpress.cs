// Stand-in for the DevExpress WinForms controls (DevExpress.XtraEditors, DevExpress.Utils,
// DevExpress.LookAndFeel) that frmAccessCode creates. No registry here serves that library, so
// these are plain Windows Forms controls that take the members the form sets: the buttons click
// and show their text and font, the group shows its caption; skins and styles are only kept.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
	public enum WordWrap { Default, Wrap, NoWrap }

	public class TextOptions
	{
		public WordWrap WordWrap { get; set; }
	}

	public class AppearanceOptions
	{
		public bool UseFont { get; set; }
		public bool UseForeColor { get; set; }
		public bool UseTextOptions { get; set; }
	}

	/// <summary>Font and colour of a control, handed on to the control itself.</summary>
	public class AppearanceObject
	{
		private readonly Control owner;

		public AppearanceObject(Control owner)
		{
			this.owner = owner;
			Options = new AppearanceOptions();
			TextOptions = new TextOptions();
		}

		public AppearanceOptions Options { get; private set; }
		public TextOptions TextOptions { get; private set; }

		public Font Font
		{
			get { return owner.Font; }
			set { owner.Font = value; }
		}

		public Color ForeColor
		{
			get { return owner.ForeColor; }
			set { owner.ForeColor = value; }
		}
	}
}

namespace DevExpress.LookAndFeel
{
	public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Skin }

	public class UserLookAndFeel
	{
		public string SkinName { get; set; }
		public LookAndFeelStyle Style { get; set; }
		public bool UseDefaultLookAndFeel { get; set; }
		public bool UseWindowsXPTheme { get; set; }
	}
}

namespace DevExpress.XtraEditors.Controls
{
	public enum BorderStyles { Default, Flat, HotFlat, UltraFlat, Style3D }
}

namespace DevExpress.XtraEditors
{
	using DevExpress.LookAndFeel;
	using DevExpress.Utils;
	using DevExpress.XtraEditors.Controls;

	public class SimpleButton : Button
	{
		public SimpleButton()
		{
			Appearance = new AppearanceObject(this);
			LookAndFeel = new UserLookAndFeel();
		}

		public AppearanceObject Appearance { get; private set; }
		public UserLookAndFeel LookAndFeel { get; private set; }
		public BorderStyles ButtonStyle { get; set; }
	}

	public class GroupControl : GroupBox, ISupportInitialize
	{
		public GroupControl()
		{
			LookAndFeel = new UserLookAndFeel();
		}

		public UserLookAndFeel LookAndFeel { get; private set; }

		public void BeginInit()
		{
			SuspendLayout();
		}

		public void EndInit()
		{
			ResumeLayout(false);
		}
	}
}
