/*
 * Runs the start-up licence dialog: it gets or creates this machine's install code, verifies an
 * access code with the update server and reacts to each server status. Depending on the status, it
 * may move the licence to this machine, run a registration loop, or read licence details into
 * GlobalPrefs and BigBoss. It then checks for a program update and closes with a DialogResult the
 * caller reads, alongside RegistrationChanged, UpdateAvailable, MessageAvailable and
 * DemoModeRequest. The constructor first swaps any pending ".new" copies of the update manager
 * files into place. Control enters through the Activated handler, which logs in automatically when
 * an access code is already stored. Otherwise it waits for the Log In, Trial, Proxy, Continue or
 * Quit buttons, and every server call blocks the UI thread, using Application.DoEvents to repaint
 * between steps.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Globalization;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.Utils;

using QuabeLix.Version;
using QuabeLix.Utils;
using QuabeLix.App_Manager;

namespace QuabeLix.LiveUpdate
{
    /// <summary>
    /// Modal-style access code form; callers read DialogResult, where OK means continue, Yes means
    /// the update manager was started, Cancel means quit and Ignore means change defaults.
    /// </summary>
    public class frmAccessCode : System.Windows.Forms.Form
    {
        #region Componants

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ImageList imgList;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// When true, Load skips the automatic login even if an access code is stored, so the user
        /// must type one.
        /// </summary>
        private bool IgnoreAccessCode;
        /// <summary>
        /// Set after the first Activated pass so later activations only run the return-from-renew
        /// check instead of reinitialising.
        /// </summary>
        private bool alreadyLoaded;
        private SimpleButton btDemo;
        private SimpleButton btQuit;
        private SimpleButton btContinue;
        /// <summary>
        /// Backing field for RegistrationChanged; set whenever the server saved a new registration
        /// code, completed a transfer or registration, or changed the licence title or modules.
        /// </summary>
        private bool _RegistrationChanged;
        private bool _UpdateAvailable;
        /// <summary>
        /// Read by the caller after closing; true when the user chose the trial, or the offline
        /// lock forced it.
        /// </summary>
        public bool DemoModeRequest;
        private SimpleButton sbProxy;
        private GroupControl groupControl1;
        private PictureBox picTask2;
        private Label lbTask2;
        private PictureBox picLogin;
        private Label lbLogin;
        private SimpleButton sbContOffLine;
        private GroupControl groupControl2;
        private SimpleButton btLogIn;
        private TextBox txtAccessCode;
        private Label label3;
        private Label lblUpdateCheck;
        private SimpleButton sbChgDefaults;
        private Label lblRnwAndSave;
        private SimpleButton btRenewNow;
        /// <summary>
        /// Filled by CheckUpdate from the server's UPDATETYPE entry; btLogIn_Click treats "ASK" and
        /// "MUST" specially and any other value as a plain yes/no question.
        /// </summary>
        private String UpdateType = "";
        /// <summary>
        /// Server-supplied text shown in the update prompt; when empty and the type is neither ASK
        /// nor MUST, a default resource string replaces it.
        /// </summary>
        private String UpdateMessage = "";
        /// <summary>
        /// Backing field for MessageAvailable; a non-empty value is shown in a frmLoginMessage
        /// dialog at the end of MainLiveUpdate.
        /// </summary>
        private String _ServerMessage = "";
        /// <summary>
        /// Set by the renew button so the next activation of the form (when the user comes back
        /// from the browser) repeats the login once.
        /// </summary>
        bool returningFromRenewWebPage;

        #endregion

        #region Define
        /// <summary>
        /// Lets the first focus on the text box clear its designer default text; later focus
        /// changes keep whatever the user typed.
        /// </summary>
        private bool txtAccessCode_FirstTime = true;
        /// <summary>
        /// Install code for this machine, loaded or generated in Load and replaced with a new one
        /// whenever a transfer or registration succeeds.
        /// </summary>
        private String InstallCode = "";
        /// <summary>
        /// Registration code read from RegManager in Load; stays empty if that read throws, and is
        /// updated after a successful transfer.
        /// </summary>
        private String regCode = "";
        /// <summary>
        /// Extra text passed as the last argument of every LogIn call; only the string constructor
        /// sets it.
        /// </summary>
        private String extraLoginInfo = "";
        private bool showDbMove = true;
        /// <summary>
        /// Fixed US culture so the version number always formats with a dot, for example 3.5
        /// becomes "3.50".
        /// </summary>
        CultureInfo culUS = new CultureInfo("en-us", false);
        #endregion

        /// <summary>
        /// Server instruction read from the NextStep entry; the value "QUIT" makes MainLiveUpdate
        /// end the dialog with Cancel.
        /// </summary>
        string _NextStep = "";

        /// <summary>
        /// Builds the controls, opens the limited-access store and promotes any downloaded update
        /// manager files before the form is shown.
        /// </summary>
        public frmAccessCode()
        {
            InitializeComponent();

            // Offline-continue and Continue share one position, and the code only ever shows one
            // of them at a time.
            sbContOffLine.Location = btContinue.Location;

            try
            {
                // Opens the store that records login successes, failures and offline warnings used
                // in the offline branch of btLogIn_Click.
                LimitedAccessMng.initDB();
            }
            catch (Exception excpt)
            {
                // With IgnoreAccLg set, a failing store is tolerated and the form keeps running;
                // otherwise the error is shown and the application exits.
                if (GlobalPrefs.IgnoreAccLg == false)
                {
                    MessageBox.Show(excpt.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Application.Exit(); 
                }
            }

            try
            {
                // If a ".new" copy of the update manager executable is waiting, the current file
                // is deleted and the new one renamed over it; any IO error is ignored so start-up
                // continues.
                if (System.IO.File.Exists(Application.StartupPath + "\\QuabeLix-Update_Manager.exe.new"))
                {
                    if (System.IO.File.Exists(Application.StartupPath + "\\QuabeLix-Update_Manager.exe"))
                    {
                        System.IO.File.Delete(Application.StartupPath + "\\QuabeLix-Update_Manager.exe");
                    }
                    System.IO.File.Move(Application.StartupPath + "\\QuabeLix-Update_Manager.exe.new", Application.StartupPath + "\\QuabeLix-Update_Manager.exe");
                }
            }
            catch (Exception) { }

            // Same replace-by-rename step for the English resource assembly of the update manager.
            try
            {
                if (System.IO.File.Exists(Application.StartupPath + "\\en\\QuabeLix-Update_Manager.resources.dll.new"))
                {
                    if (System.IO.File.Exists(Application.StartupPath + "\\en\\QuabeLix-Update_Manager.resources.dll"))
                    {
                        System.IO.File.Delete(Application.StartupPath + "\\en\\QuabeLix-Update_Manager.resources.dll");
                    }
                    System.IO.File.Move(Application.StartupPath + "\\en\\QuabeLix-Update_Manager.resources.dll.new", Application.StartupPath + "\\en\\QuabeLix-Update_Manager.resources.dll");
                }
            }
            catch (Exception) { }

            // Same replace-by-rename step for the French resource assembly.
            try
            {
                if (System.IO.File.Exists(Application.StartupPath + "\\fr\\QuabeLix-Update_Manager.resources.dll.new"))
                {
                    if (System.IO.File.Exists(Application.StartupPath + "\\fr\\QuabeLix-Update_Manager.resources.dll"))
                    {
                        System.IO.File.Delete(Application.StartupPath + "\\fr\\QuabeLix-Update_Manager.resources.dll");
                    }
                    System.IO.File.Move(Application.StartupPath + "\\fr\\QuabeLix-Update_Manager.resources.dll.new", Application.StartupPath + "\\fr\\QuabeLix-Update_Manager.resources.dll");
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Chains to the default constructor first, so the file swaps and store setup also run on
        /// this path; the Quit button is relabelled as a cancel action.
        /// </summary>
        public frmAccessCode(bool ignoreAccessCode, bool showDbMoveBut)
            : this()
        {
            // Stored, but the shown code of this form never reads it.
            showDbMove = showDbMoveBut;
            this.IgnoreAccessCode = ignoreAccessCode;
            this.btQuit.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.btQuit_Cancel.text");
        }

        /// <summary>
        /// Chains to the default constructor, then keeps extraLogin for the LogIn request.
        /// </summary>
        public frmAccessCode(String extraLogin)
            : this()
        {
            this.extraLoginInfo = extraLogin;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container needs explicit disposal; the controls it owns are
            // released with it.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// This method is used by Visual Disigner in case of changes make in code editor, 
        /// the code in the method will be overlapped and the changes will be lost.
        /// So don't make any changes on this method!
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAccessCode));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.btDemo = new DevExpress.XtraEditors.SimpleButton();
            this.btQuit = new DevExpress.XtraEditors.SimpleButton();
            this.btContinue = new DevExpress.XtraEditors.SimpleButton();
            this.sbProxy = new DevExpress.XtraEditors.SimpleButton();
            this.sbContOffLine = new DevExpress.XtraEditors.SimpleButton();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.btRenewNow = new DevExpress.XtraEditors.SimpleButton();
            this.lblUpdateCheck = new System.Windows.Forms.Label();
            this.picTask2 = new System.Windows.Forms.PictureBox();
            this.lbTask2 = new System.Windows.Forms.Label();
            this.picLogin = new System.Windows.Forms.PictureBox();
            this.lbLogin = new System.Windows.Forms.Label();
            this.lblRnwAndSave = new System.Windows.Forms.Label();
            this.groupControl2 = new DevExpress.XtraEditors.GroupControl();
            this.btLogIn = new DevExpress.XtraEditors.SimpleButton();
            this.txtAccessCode = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.sbChgDefaults = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picTask2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLogin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).BeginInit();
            this.groupControl2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.White;
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // imgList
            // 
            this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            this.imgList.Images.SetKeyName(0, "");
            this.imgList.Images.SetKeyName(1, "");
            this.imgList.Images.SetKeyName(2, "");
            this.imgList.Images.SetKeyName(3, "");
            this.imgList.Images.SetKeyName(4, "");
            this.imgList.Images.SetKeyName(5, "");
            // 
            // btDemo
            // 
            resources.ApplyResources(this.btDemo, "btDemo");
            this.btDemo.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btDemo.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.btDemo.Appearance.Options.UseFont = true;
            this.btDemo.Appearance.Options.UseForeColor = true;
            this.btDemo.Appearance.Options.UseTextOptions = true;
            this.btDemo.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btDemo.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btDemo.LookAndFeel.SkinName = "The Asphalt World";
            this.btDemo.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.btDemo.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btDemo.Name = "btDemo";
            this.btDemo.Click += new System.EventHandler(this.btDemo_Click);
            // 
            // btQuit
            // 
            resources.ApplyResources(this.btQuit, "btQuit");
            this.btQuit.Appearance.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btQuit.Appearance.Options.UseFont = true;
            this.btQuit.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btQuit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btQuit.LookAndFeel.SkinName = "The Asphalt World";
            this.btQuit.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.btQuit.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btQuit.Name = "btQuit";
            this.btQuit.Click += new System.EventHandler(this.btQuit_Click);
            // 
            // btContinue
            // 
            resources.ApplyResources(this.btContinue, "btContinue");
            this.btContinue.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btContinue.Appearance.Options.UseFont = true;
            this.btContinue.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btContinue.LookAndFeel.SkinName = "The Asphalt World";
            this.btContinue.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.btContinue.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btContinue.Name = "btContinue";
            this.btContinue.Click += new System.EventHandler(this.btContinue_Click);
            // 
            // sbProxy
            // 
            resources.ApplyResources(this.sbProxy, "sbProxy");
            this.sbProxy.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sbProxy.Appearance.Options.UseFont = true;
            this.sbProxy.Appearance.Options.UseTextOptions = true;
            this.sbProxy.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.sbProxy.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.sbProxy.LookAndFeel.SkinName = "The Asphalt World";
            this.sbProxy.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.sbProxy.LookAndFeel.UseDefaultLookAndFeel = false;
            this.sbProxy.Name = "sbProxy";
            this.sbProxy.Click += new System.EventHandler(this.sbProxy_Click);
            // 
            // sbContOffLine
            // 
            resources.ApplyResources(this.sbContOffLine, "sbContOffLine");
            this.sbContOffLine.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sbContOffLine.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.sbContOffLine.Appearance.Options.UseFont = true;
            this.sbContOffLine.Appearance.Options.UseForeColor = true;
            this.sbContOffLine.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.sbContOffLine.LookAndFeel.SkinName = "The Asphalt World";
            this.sbContOffLine.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.sbContOffLine.LookAndFeel.UseDefaultLookAndFeel = false;
            this.sbContOffLine.Name = "sbContOffLine";
            this.sbContOffLine.Click += new System.EventHandler(this.sbContOffLine_Click);
            // 
            // groupControl1
            // 
            resources.ApplyResources(this.groupControl1, "groupControl1");
            this.groupControl1.Controls.Add(this.btRenewNow);
            this.groupControl1.Controls.Add(this.lblUpdateCheck);
            this.groupControl1.Controls.Add(this.picTask2);
            this.groupControl1.Controls.Add(this.lbTask2);
            this.groupControl1.Controls.Add(this.picLogin);
            this.groupControl1.Controls.Add(this.lbLogin);
            this.groupControl1.Controls.Add(this.lblRnwAndSave);
            this.groupControl1.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControl1.LookAndFeel.UseWindowsXPTheme = true;
            this.groupControl1.Name = "groupControl1";
            // 
            // btRenewNow
            // 
            resources.ApplyResources(this.btRenewNow, "btRenewNow");
            this.btRenewNow.Appearance.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btRenewNow.Appearance.ForeColor = System.Drawing.Color.Green;
            this.btRenewNow.Appearance.Options.UseFont = true;
            this.btRenewNow.Appearance.Options.UseForeColor = true;
            this.btRenewNow.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btRenewNow.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btRenewNow.LookAndFeel.SkinName = "The Asphalt World";
            this.btRenewNow.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.btRenewNow.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btRenewNow.Name = "btRenewNow";
            this.btRenewNow.Click += new System.EventHandler(this.btRenewNow_Click);
            // 
            // lblUpdateCheck
            // 
            resources.ApplyResources(this.lblUpdateCheck, "lblUpdateCheck");
            this.lblUpdateCheck.BackColor = System.Drawing.Color.Transparent;
            this.lblUpdateCheck.Name = "lblUpdateCheck";
            // 
            // picTask2
            // 
            resources.ApplyResources(this.picTask2, "picTask2");
            this.picTask2.BackColor = System.Drawing.Color.Transparent;
            this.picTask2.Name = "picTask2";
            this.picTask2.TabStop = false;
            // 
            // lbTask2
            // 
            resources.ApplyResources(this.lbTask2, "lbTask2");
            this.lbTask2.BackColor = System.Drawing.Color.Transparent;
            this.lbTask2.Name = "lbTask2";
            // 
            // picLogin
            // 
            resources.ApplyResources(this.picLogin, "picLogin");
            this.picLogin.BackColor = System.Drawing.Color.Transparent;
            this.picLogin.Name = "picLogin";
            this.picLogin.TabStop = false;
            // 
            // lbLogin
            // 
            resources.ApplyResources(this.lbLogin, "lbLogin");
            this.lbLogin.BackColor = System.Drawing.Color.Transparent;
            this.lbLogin.Name = "lbLogin";
            // 
            // lblRnwAndSave
            // 
            resources.ApplyResources(this.lblRnwAndSave, "lblRnwAndSave");
            this.lblRnwAndSave.BackColor = System.Drawing.Color.White;
            this.lblRnwAndSave.ForeColor = System.Drawing.Color.Black;
            this.lblRnwAndSave.Name = "lblRnwAndSave";
            // 
            // groupControl2
            // 
            resources.ApplyResources(this.groupControl2, "groupControl2");
            this.groupControl2.Controls.Add(this.btLogIn);
            this.groupControl2.Controls.Add(this.txtAccessCode);
            this.groupControl2.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControl2.LookAndFeel.UseWindowsXPTheme = true;
            this.groupControl2.Name = "groupControl2";
            // 
            // btLogIn
            // 
            resources.ApplyResources(this.btLogIn, "btLogIn");
            this.btLogIn.Appearance.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btLogIn.Appearance.ForeColor = System.Drawing.Color.Green;
            this.btLogIn.Appearance.Options.UseFont = true;
            this.btLogIn.Appearance.Options.UseForeColor = true;
            this.btLogIn.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btLogIn.Image = ((System.Drawing.Image)(resources.GetObject("btLogIn.Image")));
            this.btLogIn.LookAndFeel.SkinName = "The Asphalt World";
            this.btLogIn.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.btLogIn.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btLogIn.Name = "btLogIn";
            this.btLogIn.Click += new System.EventHandler(this.btLogIn_Click);
            // 
            // txtAccessCode
            // 
            resources.ApplyResources(this.txtAccessCode, "txtAccessCode");
            this.txtAccessCode.Name = "txtAccessCode";
            this.txtAccessCode.TextChanged += new System.EventHandler(this.txtAccessCode_TextChanged);
            this.txtAccessCode.Enter += new System.EventHandler(this.txtAccessCode_Enter);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Name = "label3";
            // 
            // sbChgDefaults
            // 
            resources.ApplyResources(this.sbChgDefaults, "sbChgDefaults");
            this.sbChgDefaults.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sbChgDefaults.Appearance.Options.UseFont = true;
            this.sbChgDefaults.LookAndFeel.SkinName = "The Asphalt World";
            this.sbChgDefaults.LookAndFeel.UseDefaultLookAndFeel = false;
            this.sbChgDefaults.Name = "sbChgDefaults";
            this.sbChgDefaults.Click += new System.EventHandler(this.sbChgDefaults_Click);
            // 
            // frmAccessCode
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.btQuit;
            this.Controls.Add(this.sbChgDefaults);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupControl2);
            this.Controls.Add(this.groupControl1);
            this.Controls.Add(this.sbContOffLine);
            this.Controls.Add(this.sbProxy);
            this.Controls.Add(this.btContinue);
            this.Controls.Add(this.btQuit);
            this.Controls.Add(this.btDemo);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAccessCode";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Activated += new System.EventHandler(this.frmAccessCode_Load);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picTask2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLogin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).EndInit();
            this.groupControl2.ResumeLayout(false);
            this.groupControl2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion


        #region Access Code Form Event

        /// <summary>
        /// Wired to the Activated event, not Load, so it runs on every activation; the
        /// alreadyLoaded flag limits the full setup to the first time.
        /// </summary>
        private void frmAccessCode_Load(object sender, EventArgs e)
        {
            // On later activations, only the return-from-renew check runs, which may re-run the
            // login.
            if (alreadyLoaded)
            {
                this.frmAccessCode_Activated();
                return;
            }

            // If reading the install code throws or finds none, a new one is generated and stored,
            // so the machine always has a code before any server call. A failing registration-code
            // read is swallowed and leaves regCode empty.
            RegManager rgMngr = new RegManager();

            try
            {
                InstallCode = rgMngr.GetInstallCode();
                if (InstallCode.Length == 0)
                    throw new InvalidOperationException("No install code stored");
            }
            catch (Exception)
            {
                InstallCode = rgMngr.GenInstallCode();
                rgMngr.StoreInstallCode(InstallCode);
            }
            try
            {
                regCode = rgMngr.GetRegCode();
            }
            catch (Exception)
            {
            }

            // Published globally so other code sees the same install code this form sends to the
            // server.
            GlobalPrefs.InstallCode = InstallCode;
            // Makes the form visible before the possibly long automatic login so its status labels
            // can be seen.
            this.Show();
            // A stored access code triggers an automatic login: the code is masked, made read-only
            // and every button is disabled while btLogIn_Click runs.
            if (GlobalPrefs.AccessCode.Trim().Length > 0 && IgnoreAccessCode == false)
            {
                btDemo.Visible = false;
                btQuit.Enabled = false;
                btLogIn.Enabled = false;
                sbProxy.Visible = false;
                sbContOffLine.Visible = false;
                btContinue.Visible = false;
                label2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.VerifyCode.text");
                txtAccessCode.PasswordChar = '*';
                txtAccessCode.ReadOnly = true;
                txtAccessCode.Text = GlobalPrefs.AccessCode;
                alreadyLoaded = true;
                // Lets the form paint its locked state before the blocking server call starts.
                Application.DoEvents();
                btLogIn_Click(null, null);
                return;
            }
            // No stored code, or IgnoreAccessCode is set, so the form waits for manual entry; Log
            // In stays disabled until more than five characters are typed.
            this.groupControl1.Visible = false;
            this.btDemo.Visible = true;
            this.btQuit.Enabled = true;
            this.btLogIn.Enabled = false;
            this.sbChgDefaults.Visible = false;
            this.sbProxy.Visible = true;
            this.sbContOffLine.Visible = false;
            this.btContinue.Visible = false;
            label2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.label2_EnterCode.text");
            alreadyLoaded = true;
            Application.DoEvents();
        }

        /// <summary>
        /// Asks the server whether a newer version exists; it returns true and fills UpdateType and
        /// UpdateMessage on "UPDATE_FOUND", otherwise it shows "no updates" briefly and returns
        /// false.
        /// </summary>
        private bool CheckUpdate()
        {
            lblUpdateCheck.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.CheckingForUpdates.text");
            Application.DoEvents();
            UpdateEngine updateEng = new UpdateEngine();
            // Sends the program's version and sub-version numbers; the server decides whether an
            // update applies.
            RequestData rqData = updateEng.updateStatus(QuabelixVersion.progVersionNum, QuabelixVersion.progSubVersionNum);

            if (rqData.Status == "UPDATE_FOUND")
            {
                UpdateAvailable = true;
                // Entries are keyed "1" to Count. Each entry contributes either its UPDATETYPE or,
                // only when that is missing or empty, its UPDATEMESSAGE, and later entries
                // overwrite earlier ones.
                for (int i = 1; i <= rqData.Count; i++)
                {
                    Hashtable currentData = rqData[i.ToString()];

                    if (currentData["UPDATETYPE"] != null && (String)currentData["UPDATETYPE"] != "")
                    {
                        UpdateType = (String)currentData["UPDATETYPE"];
                    }
                    else if (currentData["UPDATEMESSAGE"] != null && (String)currentData["UPDATEMESSAGE"] != "")
                    {
                        UpdateMessage = (String)currentData["UPDATEMESSAGE"];
                    }
                }
                return true;
            }
            lblUpdateCheck.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.NoUpdatesFound.text");
            Application.DoEvents();
            // Pauses half a second so the "no updates found" text stays readable before the form
            // closes.
            System.Threading.Thread.Sleep(500);
            return false;
        }

        /// <summary>
        /// Performs the full server login and returns a MainLoginStatus. It updates the status
        /// icons and labels as it goes, and may rewrite the install and registration codes,
        /// GlobalPrefs licence data, BigBoss flags and RegistrationChanged.
        /// </summary>
        private MainLoginStatus MainLiveUpdate(String AccessCode, String InstallCode, String RegCode)
        {
            String regCodeString;
            UpdateEngine updateEng = new UpdateEngine();
            RegManager rgMngr = new RegManager();
            // Cleared only for CONNECTION_FAIL and ERROREVENT; when false, licence details come
            // from the locally stored copy instead of the server.
            bool connectionSuccess = true;
            // Image index 1 is used while a request is in progress, 0 for success states and 2 for
            // failures throughout this form.
            picLogin.Image = imgList.Images[1];

            lbLogin.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.VerifyInProgress.text");
            Application.DoEvents();

            // Install code and version are sent as composite strings; for example, version 3.5
            // with sub-version 2 is sent as "3.50-2".
            RequestData rqData = updateEng.LogIn(AccessCode, InstallCode + "-" + QuabelixVersion.InstallCodeVersion, RegCode,
                QuabelixVersion.progVersionNum.ToString("0.00", culUS) + "-" + QuabelixVersion.progSubVersionNum.ToString(), extraLoginInfo);

            // Any server status that does not assign a result below leaves SubTaskFail. That
            // includes TRANFERT_INVALID and a skipped transfer, and btLogIn_Click answers it by
            // re-enabling code entry.
            MainLoginStatus success = MainLoginStatus.SubTaskFail;
            switch (rqData.Status)
            {
                case "LOGIN_SUCESS":
                    success = MainLoginStatus.Success;
                    setLoginStatus(LiveUpdateLoginStatus.Success);
                    break;
                // The server sent a new registration code in entry "1"; it is saved through
                // RegManager and the login counts as success with a warning.
                case "REG_UPDATE":
                    success = MainLoginStatus.SuccessWithWarning;
                    setLoginStatus(LiveUpdateLoginStatus.UpdateReg);
                    RegManager rg = new RegManager();
                    regCodeString = (String)rqData["1"]["REG_CODE"];
                    rg.SaveRegCode(regCodeString);
                    RegistrationChanged = true;
                    break;
                case "REG_UPDATE_INVALID_QUERY":
                    success = MainLoginStatus.SuccessWithWarning;
                    setLoginStatus(LiveUpdateLoginStatus.UpdateRegFail);
                    break;
                // An expired program version is still treated as a normal successful login here.
                case "VERSION_EXPIRED":
                    success = MainLoginStatus.Success;
                    setLoginStatus(LiveUpdateLoginStatus.Success);
                    break;
                // The access code is in use on another machine. Entry "1" holds the allowed number
                // of transfers (MAX) and entry "2" the count used so far (CURRENT), and the user
                // is asked whether to move the licence here.
                case "TRANSFERT_START":
                    {
                        setLoginStatus(LiveUpdateLoginStatus.Success);
                        UtilsPref.setUserPref("TutReminderOff", true);
                        lbTask2.Text = "Transfert - Start";
                        picTask2.Image = imgList.Images[1];
                        Application.DoEvents();
                        int Max = int.Parse(rqData["1"]["MAX"].ToString());
                        int Current = int.Parse(rqData["2"]["CURRENT"].ToString());
                        DialogResult tranfertResult;
                        // With MAX 30, a confirm dialog appears when CURRENT is 1–4, 10, 20 or
                        // above 25. CURRENT 0 transfers without asking, and every other count
                        // shows the 3b message through a frmMessageBox built with different
                        // arguments.
                        if (Max == 30)
                        {
                            if (Current == 1 || Current == 2 || Current == 3 || Current == 4 || Current == 10 || Current == 20 || Current > 25)
                            {
                                // The code is shown in clear text while the confirm dialog is
                                // open.
                                this.txtAccessCode.PasswordChar = '\0';
                                frmMessageBox msgBox = new frmMessageBox(LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferComplete_1.text") + Current.ToString() +
                                    LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferComplete_2.text") + Max.ToString() +
                                    LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferComplete_3.text"), true, true, false, false, -1, MessageBoxIcon.Information,
                                    new Point(this.Left + (this.Width / 2), this.Top + this.groupControl2.Bottom + 30));
                                tranfertResult = msgBox.ShowDialog();
                            }
                            else
                            {
                                if (Current == 0)
                                {
                                    tranfertResult = DialogResult.Yes;
                                }
                                else
                                {
                                    this.txtAccessCode.PasswordChar = '*';
                                    frmMessageBox msgBox = new frmMessageBox(LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferComplete_1.text") + Current.ToString() +
                                            LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferComplete_2.text") + Max.ToString() +
                                            LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferComplete_3b.text"), false, false, false, false, 10000, MessageBoxIcon.None,
                                            new Point(this.Left + (this.Width / 2), this.Top + this.groupControl2.Bottom + 30));
                                    tranfertResult = msgBox.ShowDialog();
                                }
                            }
                        }
                        else if (Current > 0)
                        {
                            tranfertResult =
                                MessageBox.Show(LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferComplete_1.text") + Current.ToString() +
                                                LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferComplete_2.text") + Max.ToString() +
                                                LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferComplete_3.text"),
                                                " ",
                                                MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question);
                        }
                        else
                        {
                            tranfertResult = DialogResult.Yes;
                        }

                        // Yes, OK and Ignore all accept the transfer, because the frmMessageBox
                        // variants can return any of them.
                        if (tranfertResult == DialogResult.Yes || tranfertResult == DialogResult.OK || tranfertResult == DialogResult.Ignore)
                        {
                            RegManager rg1 = new RegManager();
                            // A new install code is generated and stored before the server is
                            // asked to accept the transfer, so it replaces the old one even if the
                            // transfer then fails.
                            String newInstallCode = rg1.GenInstallCode();
                            rg1.StoreInstallCode(newInstallCode);
                            GlobalPrefs.InstallCode = this.InstallCode = newInstallCode;
                            RequestData rqTransfert = updateEng.acceptTransfert(AccessCode, newInstallCode + "-" + QuabelixVersion.InstallCodeVersion, RegCode);
                            // On success, the server returns the new registration code in entry
                            // "1"; it is saved and kept in regCode for later calls.
                            if (rqTransfert.Status == "TRANFERT_END")
                            {
                                success = MainLoginStatus.SuccessWithWarning;
                                RegistrationChanged = true;
                                setTransfertStatus(LiveUpdateTransfertStatus.Valid);
                                regCodeString = (String)rqTransfert["1"]["REG_CODE"];
                                rg1.SaveRegCode(regCodeString);
                                regCode = regCodeString;
                                // Each break here leaves the whole switch, not only this block.
                                break;
                            }

                            if (rqTransfert.Status == "TRANFERT_INVALID_QUERY" || rqTransfert.Status == "TRANFERT_INVALID_QUERY2")
                            {
                                setTransfertStatus(LiveUpdateTransfertStatus.Invalid);
                                break;
                            }

                            if (rqTransfert.Status == "CONNECTION_FAIL")
                            {
                                setTransfertStatus(LiveUpdateTransfertStatus.ConnectionFail);
                                success = MainLoginStatus.ConnectionFail;
                                break;
                            }

                            if (rqTransfert.Status == "ErrorEvent")
                            {
                                setTransfertStatus(LiveUpdateTransfertStatus.ServerFail);
                                success = MainLoginStatus.ServerFail;
                                break;
                            }

                            // Any other transfer status leaves the success value unchanged
                            // (SubTaskFail) and shows no transfer status.
                            break;
                        }
                        // Reached only when the user declined the transfer.
                        setTransfertStatus(LiveUpdateTransfertStatus.Skip);
                        break;
                    }
                // The transfer limit is used up; login counts as successful, but the transfer line
                // shows the locked message.
                case "TRANFERT_INVALID":
                    setLoginStatus(LiveUpdateLoginStatus.Success);
                    setTransfertStatus(LiveUpdateTransfertStatus.Locked);
                    break;
                // The code is valid but needs registration; the registration loop after the switch
                // handles it.
                case "ACCESS_CODE_REGISTRATION":
                    setLoginStatus(LiveUpdateLoginStatus.Success);
                    break;
                // Records the expiry in machine preferences, and btLogIn_Click later shows the
                // renew options.
                case "ACCESS_CODE_EXPIRED":
                    setLoginStatus(LiveUpdateLoginStatus.AccessCodeExpired);
                    UtilsPref.setMachinePref("AccExp", true);
                    success = MainLoginStatus.AccessCodeExpired;
                    RegistrationChanged = true;
                    break;
                case "ACCESS_CODE_INVALID":
                    setLoginStatus(LiveUpdateLoginStatus.AccessCodeInvalid);
                    success = MainLoginStatus.AccessCodeInvalid;
                    RegistrationChanged = false;
                    break;
                // A network failure here sends btLogIn_Click into its offline-access branch.
                case "CONNECTION_FAIL":
                    setLoginStatus(LiveUpdateLoginStatus.ConnectionFail);
                    success = MainLoginStatus.ConnectionFail;
                    connectionSuccess = false;
                    break;
                case "ERROREVENT":
                    setLoginStatus(LiveUpdateLoginStatus.ServerFail);
                    success = MainLoginStatus.ServerFail;
                    connectionSuccess = false;
                    break;
            }

            String registrationStatus = "";
            // Registration is repeated until the server answers REGISTRATION_VALID or the user
            // cancels. Every other result, including connection and server failures, shows its
            // status and sends another registration request.
            if (rqData.Status == "ACCESS_CODE_REGISTRATION") 
            {
                do
                {
                    registrationStatus = updateEng.sendRegistration(AccessCode);
                    if (registrationStatus == "REGISTRATION_INVALID")
                    {
                        setRegistrationStatus(LiveUpdateRegistrationStatus.Invalid);
                        success = MainLoginStatus.RegistrationFail;
                    }

                    if (registrationStatus == "CANCEL_REGISTRATION")
                    {
                        setRegistrationStatus(LiveUpdateRegistrationStatus.Cancelled);
                        success = MainLoginStatus.RegistrationFail;
                    }

                    if (registrationStatus == "CONNECTION_FAIL")
                    {
                        setRegistrationStatus(LiveUpdateRegistrationStatus.ConnectionFail);
                        success = MainLoginStatus.RegistrationFail;
                    }

                    if (registrationStatus == "ERROREVENT")
                    {
                        setRegistrationStatus(LiveUpdateRegistrationStatus.ServerFail);
                        success = MainLoginStatus.RegistrationFail;
                    }

                    if (registrationStatus == "REGISTRATION_VALID")
                    {
                        setRegistrationStatus(LiveUpdateRegistrationStatus.Valid);
                        success = MainLoginStatus.SuccessWithWarning;
                        RegistrationChanged = true;
                    }
                } while (registrationStatus != "REGISTRATION_VALID" && registrationStatus != "CANCEL_REGISTRATION");

                // After a valid registration, the licence is bound to a freshly generated install
                // code with the same steps as the transfer path above.
                if (registrationStatus == "REGISTRATION_VALID")
                {
                    RegManager rg1 = new RegManager();
                    String newInstallCode = rg1.GenInstallCode();
                    rg1.StoreInstallCode(newInstallCode);
                    GlobalPrefs.InstallCode = this.InstallCode = newInstallCode;
                    RequestData rqTransfert = updateEng.acceptTransfert(AccessCode, newInstallCode + "-" + QuabelixVersion.InstallCodeVersion, RegCode);
                    if (rqTransfert.Status == "TRANFERT_END")
                    {
                        success = MainLoginStatus.SuccessWithWarning;
                        RegistrationChanged = true;
                        setTransfertStatus(LiveUpdateTransfertStatus.Valid);
                        regCodeString = (String)rqTransfert["1"]["REG_CODE"];
                        rg1.SaveRegCode(regCodeString);
                        regCode = regCodeString;
                    }
                    else if (rqTransfert.Status == "TRANFERT_INVALID_QUERY" || rqTransfert.Status == "TRANFERT_INVALID_QUERY2")
                    {
                        setTransfertStatus(LiveUpdateTransfertStatus.Invalid);
                    }
                    else if (rqTransfert.Status == "CONNECTION_FAIL")
                    {
                        setTransfertStatus(LiveUpdateTransfertStatus.ConnectionFail);
                        success = MainLoginStatus.ConnectionFail;
                    }
                    else if (rqTransfert.Status == "ErrorEvent")
                    {
                        setTransfertStatus(LiveUpdateTransfertStatus.ServerFail);
                        success = MainLoginStatus.ServerFail;
                    }
                }
            }

            // Licence details are only fetched when the login request reached the server. Title
            // and modules are saved first so a change can be detected afterwards.
            if (connectionSuccess)
            {
                _NextStep = "";
                _ServerMessage = "";
                String savLicenseTitle = GlobalPrefs.LicenseTitle;
                String savLicenseMods = GlobalPrefs.LicenseExtraMods;
                RequestData rqInfo = updateEng.RetrieveInfo(AccessCode);
                // On "REG_INFO", the client and licence fields are cleared and then refilled from
                // the reply. UserRemoteBankConnections is not cleared, so its previous value stays
                // unless an entry supplies one.
                if (rqInfo.Status == "REG_INFO")
                {
                    GlobalPrefs.ClientInfo_DateExpiration = "";
                    GlobalPrefs.ClientInfo_Name = "";
                    GlobalPrefs.ClientInfo_Email = "";

                    GlobalPrefs.LicenseTitle = "";
                    GlobalPrefs.LicenseExtraMods = "";
                    GlobalPrefs.RemoteBankConnections = "";

                    // Each entry sets one value: the first non-empty key in this chain's order.
                    // Feature flags on BigBoss become true only when the value is exactly "1", and
                    // RenewAndSave only when it is "true".
                    for (int i = 1; i <= rqInfo.Count; i++)
                    {
                        Hashtable currentData = rqInfo[i.ToString()];

                        if (currentData["DATEEXPIRED"] != null && (String)currentData["DATEEXPIRED"] != "")
                        {
                            GlobalPrefs.ClientInfo_DateExpiration = (String)currentData["DATEEXPIRED"];
                        }
                        else if (currentData["NAME"] != null && (String)currentData["NAME"] != "")
                        {
                            GlobalPrefs.ClientInfo_Name = (String)currentData["NAME"];
                        }
                        else if (currentData["EMAIL"] != null && (String)currentData["EMAIL"] != "")
                        {
                            GlobalPrefs.ClientInfo_Email = (String)currentData["EMAIL"];
                        }
                        else if (currentData["LaPiSoft"] != null && (String)currentData["LaPiSoft"] != "")
                        {
                            BigBoss.LaPiEnabled = (String)currentData["LaPiSoft"] == "1";
                        }
                        else if (currentData["ExtraFunction_1"] != null && (String)currentData["ExtraFunction_1"] != "")
                        {
                            BigBoss.AnimationEnabled = (String)currentData["ExtraFunction_1"] == "1";
                        }
                        else if (currentData["ExtraFunction_2"] != null && (String)currentData["ExtraFunction_2"] != "")
                        {
                            BigBoss.LiveTmplEditEnabled = (String)currentData["ExtraFunction_2"] == "1";
                        }
                        else if (currentData["ExtraFunction_3"] != null && (String)currentData["ExtraFunction_3"] != "")
                        {
                            BigBoss.MAHGExpSpcl = (String)currentData["ExtraFunction_3"] == "1";
                        }
                        else if (currentData["LicenseTitle"] != null && (String)currentData["LicenseTitle"] != "")
                        {
                            GlobalPrefs.LicenseTitle = (String)currentData["LicenseTitle"];
                        }
                        else if (currentData["LicenseExtraMods"] != null && (String)currentData["LicenseExtraMods"] != "")
                        {
                            GlobalPrefs.LicenseExtraMods = (String)currentData["LicenseExtraMods"];
                        }
                        else if (currentData["RemoteConnections"] != null && (String)currentData["RemoteConnections"] != "")
                        {
                            GlobalPrefs.RemoteBankConnections = (String)currentData["RemoteConnections"];
                        }
                        else if (currentData["UserRemoteConnections"] != null && (String)currentData["UserRemoteConnections"] != "")
                        {
                            GlobalPrefs.UserRemoteBankConnections = (String)currentData["UserRemoteConnections"];
                        }
                        else if (currentData["Message"] != null && (String)currentData["Message"] != "")
                        {
                            _ServerMessage = (String)currentData["Message"];
                            if (_ServerMessage == null)
                                _ServerMessage = "";
                            MessageAvailable = _ServerMessage;
                        }
                        else if (currentData["NextStep"] != null && (String)currentData["NextStep"] != "")
                        {
                            _NextStep = (String)currentData["NextStep"];
                        }
                        else if (currentData["RenewAndSave"] != null && (String)currentData["RenewAndSave"] != "")
                        {
                            GlobalPrefs.RenewAndSave = (String)currentData["RenewAndSave"] == "true";
                        }
                    }

                    // The freshly received values are written to local storage; if the info
                    // request fails, the last stored values are loaded instead.
                    rgMngr.StoreSpeclRegVal();
                }
                else
                {
                    rgMngr.GetSpeclRegVal();
                }

                // Example: a stored title "Basic" that comes back as "Pro" marks the registration
                // as changed, so the caller reloads it.
                if (savLicenseTitle != GlobalPrefs.LicenseTitle || savLicenseMods != GlobalPrefs.LicenseExtraMods)
                {
                    RegistrationChanged = true;
                }
            }
            else
            {
                rgMngr.GetSpeclRegVal();
            }

            // Any server message is shown in a modal dialog before the result is returned.
            if (MessageAvailable != "")
            {
                frmLoginMessage newFrmLoginMessage = new frmLoginMessage();
                newFrmLoginMessage.rtbMessageBox.Text = MessageAvailable;
                newFrmLoginMessage.ShowDialog();
            }

            // The server asked the program to stop: the login is shown as invalid and DialogResult
            // is set to Cancel, which ends the dialog when the form is shown modally.
            if (_NextStep == "QUIT")
            {
                setLoginStatus(LiveUpdateLoginStatus.AccessCodeInvalid);
                success = MainLoginStatus.QuitCommandRx;
                this.DialogResult = DialogResult.Cancel;
            }

            return success;
        }

        /// <summary>
        /// Updates the login line's text, colour and icon for one status; the expired status also
        /// gets a larger font to stand out.
        /// </summary>
        private void setLoginStatus(LiveUpdateLoginStatus statusCode)
        {
            // Font and colour are reset first so a red or enlarged previous status does not carry
            // over.
            lbLogin.Font = new Font("Arial", 10);
            lbLogin.ForeColor = Color.Black;
            switch (statusCode)
            {
                case LiveUpdateLoginStatus.Success:
                    lbLogin.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.LoginSuccess.text");
                    picLogin.Image = imgList.Images[0];
                    break;
                case LiveUpdateLoginStatus.UpdateReg:
                    lbLogin.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.LoginSuccess_Updt.text");
                    picLogin.Image = imgList.Images[0];
                    break;
                case LiveUpdateLoginStatus.UpdateRegFail:
                    lbLogin.ForeColor = Color.DarkRed;
                    lbLogin.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.LoginSuccess_UpdtFailed.text");
                    picLogin.Image = imgList.Images[2];
                    break;
                case LiveUpdateLoginStatus.AccessCodeInvalid:
                    lbLogin.ForeColor = Color.DarkRed;
                    lbLogin.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.LoginFailed_CodeInvld.text");
                    picLogin.Image = imgList.Images[2];
                    break;
                case LiveUpdateLoginStatus.AccessCodeExpired:
                    lbLogin.Font = new Font("Arial", 12);
                    lbLogin.ForeColor = Color.DarkRed;
                    lbLogin.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.LoginFailed_CodeExprd.text");
                    picLogin.Image = imgList.Images[2];
                    break;
                case LiveUpdateLoginStatus.ConnectionFail:
                    lbLogin.ForeColor = Color.DarkRed;
                    lbLogin.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.LoginFailed_NoConnct.text");
                    picLogin.Image = imgList.Images[2];
                    break;
                case LiveUpdateLoginStatus.ServerFail:
                    lbLogin.ForeColor = Color.DarkRed;
                    lbLogin.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.LoginFailed_ServerFail.text");
                    picLogin.Image = imgList.Images[2];
                    break;
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Shows the outcome of a licence transfer on the second task line; only Valid uses the
        /// success icon.
        /// </summary>
        private void setTransfertStatus(LiveUpdateTransfertStatus statusCode)
        {
            switch (statusCode)
            {
                case LiveUpdateTransfertStatus.Valid:
                    lbTask2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferSuccess.text");
                    picTask2.Image = imgList.Images[0];
                    break;
                case LiveUpdateTransfertStatus.Invalid:
                    lbTask2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferFailed_Srv.text");
                    picTask2.Image = imgList.Images[2];
                    break;
                case LiveUpdateTransfertStatus.Skip:
                    lbTask2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferFailed_Skpd.text");
                    picTask2.Image = imgList.Images[2];
                    break;
                case LiveUpdateTransfertStatus.ConnectionFail:
                    lbTask2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferFailed_NoConn.text");
                    picTask2.Image = imgList.Images[2];
                    break;
                case LiveUpdateTransfertStatus.ServerFail:
                    lbTask2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferFailed_ServerFail.text");
                    picTask2.Image = imgList.Images[2];
                    break;
                case LiveUpdateTransfertStatus.Locked:
                    lbTask2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.TransferFailed_TooMany.text");
                    picTask2.Image = imgList.Images[2];
                    break;
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Shows the outcome of a registration attempt on the second task line, which it shares
        /// with the transfer status.
        /// </summary>
        private void setRegistrationStatus(LiveUpdateRegistrationStatus statusCode)
        {
            switch (statusCode)
            {
                case LiveUpdateRegistrationStatus.Valid:
                    lbTask2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.RegistSuccess.text");
                    picTask2.Image = imgList.Images[0];
                    break;
                case LiveUpdateRegistrationStatus.Invalid:
                    lbTask2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.RegistFailed_Errs.text");
                    picTask2.Image = imgList.Images[2];
                    // An invalid registration plays the error sound and holds the message for two
                    // seconds before the registration loop sends the next request.
                    SoundUtils.ErrorSound();
                    Application.DoEvents();
                    Thread.Sleep(2000);
                    break;
                case LiveUpdateRegistrationStatus.ConnectionFail:
                    lbTask2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.RegistFailed_NoConn.text");
                    picTask2.Image = imgList.Images[2];
                    break;
                case LiveUpdateRegistrationStatus.ServerFail:
                    lbTask2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.RegistFailed_ServerFail.text");
                    picTask2.Image = imgList.Images[2];
                    break;
                case LiveUpdateRegistrationStatus.Cancelled:
                    lbTask2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.RegistCancelled.text");
                    picTask2.Image = imgList.Images[2];
                    break;
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Clears both status lines and icons so they do not show a previous attempt's result.
        /// </summary>
        private void resetMessages()
        {
            lbLogin.Text = "";
            picLogin.Image = null;
            lbTask2.Text = "";
            picTask2.Image = null;
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs one login attempt with the typed code and lays out the buttons for whatever
        /// MainLiveUpdate returns. It is also called directly, with null arguments, for the
        /// automatic login and after returning from the renew page.
        /// </summary>
        private void btLogIn_Click(object sender, System.EventArgs e)
        {
            this.groupControl1.Visible = true;
            this.sbChgDefaults.Visible = false;
            this.btDemo.Visible = false;
            this.btQuit.Enabled = false;
            this.btLogIn.Enabled = false;
            this.sbProxy.Visible = false;
            this.sbContOffLine.Visible = false;
            this.btContinue.Visible = false;
            this.lblRnwAndSave.Visible = false;
            this.btRenewNow.Visible = false;
            this.lbTask2.Visible = true;
            this.picTask2.Visible = true;
            this.label2.Visible = true;

            // Resets the feature flags to trial values before login, so only a successful
            // licence-info reply turns them back on.
            BigBoss.RegFlagsToDemo();
            this.DemoModeRequest = false;

            this.resetMessages();
            Application.DoEvents();

            // Surrounding spaces are removed here, so the trimmed code is both sent and later
            // saved.
            txtAccessCode.Text = txtAccessCode.Text.Trim();

            MainLoginStatus mainSupdate = MainLiveUpdate(txtAccessCode.Text, InstallCode, regCode);

            if (mainSupdate == MainLoginStatus.Success || mainSupdate == MainLoginStatus.SuccessWithWarning)
            {
                try
                {
                    // Records the successful login time; the offline branch below uses these
                    // records to decide on locking.
                    LimitedAccessMng.setLastSuccess(DateTime.Now);
                }
                catch (Exception excpt)
                {
                    // If the time cannot be recorded and IgnoreAccLg is off, the login is treated
                    // as failed and the form goes back to its code-entry state.
                    if (GlobalPrefs.IgnoreAccLg == false)
                    {
                        MessageBox.Show(LiveUpdate_Ressource.getStringValue("frmAccessCode.LoginError.text") + excpt.Message + ")", LiveUpdate_Ressource.getStringValue("frmAccessCode.LoginError.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        this.txtAccessCode.PasswordChar = '\0';
                        this.txtAccessCode.ReadOnly = false;
                        this.groupControl1.Visible = false;
                        this.sbChgDefaults.Visible = false;
                        this.btQuit.Enabled = true;
                        this.btLogIn.Enabled = false;
                        this.sbProxy.Visible = true;
                        this.sbContOffLine.Visible = false;
                        this.btContinue.Visible = false;
                        label2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.label2_EnterCode.text");
                        Application.DoEvents();
                        return;
                    }
                }

                // Only a successful login stores the code for automatic login next time and clears
                // the expiry flag.
                GlobalPrefs.AccessCode = txtAccessCode.Text;
                UtilsPref.setMachinePref("AccExp", false);

                btContinue.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.ContinueBut.text");
                // The warning layout shows only Continue, but the form still closes at the end of
                // this branch once the update check is done.
                if (mainSupdate == MainLoginStatus.SuccessWithWarning)
                {
                    btLogIn.Visible = false;
                    btQuit.Visible = false;
                    btDemo.Visible = false;
                    sbProxy.Visible = false;
                    sbContOffLine.Visible = false;
                    btContinue.Visible = true;
                    sbChgDefaults.Visible = false;
                }

                if (CheckUpdate())
                {
                    DialogResult dlResult = DialogResult.None;

                    // "ASK" and unknown types ask yes/no, while "MUST" only informs with OK, which
                    // is then treated like Yes.
                    if (UpdateType == "ASK")
                    {
                        dlResult = MessageBox.Show(UpdateMessage, LiveUpdate_Ressource.getStringValue("frmMain.UpdateAvailable_Head"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    }
                    else if (UpdateType == "MUST")
                    {
                        dlResult = MessageBox.Show(UpdateMessage, LiveUpdate_Ressource.getStringValue("frmMain.UpdateAvailable_Head"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        if (UpdateMessage == "")
                        {
                            UpdateMessage = LiveUpdate_Ressource.getStringValue("frmMain.UpdateAvailable_Ask");
                        }
                        dlResult = MessageBox.Show(UpdateMessage, LiveUpdate_Ressource.getStringValue("frmMain.UpdateAvailable_Head"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    }

                    if (dlResult == DialogResult.Yes || dlResult == DialogResult.OK)
                    {
                        try
                        {
                            // Starts the update manager from the program folder. If it cannot be
                            // started, the exception is swallowed and DialogResult is not set
                            // here.
                            Process.Start(Path.Combine(Application.StartupPath, "QuabeLix-Update_Manager.exe"));
                            this.DialogResult = DialogResult.Yes;
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        this.DialogResult = DialogResult.OK;
                    }
                }
                else
                {
                    // No update found, so closing with OK lets the caller continue normally.
                    this.DialogResult = DialogResult.OK;
                }
                this.Close();
            }
            else
            {
                // No server connection: offline use is only offered when a code of more than five
                // characters was stored by an earlier successful login.
                if (mainSupdate == MainLoginStatus.ConnectionFail)
                {
                    if (GlobalPrefs.AccessCode.Trim().Length > 5)
                    {
                        try
                        {
                            // If the stored login history shows the system date is not valid, only
                            // Quit is offered and offline use is refused.
                            if (!LimitedAccessMng.isValidSystemDate())
                            {
                                label2.Visible = false;
                                lbLogin.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.Invalid_System_Date.text");
                                picLogin.Image = imgList.Images[2];
                                btQuit.Visible = true;
                                btQuit.Enabled = true;
                                return;
                            }
                        }
                        catch (Exception excpt) 
                        {
                            if (GlobalPrefs.IgnoreAccLg == false)
                            {
                                // Store errors are re-raised as a plain Exception carrying only
                                // the message, unless IgnoreAccLg is set.
                                throw new Exception(excpt.Message);
                            }
                        }

                        sbProxy.Visible = true;
                        btLogIn.Visible = true;
                        btQuit.Visible = true;
                        btQuit.Enabled = true;
                        btDemo.Visible = true;
                        sbContOffLine.Visible = true;
                        sbChgDefaults.Visible = false;
                        btContinue.Visible = false;

                        try
                        {
                            label2.Visible = false;
                            // A locked offline period forces trial mode: DemoModeRequest is set,
                            // the flags go back to trial values and Continue is relabelled for the
                            // trial.
                            if (LimitedAccessMng.isLocked())
                            {
                                MessageBox.Show(LiveUpdate_Ressource.getStringValue("frmAccessCode.Warn_Locked.text"), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                DemoModeRequest = true;
                                BigBoss.RegFlagsToDemo();
                                sbContOffLine.Visible = false;
                                btContinue.Visible = true;
                                btContinue.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.ContinueInTrial.text");
                            }
                            else if (LimitedAccessMng.isLockedInDays() < 7)
                            {
                                LimitedAccessMng.addWarning(DateTime.Now);
                                MessageBox.Show(LiveUpdate_Ressource.getStringValue("frmAccessCode.Warn_NoServer1.text") + LimitedAccessMng.isLockedInDays().ToString() + LiveUpdate_Ressource.getStringValue("frmAccessCode.Warn_NoServer2.text"), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                            }
                            // Every offline start is recorded as a failed contact, whatever the
                            // lock state.
                            LimitedAccessMng.setLastFail(DateTime.Now);
                        }
                        catch (Exception excpt)
                        {
                            if (GlobalPrefs.IgnoreAccLg == false)
                            {
                                throw new Exception(excpt.Message);
                            }
                        }
                    }
                    else
                    {
                        // Without a stored code there is nothing to fall back on, so only an error
                        // and the normal buttons are shown.
                        sbProxy.Visible = true;
                        btLogIn.Visible = true;
                        btQuit.Visible = true;
                        btQuit.Enabled = true;
                        btDemo.Visible = true;
                        sbContOffLine.Visible = false;
                        btContinue.Visible = false;
                        MessageBox.Show(LiveUpdate_Ressource.getStringValue("frmAccessCode.Err_NoServerFound.text"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                else
                {
                    if (mainSupdate == MainLoginStatus.AccessCodeExpired)
                    {
                        // The expired code is still stored so the renew page can be opened with it
                        // and the next start can retry it.
                        GlobalPrefs.AccessCode = txtAccessCode.Text;
                        txtAccessCode.PasswordChar = '\0';
                        txtAccessCode.ReadOnly = false;
                        btDemo.Visible = true;
                        btQuit.Visible = true;
                        btQuit.Enabled = true;
                        btLogIn.Enabled = true;
                        sbContOffLine.Visible = false;
                        label2.Visible = false;
                        btContinue.Visible = true;
                        btContinue.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.ContinueInTrial.text");
                        btRenewNow.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.ClickToRenew.text");
                        // The renew button shows in both cases; the extra renew-and-save label is
                        // hidden only when RenewAndSave is false.
                        if (GlobalPrefs.RenewAndSave)
                        {
                            btRenewNow.Visible = true;
                        }
                        else
                        {
                            lblRnwAndSave.Visible = false;
                            btRenewNow.Visible = true;
                        }
                        lbTask2.Visible = false;
                        picTask2.Visible = false;
                        lblUpdateCheck.Visible = false;
                        return;
                    }

                    // Invalid code: the text is shown in clear and becomes editable so the user
                    // can correct it.
                    if (mainSupdate == MainLoginStatus.AccessCodeInvalid)
                    {
                        txtAccessCode.PasswordChar = '\0';
                        txtAccessCode.ReadOnly = false;
                        btDemo.Visible = true;
                        btQuit.Visible = true;
                        btQuit.Enabled = true;
                        btLogIn.Enabled = true;
                        sbContOffLine.Visible = false;
                        btContinue.Visible = false;
                        return;
                    }

                    // SubTaskFail, for example a declined transfer or an unhandled server status,
                    // gets the same retry layout as an invalid code.
                    if (mainSupdate == MainLoginStatus.SubTaskFail)
                    {
                        txtAccessCode.PasswordChar = '\0';
                        txtAccessCode.ReadOnly = false;
                        btDemo.Visible = true;
                        btQuit.Visible = true;
                        btQuit.Enabled = true;
                        btLogIn.Enabled = true;
                        sbContOffLine.Visible = false;
                        btContinue.Visible = false;
                        return;
                    }

                    // The remaining results are RegistrationFail, ServerFail and QuitCommandRx;
                    // only the first two get the retry layout with Continue.
                    sbContOffLine.Visible = false;
                    btDemo.Visible = true;
                    sbProxy.Visible = true;
                    if (mainSupdate == MainLoginStatus.RegistrationFail || mainSupdate == MainLoginStatus.ServerFail)
                    {
                        txtAccessCode.PasswordChar = '\0';
                        txtAccessCode.ReadOnly = false;
                        label2.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.label2_EnterCode.text");
                        btLogIn.Enabled = true;
                        btQuit.Enabled = true;
                        btContinue.Visible = true;
                        return;
                    }
                }
            }
        }

        private void btQuit_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btContinue_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void sbContOffLine_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Starts trial mode: it reports the trial start to the server with usage preferences,
        /// marks the request as trial and closes with OK, whatever the server answers.
        /// </summary>
        private void btDemo_Click(object sender, System.EventArgs e)
        {
            UpdateEngine ue = new UpdateEngine();

            this.groupControl1.Visible = true;
            this.btDemo.Enabled = false;
            this.btQuit.Enabled = false;
            this.btLogIn.Enabled = false;
            this.sbProxy.Visible = false;
            this.sbContOffLine.Visible = false;
            this.btContinue.Visible = false;

            BigBoss.RegFlagsToDemo();

            lblUpdateCheck.Text = LiveUpdate_Ressource.getStringValue("frmAccessCode.CheckingForUpdates.text");
            Application.DoEvents();
            // Builds a comma-separated report; for example, "n-a,0,0,False,False,False" when none
            // of the machine or tutorial preferences is set.
            String useTut = UtilsPref.getUserPref("TutBasic", false).ToString() + "," + UtilsPref.getUserPref("TutEditMode", false).ToString() + "," + UtilsPref.getUserPref("TutPractMode", false).ToString();
            String extraLogInInfo = UtilsPref.getMachinePref("progSubSport", "n-a").ToString() + "," + UtilsPref.getMachinePref("NumOfStart", 0).ToString() + "," +
                UtilsPref.getMachinePref("impress", 0).ToString() + "," + useTut;

            ue.LogInTrial(extraLogInInfo, InstallCode + "-" + QuabelixVersion.InstallCodeVersion, regCode,
                QuabelixVersion.progVersionNum.ToString("0.00", culUS) + "-" + QuabelixVersion.progSubVersionNum.ToString());

            // Trial mode never changes the registration, so the caller does not need to reload it.
            RegistrationChanged = false;

            DemoModeRequest = true;
            BigBoss.RegFlagsToDemo();

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Opens the proxy settings dialog modally so the next login can use them.
        /// </summary>
        private void sbProxy_Click(object sender, EventArgs e)
        {
            frmProxy fr = new frmProxy();
            fr.ShowDialog();
        }

        private void txtAccessCode_Enter(object sender, EventArgs e)
        {
            if(txtAccessCode_FirstTime)
            {
                txtAccessCode.Text = "";
                txtAccessCode_FirstTime = false;
            }
        }

        /// <summary>
        /// Log In is enabled only for codes longer than five characters; for example, "ABC123" (six
        /// characters) enables it and "ABC12" does not.
        /// </summary>
        private void txtAccessCode_TextChanged(object sender, EventArgs e)
        {
            if (txtAccessCode.Text.Length > 5)
            {
                btLogIn.Enabled = true;
            }
            else
            {
                btLogIn.Enabled = false;
            }
            // Any edit clears the previous attempt's status lines.
            resetMessages();
        }

        /// <summary>
        /// Ignore tells the caller to open the defaults instead of continuing.
        /// </summary>
        private void sbChgDefaults_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Ignore;
            Close();
        }

        /// <summary>
        /// Opens the renewal page in the default browser with the stored access code in the query
        /// string, for French or English only. The flag makes the next activation log in again.
        /// </summary>
        private void btRenewNow_Click(object sender, EventArgs e)
        {
            returningFromRenewWebPage = true;
            if (QuabelixVersion.progLanguage == "fr")
            {//open web browser to the renewal page
                Process.Start("https://vendor.example/fr/Purchase_Renew?AccCode=" + GlobalPrefs.AccessCode);
            }
            else if (QuabelixVersion.progLanguage == "en")
            {
                Process.Start("https://vendor.example/en/Purchase_Renew?AccCode=" + GlobalPrefs.AccessCode);
            }
        }

        /// <summary>
        /// Called by the Activated handler after the first pass; it re-runs the login only once
        /// after a renew click, then clears the flag.
        /// </summary>
        private void frmAccessCode_Activated()
        {
            if (returningFromRenewWebPage)
            {
                returningFromRenewWebPage = false;
                btLogIn_Click(null, null);
            }
        }
        #endregion

        #region Public Accessor

        /// <summary>
        /// Did the registration info changed?
        /// </summary>
        public bool RegistrationChanged
        {
            get { return _RegistrationChanged; }
            set { _RegistrationChanged = value; }
        }

        /// <summary>
        /// Set by CheckUpdate when the server reports an update, whether or not the user chose to
        /// install it.
        /// </summary>
        public bool UpdateAvailable
        {
            get { return _UpdateAvailable; }
            set { _UpdateAvailable = value; }
        }

        /// <summary>
        /// Same storage as _ServerMessage; MainLiveUpdate shows a non-empty value to the user.
        /// </summary>
        public String MessageAvailable
        {
            get { return _ServerMessage; }
            set { _ServerMessage = value; }
        }

        #endregion

        /// <summary>
        /// Status shown on the login line by setLoginStatus; SubTaskFail has no case there, so
        /// passing it would leave the line blank.
        /// </summary>
        private enum LiveUpdateLoginStatus
        {
            Success = 0,
            UpdateReg,
            UpdateRegFail,
            ConnectionFail,
            AccessCodeInvalid,
            AccessCodeExpired,
            SubTaskFail,
            ServerFail
        }

        /// <summary>
        /// Registration outcome shown on the second task line by setRegistrationStatus.
        /// </summary>
        private enum LiveUpdateRegistrationStatus
        {
            Valid = 0,
            Invalid,
            ConnectionFail,
            ServerFail,
            Cancelled
        }

        /// <summary>
        /// Transfer outcome shown on the second task line by setTransfertStatus.
        /// </summary>
        private enum LiveUpdateTransfertStatus
        {
            Valid = 0,
            Invalid,
            Skip,
            Locked,
            ConnectionFail,
            ServerFail
        }

        /// <summary>
        /// Overall login result returned by MainLiveUpdate; btLogIn_Click chooses the button layout
        /// and whether to close from it.
        /// </summary>
        private enum MainLoginStatus
        {
            Success = 0,
            SuccessWithWarning,
            ConnectionFail,
            SubTaskFail,
            RegistrationFail,
            ServerFail,
            AccessCodeExpired,
            AccessCodeInvalid,
            QuitCommandRx
        }
    }
}
