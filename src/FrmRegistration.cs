/*
 * Shows a registration dialog that collects name, address, phone, e-mail and a newsletter choice,
 * checks the input, and hands back a filled structReg. A caller may pass earlier values through
 * the constructor. The Load handler first binds the province, newsletter, language and country
 * combos to lists of dataWithID pairs, then copies those values into the controls. Send runs
 * btSend_Click, which checks the required fields and the e-mail format; setResult then rebuilds
 * info from the controls and the form closes with DialogResult.OK. The caller reads the outcome
 * through getResult after the dialog closes, and after Cancel info is left as it came in.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuabeLix.LiveUpdate
{
	public class FrmRegistration : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Button btSend;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.TextBox txtAddress;
		private System.Windows.Forms.TextBox txtCity;
		private System.Windows.Forms.TextBox txtZip;
		private System.Windows.Forms.TextBox txtPhone;
		private System.Windows.Forms.TextBox txtEmail;
		private System.Windows.Forms.ComboBox cmbProvince;
		private System.Windows.Forms.ComboBox cmbCountry;
		/// <summary>
		/// Registration record shared by the constructor, the Load prefill, setResult and
		/// getResult. It holds the defaults given to the constructor until Send succeeds, then the
		/// values built by setResult.
		/// </summary>
		private structReg info;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.ComboBox cmbLangue;
		private System.Windows.Forms.ComboBox cmbNewsletter;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The defaults are only stored here. FrmRegistration_Load applies them later, after the
		/// combo lists exist. TopMost keeps the dialog above other windows.
		/// </summary>
		public FrmRegistration(structReg defInfo)
		{
			info=defInfo;			
			InitializeComponent();
			TopMost=true;
		}
		/// <summary>
		/// Sets no defaults because info is not assigned. FrmRegistration_Load prefills the
		/// controls only when info.Name is not null.
		/// </summary>
		public FrmRegistration()
		{
			InitializeComponent();
			TopMost=true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit Dispose (disposing true), not from
			// a finalizer. base.Dispose then releases the form itself.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmRegistration));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.txtAddress = new System.Windows.Forms.TextBox();
			this.txtCity = new System.Windows.Forms.TextBox();
			this.txtZip = new System.Windows.Forms.TextBox();
			this.txtPhone = new System.Windows.Forms.TextBox();
			this.txtEmail = new System.Windows.Forms.TextBox();
			this.cmbProvince = new System.Windows.Forms.ComboBox();
			this.cmbCountry = new System.Windows.Forms.ComboBox();
			this.btSend = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.cmbLangue = new System.Windows.Forms.ComboBox();
			this.label9 = new System.Windows.Forms.Label();
			this.cmbNewsletter = new System.Windows.Forms.ComboBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label5
			// 
			this.label5.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label6
			// 
			this.label6.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label7
			// 
			this.label7.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label8
			// 
			this.label8.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// txtName
			// 
			resources.ApplyResources(this.txtName, "txtName");
			this.txtName.Name = "txtName";
			// 
			// txtAddress
			// 
			resources.ApplyResources(this.txtAddress, "txtAddress");
			this.txtAddress.Name = "txtAddress";
			// 
			// txtCity
			// 
			resources.ApplyResources(this.txtCity, "txtCity");
			this.txtCity.Name = "txtCity";
			// 
			// txtZip
			// 
			resources.ApplyResources(this.txtZip, "txtZip");
			this.txtZip.Name = "txtZip";
			// 
			// txtPhone
			// 
			resources.ApplyResources(this.txtPhone, "txtPhone");
			this.txtPhone.Name = "txtPhone";
			// 
			// txtEmail
			// 
			resources.ApplyResources(this.txtEmail, "txtEmail");
			this.txtEmail.Name = "txtEmail";
			// 
			// cmbProvince
			// 
			this.cmbProvince.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cmbProvince, "cmbProvince");
			this.cmbProvince.Name = "cmbProvince";
			this.cmbProvince.Click += new System.EventHandler(this.cmbProvince_Click);
			// 
			// cmbCountry
			// 
			this.cmbCountry.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cmbCountry, "cmbCountry");
			this.cmbCountry.Name = "cmbCountry";
			this.cmbCountry.Click += new System.EventHandler(this.cmbCountry_Click);
			// 
			// btSend
			// 
			resources.ApplyResources(this.btSend, "btSend");
			this.btSend.Name = "btSend";
			this.btSend.Click += new System.EventHandler(this.btSend_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btCancel, "btCancel");
			this.btCancel.Name = "btCancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// cmbLangue
			// 
			this.cmbLangue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cmbLangue, "cmbLangue");
			this.cmbLangue.Items.AddRange(new object[] {
															resources.GetString("cmbLangue.Items"),
															resources.GetString("cmbLangue.Items1")});
			this.cmbLangue.Name = "cmbLangue";
			// 
			// label9
			// 
			this.label9.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// cmbNewsletter
			// 
			this.cmbNewsletter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cmbNewsletter, "cmbNewsletter");
			this.cmbNewsletter.Items.AddRange(new object[] {
															   resources.GetString("cmbNewsletter.Items"),
															   resources.GetString("cmbNewsletter.Items1")});
			this.cmbNewsletter.Name = "cmbNewsletter";
			// 
			// label10
			// 
			this.label10.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// label12
			// 
			this.label12.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label12, "label12");
			this.label12.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.label12.Name = "label12";
			// 
			// label13
			// 
			this.label13.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label13, "label13");
			this.label13.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.label13.Name = "label13";
			// 
			// label15
			// 
			this.label15.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label15, "label15");
			this.label15.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.label15.Name = "label15";
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.ForeColor = System.Drawing.Color.Black;
			this.label14.Name = "label14";
			// 
			// label16
			// 
			this.label16.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label16, "label16");
			this.label16.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.label16.Name = "label16";
			// 
			// label17
			// 
			this.label17.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.label17, "label17");
			this.label17.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.label17.Name = "label17";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btCancel;
			this.Controls.Add(this.label17);
			this.Controls.Add(this.label16);
			this.Controls.Add(this.label15);
			this.Controls.Add(this.label14);
			this.Controls.Add(this.label13);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.cmbNewsletter);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.cmbLangue);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btSend);
			this.Controls.Add(this.cmbCountry);
			this.Controls.Add(this.cmbProvince);
			this.Controls.Add(this.txtEmail);
			this.Controls.Add(this.txtPhone);
			this.Controls.Add(this.txtZip);
			this.Controls.Add(this.txtCity);
			this.Controls.Add(this.txtAddress);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.Name = "FrmRegistration";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.FrmRegistration_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Fills all four combos and then applies any defaults. Each list is bound through
		/// DataSource, with DisplayMember "Text" shown to the user and ValueMember "ID" returned by
		/// SelectedValue. Each combo starts at index 0. The prefill has to come last, since
		/// SelectedValue can only match an ID that is already in a bound list.
		/// </summary>
		private void FrmRegistration_Load(object sender, System.EventArgs e)
		{
			// After two leading entries, the province list mixes Canadian provinces and
			// territories with US states, Washington D.C. and Puerto Rico, all sorted by their
			// two-letter code. The blank "00" sits at index 0 and "11" at index 1, as btSend_Click
			// expects.
			ArrayList al=new ArrayList();
			al.Add(new dataWithID("00","  "));
			al.Add(new dataWithID("11","none/aucun"));
			al.Add(new dataWithID("AB","Alberta"));
			al.Add(new dataWithID("AK","Alaska"));
			al.Add(new dataWithID("AL","Alabama"));
			al.Add(new dataWithID("AR","Arkansas"));
			al.Add(new dataWithID("AZ","Arizona"));
			al.Add(new dataWithID("BC","British Columbia"));
			al.Add(new dataWithID("CA","California"));
			al.Add(new dataWithID("CO","Colorado"));
			al.Add(new dataWithID("CT","Connecticut"));
			al.Add(new dataWithID("DC","Washington D.C."));
			al.Add(new dataWithID("DE","Delaware"));
			al.Add(new dataWithID("FL","Florida"));
			al.Add(new dataWithID("GA","Georgia"));
			al.Add(new dataWithID("HI","Hawaii"));
			al.Add(new dataWithID("IA","Iowa"));
			al.Add(new dataWithID("ID","Idaho"));
			al.Add(new dataWithID("IL","Illinois"));
			al.Add(new dataWithID("IN","Indiana"));
			al.Add(new dataWithID("KS","Kansas"));
			al.Add(new dataWithID("KY","Kentucky"));
			al.Add(new dataWithID("LA","Louisiana"));
			al.Add(new dataWithID("MA","Massachusetts"));
			al.Add(new dataWithID("MB","Manitoba"));
			al.Add(new dataWithID("MD","Maryland"));
			al.Add(new dataWithID("ME","Maine"));
			al.Add(new dataWithID("MI","Michigan"));
			al.Add(new dataWithID("MN","Minnesota"));
			al.Add(new dataWithID("MO","Missouri"));
			al.Add(new dataWithID("MS","Mississippi"));
			al.Add(new dataWithID("MT","Montana"));
			al.Add(new dataWithID("NB","New Brunswick"));
			al.Add(new dataWithID("NC","North Carolina"));
			al.Add(new dataWithID("ND","North Dakota"));
			al.Add(new dataWithID("NE","Nebraska"));
			al.Add(new dataWithID("NH","New Hampshire"));
			al.Add(new dataWithID("NJ","New Jersey"));
			al.Add(new dataWithID("NL","Newfoundland"));
			al.Add(new dataWithID("NM","New Mexico"));
			al.Add(new dataWithID("NS","Nova Scotia"));
			al.Add(new dataWithID("NT","Northwest Territories"));
			al.Add(new dataWithID("NU","Nunavut"));
			al.Add(new dataWithID("NV","Nevada"));
			al.Add(new dataWithID("NY","New York"));
			al.Add(new dataWithID("OH","Ohio"));
			al.Add(new dataWithID("OK","Oklahoma"));
			al.Add(new dataWithID("ON","Ontario"));
			al.Add(new dataWithID("OR","Oregon"));
			al.Add(new dataWithID("PA","Pennsylvania"));
			al.Add(new dataWithID("PE","Prince Edward Island"));
			al.Add(new dataWithID("PR","Puerto Rico"));
			al.Add(new dataWithID("QC","Quebec"));
			al.Add(new dataWithID("RI","Rhode Island"));
			al.Add(new dataWithID("SC","South Carolina"));
			al.Add(new dataWithID("SD","South Dakota"));
			al.Add(new dataWithID("SK","Saskatchewan"));
			al.Add(new dataWithID("TN","Tennessee"));
			al.Add(new dataWithID("TX","Texas"));
			al.Add(new dataWithID("UT","Utah"));
			al.Add(new dataWithID("VA","Virginia"));
			al.Add(new dataWithID("VT","Vermont"));
			al.Add(new dataWithID("WA","Washington"));
			al.Add(new dataWithID("WI","Wisconsin"));
			al.Add(new dataWithID("WV","West Virginia"));
			al.Add(new dataWithID("WY","Wyoming"));
			al.Add(new dataWithID("YT","Yukon"));

			// The steps run in this order: DataSource, then the member names, then SelectedIndex.
			// Setting SelectedIndex to 0 before binding would fail, because the combo would have
			// no items at that point.
			cmbProvince.DataSource=al;
			cmbProvince.DisplayMember="Text";
			cmbProvince.ValueMember="ID";
			cmbProvince.SelectedIndex=0;

			//------
			al=new ArrayList();
			// Each combo gets a new ArrayList because a bound combo keeps the list it was given.
			// Reusing one list would make two combos share the same items.
			al.Add(new dataWithID("0","Yes"));
			al.Add(new dataWithID("1","No"));
			cmbNewsletter.DataSource=al;
			cmbNewsletter.DisplayMember="Text";
			cmbNewsletter.ValueMember="ID";
			// This combo is bound and defaults to "Yes"; setResult reads its ID into Newsletter.
			cmbNewsletter.SelectedIndex=0;

			//-----
			al=new ArrayList();
			// The IDs "0" for French and "1" for English use the same numbering as Langue.
			// setResult fills Langue from QuabelixVersion.progLanguage, and this form does not
			// read this combo's selection.
			al.Add(new dataWithID("0","French"));
			al.Add(new dataWithID("1","English"));
			cmbLangue.DataSource=al;
			cmbLangue.DisplayMember="Text";
			cmbLangue.ValueMember="ID";
			cmbLangue.SelectedIndex=0;

			//-------
			
			al=new ArrayList();
			// The country list puts the blank "00" first, then Canada and United States at indices
			// 1 and 2 so they head the list. Both of those IDs appear again in the alphabetical
			// run, and "*Other*" with ID "11" comes last. A preset Country of "CA" or "US"
			// therefore matches a row showing that same country, whichever of the two rows is
			// picked.
			al.Add(new dataWithID("00","  "));
			al.Add(new dataWithID("CA", "Canada"));
			al.Add(new dataWithID("US", "United States"));
			al.Add(new dataWithID("AL", "Albania"));
			al.Add(new dataWithID("DZ", "Algeria"));
			al.Add(new dataWithID("AS", "American samoa"));
			al.Add(new dataWithID("AD", "Andorra"));
			al.Add(new dataWithID("AO", "Angola"));
			al.Add(new dataWithID("AI", "Anguilla"));
			al.Add(new dataWithID("AQ", "Antarctica"));
			al.Add(new dataWithID("AG", "Antigua and barbuda"));
			al.Add(new dataWithID("AR", "Argentina"));
			al.Add(new dataWithID("AM", "Armenia"));
			al.Add(new dataWithID("AW", "Aruba"));
			al.Add(new dataWithID("AU", "Australia"));
			al.Add(new dataWithID("AT", "Austria"));
			al.Add(new dataWithID("AZ", "Azerbaijan"));
			al.Add(new dataWithID("BS", "Bahamas"));
			al.Add(new dataWithID("BH", "Bahrain"));
			al.Add(new dataWithID("BD", "Bangladesh"));
			al.Add(new dataWithID("BB", "Barbados"));
			al.Add(new dataWithID("BY", "Belarus"));
			al.Add(new dataWithID("BE", "Belgium"));
			al.Add(new dataWithID("BZ", "Belize"));
			al.Add(new dataWithID("BJ", "Benin"));
			al.Add(new dataWithID("BM", "Bermuda"));
			al.Add(new dataWithID("BT", "Bhutan"));
			al.Add(new dataWithID("BO", "Bolivia"));
			al.Add(new dataWithID("BA", "Bosnia and Herzegovina"));
			al.Add(new dataWithID("BW", "Botswana"));
			al.Add(new dataWithID("BV", "Bouvet island"));
			al.Add(new dataWithID("BR", "Brazil"));
			al.Add(new dataWithID("IO", "British indian ocean territory"));
			al.Add(new dataWithID("BN", "Brunei darussalam"));
			al.Add(new dataWithID("BG", "Bulgaria"));
			al.Add(new dataWithID("BF", "Burkina faso"));
			al.Add(new dataWithID("BI", "Burundi"));
			al.Add(new dataWithID("KH", "Cambodia"));
			al.Add(new dataWithID("CM", "Cameroon"));
			al.Add(new dataWithID("CA", "Canada"));
			al.Add(new dataWithID("CV", "Cape verde"));
			al.Add(new dataWithID("KY", "Cayman islands"));
			al.Add(new dataWithID("CF", "central african republic"));
			al.Add(new dataWithID("TD", "chad"));
			al.Add(new dataWithID("CL", "chile"));
			al.Add(new dataWithID("CN", "china"));
			al.Add(new dataWithID("CX", "christmas island"));
			al.Add(new dataWithID("CC", "cocos (keeling) islands"));
			al.Add(new dataWithID("CO", "colombia"));
			al.Add(new dataWithID("KM", "comoros"));
			al.Add(new dataWithID("CG", "congo"));
			al.Add(new dataWithID("CD", "congo, the democratic republic of the"));
			al.Add(new dataWithID("CK", "cook islands"));
			al.Add(new dataWithID("CR", "costa rica"));
			al.Add(new dataWithID("CI", "cote d" + "'" + "ivoire"));
			al.Add(new dataWithID("HR", "croatia"));
			al.Add(new dataWithID("CU", "cuba"));
			al.Add(new dataWithID("CY", "cyprus"));
			al.Add(new dataWithID("CZ", "czech republic"));
			al.Add(new dataWithID("DK", "denmark"));
			al.Add(new dataWithID("DJ", "djibouti"));
			al.Add(new dataWithID("DM", "dominica"));
			al.Add(new dataWithID("DO", "dominican republic"));
			al.Add(new dataWithID("EC", "ecuador"));
			al.Add(new dataWithID("EG", "egypt"));
			al.Add(new dataWithID("SV", "el salvador"));
			al.Add(new dataWithID("GQ", "equatorial guinea"));
			al.Add(new dataWithID("ER", "eritrea"));
			al.Add(new dataWithID("EE", "estonia"));
			al.Add(new dataWithID("ET", "ethiopia"));
			al.Add(new dataWithID("FK", "falkland islands (malvinas)"));
			al.Add(new dataWithID("FO", "faroe islands"));
			al.Add(new dataWithID("FJ", "fiji"));
			al.Add(new dataWithID("FI", "finland"));
			al.Add(new dataWithID("FR", "france"));
			al.Add(new dataWithID("GF", "french guiana"));
			al.Add(new dataWithID("PF", "french polynesia"));
			al.Add(new dataWithID("TF", "french southern territories"));
			al.Add(new dataWithID("GA", "gabon"));
			al.Add(new dataWithID("GM", "gambia"));
			al.Add(new dataWithID("GE", "georgia"));
			al.Add(new dataWithID("DE", "germany"));
			al.Add(new dataWithID("GH", "ghana"));
			al.Add(new dataWithID("GI", "gibraltar"));
			al.Add(new dataWithID("GR", "greece"));
			al.Add(new dataWithID("GL", "greenland"));
			al.Add(new dataWithID("GD", "grenada"));
			al.Add(new dataWithID("GP", "guadeloupe"));
			al.Add(new dataWithID("GU", "guam"));
			al.Add(new dataWithID("GT", "guatemala"));
			al.Add(new dataWithID("GN", "guinea"));
			al.Add(new dataWithID("GW", "guinea-bissau"));
			al.Add(new dataWithID("GY", "guyana"));
			al.Add(new dataWithID("HT", "haiti"));
			al.Add(new dataWithID("HM", "heard island and mcdonald islands"));
			al.Add(new dataWithID("VA", "holy see (vatican city state)"));
			al.Add(new dataWithID("HN", "honduras"));
			al.Add(new dataWithID("HK", "hong kong"));
			al.Add(new dataWithID("HU", "hungary"));
			al.Add(new dataWithID("IS", "iceland"));
			al.Add(new dataWithID("IN", "india"));
			al.Add(new dataWithID("ID", "indonesia"));
			al.Add(new dataWithID("IR", "iran, islamic republic of"));
			al.Add(new dataWithID("IQ", "iraq"));
			al.Add(new dataWithID("IE", "ireland"));
			al.Add(new dataWithID("IL", "israel"));
			al.Add(new dataWithID("IT", "italy"));
			al.Add(new dataWithID("JM", "jamaica"));
			al.Add(new dataWithID("JP", "japan"));
			al.Add(new dataWithID("JO", "jordan"));
			al.Add(new dataWithID("KZ", "kazakhstan"));
			al.Add(new dataWithID("KE", "kenya"));
			al.Add(new dataWithID("KI", "kiribati"));
			al.Add(new dataWithID("KP", "korea, democratic people" + "'" + "s republic of"));
			al.Add(new dataWithID("KR", "korea, republic of"));
			al.Add(new dataWithID("KW", "kuwait"));
			al.Add(new dataWithID("KG", "kyrgyzstan"));
			al.Add(new dataWithID("LA", "lao people" + "'" + "s democratic republic"));
			al.Add(new dataWithID("LV", "latvia"));
			al.Add(new dataWithID("LB", "lebanon"));
			al.Add(new dataWithID("LS", "lesotho"));
			al.Add(new dataWithID("LR", "liberia"));
			al.Add(new dataWithID("LY", "libyan arab jamahiriya"));
			al.Add(new dataWithID("LI", "liechtenstein"));
			al.Add(new dataWithID("LT", "lithuania"));
			al.Add(new dataWithID("LU", "luxembourg"));
			al.Add(new dataWithID("MO", "macao"));
			al.Add(new dataWithID("MK", "macedonia, the former yugoslav republic of"));
			al.Add(new dataWithID("MG", "madagascar"));
			al.Add(new dataWithID("MW", "malawi"));
			al.Add(new dataWithID("MY", "malaysia"));
			al.Add(new dataWithID("MV", "maldives"));
			al.Add(new dataWithID("ML", "mali"));
			al.Add(new dataWithID("MT", "malta"));
			al.Add(new dataWithID("MH", "marshall islands"));
			al.Add(new dataWithID("MQ", "martinique"));
			al.Add(new dataWithID("MR", "mauritania"));
			al.Add(new dataWithID("MU", "mauritius"));
			al.Add(new dataWithID("YT", "mayotte"));
			al.Add(new dataWithID("MX", "mexico"));
			al.Add(new dataWithID("FM", "micronesia, federated states of"));
			al.Add(new dataWithID("MD", "moldova, republic of"));
			al.Add(new dataWithID("MC", "monaco"));
			al.Add(new dataWithID("MN", "mongolia"));
			al.Add(new dataWithID("MS", "montserrat"));
			al.Add(new dataWithID("MA", "morocco"));
			al.Add(new dataWithID("MZ", "mozambique"));
			al.Add(new dataWithID("MM", "myanmar"));
			al.Add(new dataWithID("00", "n\u0007"));
			al.Add(new dataWithID("NA", "namibia"));
			al.Add(new dataWithID("NR", "nauru"));
			al.Add(new dataWithID("NP", "nepal"));
			al.Add(new dataWithID("NL", "netherlands"));
			al.Add(new dataWithID("AN", "netherlands antilles"));
			al.Add(new dataWithID("NC", "new caledonia"));
			al.Add(new dataWithID("NZ", "new zealand"));
			al.Add(new dataWithID("NI", "nicaragua"));
			al.Add(new dataWithID("NE", "niger"));
			al.Add(new dataWithID("NG", "nigeria"));
			al.Add(new dataWithID("NU", "niue"));
			al.Add(new dataWithID("NF", "norfolk island"));
			al.Add(new dataWithID("MP", "northern mariana islands"));
			al.Add(new dataWithID("NO", "norway"));
			al.Add(new dataWithID("OM", "oman"));
			al.Add(new dataWithID("PK", "pakistan"));
			al.Add(new dataWithID("PW", "palau"));
			al.Add(new dataWithID("PS", "palestinian territory, occupied"));
			al.Add(new dataWithID("PA", "panama"));
			al.Add(new dataWithID("PG", "papua new guinea"));
			al.Add(new dataWithID("PY", "paraguay"));
			al.Add(new dataWithID("PE", "peru"));
			al.Add(new dataWithID("PH", "philippines"));
			al.Add(new dataWithID("PN", "pitcairn"));
			al.Add(new dataWithID("PL", "poland"));
			al.Add(new dataWithID("PT", "portugal"));
			al.Add(new dataWithID("PR", "puerto rico"));
			al.Add(new dataWithID("QA", "qatar"));
			al.Add(new dataWithID("RE", "reunion"));
			al.Add(new dataWithID("RO", "romania"));
			al.Add(new dataWithID("RU", "russian federation"));
			al.Add(new dataWithID("RW", "rwanda"));
			al.Add(new dataWithID("SH", "saint helena"));
			al.Add(new dataWithID("KN", "saint kitts and nevis"));
			al.Add(new dataWithID("LC", "saint lucia"));
			al.Add(new dataWithID("PM", "saint pierre and miquelon"));
			al.Add(new dataWithID("VC", "saint vincent and the grenadines"));
			al.Add(new dataWithID("WS", "samoa"));
			al.Add(new dataWithID("SM", "san marino"));
			al.Add(new dataWithID("ST", "sao tome and principe"));
			al.Add(new dataWithID("SA", "saudi arabia"));
			al.Add(new dataWithID("SN", "senegal"));
			al.Add(new dataWithID("CS", "serbia and montenegro"));
			al.Add(new dataWithID("SC", "seychelles"));
			al.Add(new dataWithID("SL", "sierra leone"));
			al.Add(new dataWithID("SG", "singapore"));
			al.Add(new dataWithID("SK", "slovakia"));
			al.Add(new dataWithID("SI", "slovenia"));
			al.Add(new dataWithID("SB", "solomon islands"));
			al.Add(new dataWithID("SO", "somalia"));
			al.Add(new dataWithID("ZA", "south africa"));
			al.Add(new dataWithID("GS", "south georgia and the south sandwich islands"));
			al.Add(new dataWithID("ES", "spain"));
			al.Add(new dataWithID("LK", "sri lanka"));
			al.Add(new dataWithID("SD", "sudan"));
			al.Add(new dataWithID("SR", "suriname"));
			al.Add(new dataWithID("SJ", "svalbard and jan mayen"));
			al.Add(new dataWithID("SZ", "swaziland"));
			al.Add(new dataWithID("SE", "sweden"));
			al.Add(new dataWithID("CH", "switzerland"));
			al.Add(new dataWithID("SY", "syrian arab republic"));
			al.Add(new dataWithID("TW", "taiwan, province of china"));
			al.Add(new dataWithID("TJ", "tajikistan"));
			al.Add(new dataWithID("TZ", "tanzania, united republic of"));
			al.Add(new dataWithID("TH", "thailand"));
			al.Add(new dataWithID("TL", "timor-leste"));
			al.Add(new dataWithID("TG", "togo"));
			al.Add(new dataWithID("TK", "tokelau"));
			al.Add(new dataWithID("TO", "tonga"));
			al.Add(new dataWithID("TT", "trinidad and tobago"));
			al.Add(new dataWithID("TN", "tunisia"));
			al.Add(new dataWithID("TR", "turkey"));
			al.Add(new dataWithID("TM", "turkmenistan"));
			al.Add(new dataWithID("TC", "turks and caicos islands"));
			al.Add(new dataWithID("TV", "tuvalu"));
			al.Add(new dataWithID("UG", "uganda"));
			al.Add(new dataWithID("UA", "ukraine"));
			al.Add(new dataWithID("AE", "united arab emirates"));
			al.Add(new dataWithID("GB", "united kingdom"));
			al.Add(new dataWithID("US", "united states"));
			al.Add(new dataWithID("UM", "united states minor outlying islands"));
			al.Add(new dataWithID("UY", "uruguay"));
			al.Add(new dataWithID("UZ", "uzbekistan"));
			al.Add(new dataWithID("VU", "vanuatu"));
			al.Add(new dataWithID("VE", "venezuela"));
			al.Add(new dataWithID("VN", "vietnam"));
			al.Add(new dataWithID("VG", "virgin islands, british"));
			al.Add(new dataWithID("VI", "virgin islands, u.s."));
			al.Add(new dataWithID("WF", "wallis and futuna"));
			al.Add(new dataWithID("EH", "western sahara"));
			al.Add(new dataWithID("YE", "yemen"));
			al.Add(new dataWithID("ZM", "zambia"));
			al.Add(new dataWithID("ZW", "zimbabwe"));
			al.Add(new dataWithID("11","*Other*"));

			cmbCountry .DataSource=al;
			cmbCountry.DisplayMember="Text";
			cmbCountry.ValueMember="ID";
			// Starting on the blank entry means Send refuses the form until the user picks a
			// country.
			cmbCountry.SelectedIndex=0;
			
			

			// A non-null info.Name is the only sign that defaults were given. The other fields are
			// copied without their own null checks. Combos are set by ID rather than by index, so
			// Province and Country must hold codes from the lists above, such as "QC" or "CA".
			if (info.Name!=null)
			{
				txtName.Text=info.Name;
				txtAddress.Text=info.Address;
				txtCity.Text=info.City;
				cmbProvince.SelectedValue=info.Province;
				txtZip.Text=info.Zip;
				cmbCountry.SelectedValue=info.Country;
				txtPhone.Text=info.Phone;
				txtEmail.Text=info.Email;
				// Newsletter is an integer, so it is turned into text to match the string IDs. For
				// example, 1 becomes "1" and the combo shows "No", while 0 becomes "0" and shows
				// "Yes".
				cmbNewsletter.SelectedValue=info.Newsletter.ToString();
			}
		}

		/// <summary>
		/// Validation runs first, then the e-mail format check. Only when both pass is info
		/// replaced and the dialog closed with OK. On either failure, a localized message from
		/// LiveUpdate_Ressource is shown, and the form stays open with the user's input intact.
		/// </summary>
		private void btSend_Click(object sender, System.EventArgs e)
		{
			// Index 0 of both the country and province lists is the blank "00" placeholder, so an
			// index below 1 means nothing was chosen; a country whose ID is "00" is no choice either,
			// wherever it stands in the list. The province is required even outside North
			// America, which is why the list offers the "11" none entry at index 1. Likewise,
			// "*Other*" in the country list counts as a choice. Names must be at least 2
			// characters after trimming. This length check only screens out empty or one-character
			// e-mail text before the real format check.
			if (cmbCountry.SelectedIndex<1 || (string)cmbCountry.SelectedValue=="00" || txtEmail.Text.Trim().Length<=1 || txtName.Text.Trim().Length<2 || cmbProvince.SelectedIndex<1)
			{
				MessageBox.Show(LiveUpdate_Ressource.getStringValue("frmRegistration.NotFilled.text"),"",MessageBoxButtons.OK,MessageBoxIcon.Stop);
				return;
			}
			// EmailAddress.IsValid decides the format from the trimmed text, while setResult later
			// stores txtEmail.Text as typed.
			EmailAddress em=new EmailAddress(txtEmail.Text.Trim());
			if (em.IsValid)
			{
				// setResult has to run before the dialog closes so that getResult returns the new
				// values. The OK result is how the caller tells this case apart from Cancel.
				setResult();
				DialogResult=DialogResult.OK;
				this.Close();
			}else
			{
				MessageBox.Show(LiveUpdate_Ressource.getStringValue("frmRegistration.InvalidEmail.text"),"",MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
		}

		/// <summary>
		/// Cancel leaves info untouched, so getResult then returns the constructor's defaults. Esc
		/// reaches the same path, because btCancel is the form's CancelButton.
		/// </summary>
		private void btCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult=DialogResult.Cancel;
			this.Close();
		}
		/// <summary>
		/// The caller should read this after ShowDialog returns. Before a successful Send, it is
		/// whatever the constructor stored.
		/// </summary>
		public structReg getResult()
		{
			return info;
		}
		/// <summary>
		/// Builds a new record instead of editing the old one, so every field is replaced,
		/// including any the form does not show. btSend_Click calls this only after the province
		/// and country indexes are both at least 1, so their SelectedValue refers to a bound item.
		/// Text fields are copied as typed, without the trimming the checks use. Newsletter comes
		/// from the bound ID: "0" converts to 0 and "1" to 1.
		/// </summary>
		private void setResult()
		{
			info=new structReg();
			info.Address=txtAddress.Text;
			info.City=txtCity.Text;
			info.Country=cmbCountry.SelectedValue.ToString();
			info.Email=txtEmail.Text;
			info.Name=txtName.Text;
			info.Phone=txtPhone.Text;
			info.Province=cmbProvince.SelectedValue.ToString();
			info.Zip=txtZip.Text;
			info.Newsletter=Convert.ToInt32(cmbNewsletter.SelectedValue);
			// The language number comes from the program's language setting, not from the form. A
			// setting of "fr" gives 0 and any other value gives 1, matching the French and English
			// IDs in the language list.
			if (QuabeLix.Version.QuabelixVersion.progLanguage=="fr")
				info.Langue=0;
			else
				info.Langue=1;
		}

		/// <summary>
		/// Clicking anywhere in the box opens the province list. DoEvents lets pending window
		/// messages run so the list is drawn right away.
		/// </summary>
		private void cmbProvince_Click(object sender, System.EventArgs e)
		{
			cmbProvince.DroppedDown=true;
			System.Windows.Forms.Application.DoEvents();
		}

		/// <summary>
		/// Same handling for the country box: a click opens its list, and DoEvents processes
		/// pending messages so the dropdown appears at once.
		/// </summary>
		private void cmbCountry_Click(object sender, System.EventArgs e)
		{
			cmbCountry.DroppedDown=true;
			System.Windows.Forms.Application.DoEvents();
		}

	}
}
