/*
 * Shows an AccountForm, lets Application.DoEvents run its queued window messages, and checks that
 * it is visible, titled Account and has a fixed dialog border.
 */
using System.Windows.Forms;
using CyveTra.Core;
using Xunit;

namespace CyveTra.Tests
{
    public class FormTests
    {
        [Fact]
        public void AccountFormShows()
        {
            using (AccountForm form = new AccountForm())
            {
                form.Show();
                Application.DoEvents();
                Assert.True(form.Visible);
                Assert.Equal("Account", form.Text);
                Assert.Equal(FormBorderStyle.FixedDialog, form.FormBorderStyle);
            }
        }
    }
}
