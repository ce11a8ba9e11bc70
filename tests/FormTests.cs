/*
 * Tests the form frmMain in this process and the built program as a child process. Each test makes
 * a folder of digit files under a fresh GUID folder in the temp directory and shows the form. It
 * clicks buttons by control name and answers the modal dialogs the clicks open through Dialogs.
 * Command-line tests start the program under mono with four fields, poll the file system and then
 * kill it. Each test deletes its GUID folder at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Xunit;

namespace ZipCompress.Tests
{
	public class FormTests
	{
		/// <summary>
		/// Runs once before any test. Putting the folder first on PATH makes its executables win
		/// the search over others of the same name, here and in child processes, which inherit the
		/// environment.
		/// </summary>
		static FormTests()
		{
			// The Explorer stand-in, as in the README's start command.
			string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
			Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
		}

		/// <summary>
		/// Answers the dialogs that open, in order, from a timer of the dialogs' own message loop, and
		/// keeps the text of each one. A dialog beyond the given answers is closed (Cancel).
		/// </summary>
		private class Dialogs : IDisposable
		{
			/// <summary>
			/// Holds one text per dialog, in the order the dialogs were found; a later assertion
			/// indexes it by that order.
			/// </summary>
			public List<string> Texts = new List<string>();
			private Queue<Action<Form>> answers;
			/// <summary>
			/// A dialog that has had its answer is skipped on later ticks, so an answer never goes
			/// twice to a dialog that is still listed as open.
			/// </summary>
			private HashSet<Form> answered = new HashSet<Form>();
			private Timer timer = new Timer();

			public Dialogs(params Action<Form>[] answers)
			{
				this.answers = new Queue<Action<Form>>(answers);
				// A Windows Forms timer ticks only from a message loop on its own thread, which
				// during ShowDialog is the dialog's loop. So the answers arrive while the click
				// that opened the dialog is still blocked.
				this.timer.Interval = 100;
				this.timer.Tick += this.Answer;
				this.timer.Start();
			}

			private void Answer(object sender, EventArgs e)
			{
				// The main form is opened with Show, not ShowDialog, so it is never Modal and is
				// never picked here.
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && !this.answered.Contains(f));
				if (dialog != null)
				{
					this.answered.Add(dialog);
					// The text comes from the private field msgbox_text when the dialog's type has
					// one, and otherwise from the form's caption.
					FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					this.Texts.Add(message != null ? (string)message.GetValue(dialog) : dialog.Text);
					(this.answers.Count > 0 ? this.answers.Dequeue() : Cancel)(dialog);
				}
			}

			public void Dispose()
			{
				this.timer.Dispose();
			}
		}

		private static void Ok(Form dialog)
		{
			((Button)dialog.AcceptButton).PerformClick();
		}

		private static void Cancel(Form dialog)
		{
			dialog.Close();
		}

		/// <summary>
		/// Opens the folder dialog's tree down to the path from the file system's root, selects it and
		/// answers OK.
		/// </summary>
		private static Action<Form> SelectFolder(string path)
		{
			return dialog =>
			{
				TreeView tree = dialog.Controls.OfType<TreeView>().Single();
				TreeNode node = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => "MyComputer://".Equals(n.Tag));
				string current = "/";
				// With "/tmp/x" the parts are "tmp", "x" and "". The steps pick the nodes tagged
				// "/", "/tmp" and then "/tmp/x", because Path.Combine with "" returns the path
				// unchanged. The extra "" lets the loop reach the last folder itself. Single
				// throws if a level has no matching node or has more than one.
				foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Concat(new[] { "" }))
				{
					node.Expand();
					node = node.Nodes.Cast<TreeNode>().Single(n => current.Equals(n.Tag));
					current = Path.Combine(current, part);
				}
				tree.SelectedNode = node;
				Ok(dialog);
			};
		}

		private static string NewFolder(string name, params string[] files)
		{
			string folder = Path.Combine(Path.GetTempPath(), "ZipCompressTests-" + Guid.NewGuid().ToString("N"), name);
			// A fixed seed gives the same digits on every run.
			var random = new Random(1);
			foreach (string file in files)
			{
				// Digits: compressible, yet slow enough to deflate that a click can come between files.
				char[] text = new char[1000000];
				for (int i = 0; i < text.Length; i++)
				{
					text[i] = (char)('0' + random.Next(10));
				}
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
				// Each file ends with its own relative name, so a test can tell which file an
				// archive entry holds.
				File.WriteAllText(Path.Combine(folder, file), new string(text) + file);
			}
			return folder;
		}

		private static frmMain ShowForm()
		{
			var form = new frmMain();
			form.Show();
			return form;
		}

		private static void Click(frmMain form, string button)
		{
			((Button)form.Controls[button]).PerformClick();
		}

		/// <summary>
		/// Clicks キャンセル once the counter shows the first file, from the DoEvents of the compression loop.
		/// </summary>
		private static void CancelAfterTheFirstFile(frmMain form)
		{
			// Stopping before the click makes the cancel happen only once.
			var cancel = new Timer();
			cancel.Interval = 1;
			cancel.Tick += (sender, e) =>
			{
				if (form.Controls["Label1"].Text.StartsWith("1/"))
				{
					cancel.Stop();
					Click(form, "btnCancel");
				}
			};
			cancel.Start();
		}

		/// <summary>
		/// Starts the built program with mono, as the README does, with the four fields after its path.
		/// </summary>
		private static Process StartProgram(params string[] fields)
		{
			string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZipCompress.exe");
			var startInfo = new ProcessStartInfo("mono", "\"" + program + "\" \"" + string.Join("\" \"", fields) + "\"");
			startInfo.UseShellExecute = false;
			return Process.Start(startInfo);
		}

		[Fact]
		public void NewFormOpensInManualModeAndCloseClosesIt()
		{
			frmMain form = ShowForm();
			Assert.True(form.Controls["btnFolderSelect"].Visible);
			Assert.True(form.Controls["btnCompress"].Visible);
			Assert.True(form.Controls["btnClose"].Visible);
			Assert.False(form.Controls["lblMessage"].Visible);
			Assert.False(form.Controls["ProgressBar1"].Visible);
			Assert.False(form.Controls["Label1"].Visible);
			Assert.False(form.Controls["btnCancel"].Visible);
			Assert.NotNull(form.Icon);
			Click(form, "btnClose");
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void SelectedFolderIsZippedBesideItUnderTheArchiveName()
		{
			string source = NewFolder("アルバム", "a.txt", "sub/写真.txt");
			DateTime written = new DateTime(2020, 5, 6, 7, 8, 10);
			File.SetLastWriteTime(Path.Combine(source, "a.txt"), written);
			frmMain form = ShowForm();
			// The answers are the folder dialog, then two OKs. The third text is the message shown
			// when the work is done.
			using (var dialogs = new Dialogs(SelectFolder(source), Ok, Ok))
			{
				Click(form, "btnFolderSelect");
				// The label shows the path with a trailing "/".
				Assert.Equal("圧縮するフォルダ：" + Environment.NewLine + source + "/", form.Controls["lblSelectedFolderPath"].Text);
				// Only files count: a.txt and sub/写真.txt, not the sub folder.
				Assert.Equal(2, form.TotalFileNum);
				Click(form, "btnCompress");
				Assert.Equal(3, dialogs.Texts.Count);
				// The size is checked to end in ".00KB", two fraction digits that are both zero.
				Assert.Matches("^アルバムデータをzipファイルに圧縮保存しました。" + Environment.NewLine + Environment.NewLine + @"\(圧縮後のファイルサイズ・・・\d+\.00KB\)$", dialogs.Texts[2]);
			}
			using (var archive = new ZipArchive(File.OpenRead(source + ".zip")))
			{
				// Every entry name starts with the folder name, and the subfolder gets its own
				// entry, "アルバム/sub/".
				Assert.Equal(new[] { "アルバム/a.txt", "アルバム/sub/", "アルバム/sub/写真.txt" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
				ZipArchiveEntry entry = archive.GetEntry("アルバム/sub/写真.txt");
				Assert.True(entry.CompressedLength < entry.Length);
				Assert.EndsWith("写真.txt", new StreamReader(entry.Open()).ReadToEnd());
				// Zip entries hold times to two seconds, so the write time uses an even second
				// (10) to come back exactly.
				Assert.Equal(written, archive.GetEntry("アルバム/a.txt").LastWriteTime.DateTime);
			}
			Assert.True(Directory.Exists(source));
			form.Close();
			Directory.Delete(Path.GetDirectoryName(source), true);
		}

		[Fact]
		public void CancelStopsAfterTheCurrentFileAndDeletesTheArchive()
		{
			string source = NewFolder("src", "a.txt", "b.txt", "c.txt");
			frmMain form = ShowForm();
			CancelAfterTheFirstFile(form);
			using (var dialogs = new Dialogs(SelectFolder(source), Ok, Ok))
			{
				Click(form, "btnFolderSelect");
				Click(form, "btnCompress");
				// The third dialog gives the cancellation notice, and no dialog follows it.
				Assert.Equal("中断されました。", dialogs.Texts[2]);
				Assert.Equal(3, dialogs.Texts.Count);
			}
			// The counter still shows the first of three files, so no later file was started.
			Assert.Equal("1/3", form.Controls["Label1"].Text);
			Assert.False(File.Exists(source + ".zip"));
			Assert.True(Directory.Exists(source));
			form.Close();
			Directory.Delete(Path.GetDirectoryName(source), true);
		}

		[Fact]
		public void CompressWithoutAFolderWarns()
		{
			frmMain form = ShowForm();
			// The folder dialog is closed without a choice, and the warning that follows gets OK.
			using (var dialogs = new Dialogs(Cancel, Ok))
			{
				Click(form, "btnFolderSelect");
				Click(form, "btnCompress");
				Assert.Equal("圧縮するフォルダが指定されていません。", dialogs.Texts[1]);
			}
			form.Close();
		}

		[Fact]
		public void KeywordOnTheCommandLineZipsTheFolderAndDeletesIt()
		{
			string source = NewFolder("src", "a.txt", "sub/b.txt");
			string zip = Path.Combine(Path.GetDirectoryName(source), "Out.zip");
			// The fields are the keyword, the zip path, the source folder with a trailing "/" and
			// the file count.
			using (Process program = StartProgram("photomaster", zip, source + "/", "2"))
			{
				// Polls for up to 600 × 100 ms, which is 60 seconds, until the program has deleted
				// the source folder.
				for (int i = 0; i < 600 && Directory.Exists(source); i++)
				{
					Thread.Sleep(100);
				}
				// The program may still be running at this point, so it is killed before its
				// output is checked.
				program.Kill();
			}
			Assert.False(Directory.Exists(source));
			using (var archive = new ZipArchive(File.OpenRead(zip)))
			{
				// The entries are named after the zip file without its extension, "Out".
				Assert.Equal(new[] { "Out/a.txt", "Out/sub/", "Out/sub/b.txt" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
				Assert.EndsWith("sub/b.txt", new StreamReader(archive.GetEntry("Out/sub/b.txt").Open()).ReadToEnd());
			}
			Directory.Delete(Path.GetDirectoryName(source), true);
		}

		[Fact]
		public void CancelInAnAutomaticRunKeepsTheSourceFolder()
		{
			string source = NewFolder("src", "a.txt", "b.txt", "c.txt");
			string zip = Path.Combine(Path.GetDirectoryName(source), "Out.zip");
			var form = new frmMain();
			// What the constructor sets from a command line with the keyword.
			form.zipFile = zip;
			form.emSrcFolderPath = source + "/";
			form.TotalFileNum = 3;
			// These private members are set through reflection. The flag and the call with true
			// put the form in the state a keyword start leaves it in.
			typeof(frmMain).GetField("blnBootFromPhotomaster", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, true);
			typeof(frmMain).GetMethod("ControlVisibleChange", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { true });
			CancelAfterTheFirstFile(form);
			using (var dialogs = new Dialogs(Ok))
			{
				form.Show();
				// No Application.Run is active here, so this loop pumps the messages that drive
				// the run, the timers and the dialog. It ends once the form has disposed itself.
				while (!form.IsDisposed)
				{
					Application.DoEvents();
				}
				Assert.Equal(new[] { "中断されました。" }, dialogs.Texts);
			}
			Assert.True(Directory.Exists(source));
			Assert.False(File.Exists(zip));
			Directory.Delete(Path.GetDirectoryName(source), true);
		}

		[Fact]
		public void AnotherKeywordOpensTheWindowInManualMode()
		{
			string source = NewFolder("src", "a.txt");
			string zip = Path.Combine(Path.GetDirectoryName(source), "Out.zip");
			using (Process program = StartProgram("other", zip, source + "/", "1"))
			{
				// The program is still running after 5 seconds because it waits with its window
				// open instead of zipping and exiting.
				Assert.False(program.WaitForExit(5000));
				program.Kill();
			}
			Assert.False(File.Exists(zip));
			Assert.True(Directory.Exists(source));
			Directory.Delete(Path.GetDirectoryName(source), true);
		}
	}
}
