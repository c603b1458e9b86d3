/*
 * Drives the registration form through TestEnv.ShowDialog as a user would. One test fills in the
 * form, sends it and checks that getResult returns what was typed. The other opens the form on
 * earlier details, reads the fields back and cancels.
 */
using System.Windows.Forms;
using Xunit;

namespace QuabeLix.LiveUpdate.Tests
{
	public class FrmRegistrationTests
	{
		[Fact]
		public void FilledFormIsSentAndReturnsWhatWasTyped()
		{
			FrmRegistration form = new FrmRegistration();
			DialogResult result = TestEnv.ShowDialog(form, f =>
			{
				TestEnv.Find<TextBox>(f, "txtName").Text = "Marie Tremblay";
				TestEnv.Find<TextBox>(f, "txtCity").Text = "Montreal";
				// The combo boxes are set through SelectedValue, so each one must hold an item
				// whose value is this code.
				TestEnv.Find<ComboBox>(f, "cmbProvince").SelectedValue = "QC";
				TestEnv.Find<ComboBox>(f, "cmbCountry").SelectedValue = "CA";
				TestEnv.Find<TextBox>(f, "txtEmail").Text = "marie@example.com";
				TestEnv.Find<ComboBox>(f, "cmbNewsletter").SelectedValue = "1";
				TestEnv.Find<Button>(f, "btSend").PerformClick();
			});

			Assert.Equal(DialogResult.OK, result);
			structReg info = form.getResult();
			Assert.Equal("Marie Tremblay", info.Name);
			Assert.Equal("Montreal", info.City);
			Assert.Equal("QC", info.Province);
			Assert.Equal("CA", info.Country);
			Assert.Equal("marie@example.com", info.Email);
			// The newsletter choice is the combo value "1", but it comes back as the number 1.
			Assert.Equal(1, info.Newsletter);
		}

		[Fact]
		public void EarlierDetailsAreShownAndKeptOnCancel()
		{
			structReg earlier = new structReg();
			earlier.Name = "John Smith";
			earlier.Province = "TX";
			earlier.Country = "US";
			earlier.Email = "john@example.com";
			earlier.Newsletter = 1;
			// These locals capture the field values inside the dialog, because they are asserted
			// only after it has closed.
			string name = null, province = null, country = null, email = null, newsletter = null;

			FrmRegistration form = new FrmRegistration(earlier);
			DialogResult result = TestEnv.ShowDialog(form, f =>
			{
				name = TestEnv.Find<TextBox>(f, "txtName").Text;
				province = (string)TestEnv.Find<ComboBox>(f, "cmbProvince").SelectedValue;
				country = (string)TestEnv.Find<ComboBox>(f, "cmbCountry").SelectedValue;
				email = TestEnv.Find<TextBox>(f, "txtEmail").Text;
				newsletter = (string)TestEnv.Find<ComboBox>(f, "cmbNewsletter").SelectedValue;
				TestEnv.Find<Button>(f, "btCancel").PerformClick();
			});

			Assert.Equal(DialogResult.Cancel, result);
			Assert.Equal(new[] { "John Smith", "TX", "US", "john@example.com", "1" }, new[] { name, province, country, email, newsletter });
			// After Cancel, getResult is expected to equal the details the form was opened with.
			Assert.Equal(earlier, form.getResult());
		}
	}
}
