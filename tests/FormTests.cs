using System.Windows.Forms;
using Xunit;

namespace ZipCompress.Tests
{
	public class FormTests
	{
		[Fact]
		public void NewFormOpensInManualMode()
		{
			var form = new frmMain();
			form.Show();
			Assert.True(form.Controls["btnFolderSelect"].Visible);
			Assert.True(form.Controls["btnCompress"].Visible);
			Assert.True(form.Controls["btnClose"].Visible);
			Assert.False(form.Controls["lblMessage"].Visible);
			Assert.False(form.Controls["ProgressBar1"].Visible);
			Assert.False(form.Controls["Label1"].Visible);
			Assert.False(form.Controls["btnCancel"].Visible);
			Assert.NotNull(form.Icon);
			((Button)form.Controls["btnClose"]).PerformClick();
			Assert.True(form.IsDisposed);
		}
	}
}
