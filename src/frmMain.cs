/*
 * Builds a zip archive of a folder tree with the java.util.zip classes, either automatically from
 * command-line arguments or interactively. The constructor parses the raw process command line.
 * When that line holds the expected quoted arguments, the form shows only progress controls, and
 * frmMain_Shown runs ZipCompress at once, deletes the source folder and closes. Otherwise
 * btnFolderSelect_Click sets emSrcFolderPath and TotalFileNum, and btnCompress_Click asks for the
 * archive path and runs ZipCompress. ZipCompress lists the tree into fileList and writes one entry
 * per item, pumping messages between entries so btnCancel_Click can set FlagBreak.
 */
using System;

using System.Collections;

using System.ComponentModel;

using System.Drawing;

using System.IO;

using System.Runtime.InteropServices;

using System.Windows.Forms;

using java.text;

using java.util.zip;



namespace ZipCompress

{

	public class frmMain : System.Windows.Forms.Form

	{

		private System.Windows.Forms.Label lblMessage;

		private System.Windows.Forms.ProgressBar ProgressBar1;

		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Set once in the constructor; true only when the command line carried the full set of
		/// quoted arguments, which switches the form into automatic mode.
		/// </summary>
		private bool blnBootFromPhotomaster;

		/// <summary>
		/// Items to archive, filled by getFolderFileList: files as full paths and folders as full
		/// paths ending in strPathSeparatorChar, with a folder's files listed before its
		/// subfolders.
		/// </summary>
		public ArrayList fileList;

		/// <summary>
		/// String form of the platform separator, used by every leading and trailing separator test
		/// below.
		/// </summary>
		public string strPathSeparatorChar;

		public string zipFile;

		/// <summary>
		/// Folder to archive; a path picked in the dialog ends with a separator, and an empty
		/// string marks that no valid folder is selected.
		/// </summary>
		public string emSrcFolderPath;

		private System.Windows.Forms.Label Label1;

		private System.Windows.Forms.Label label3;

		/// <summary>
		/// Expected file count, used as the progress bar maximum; it may not match the files
		/// actually written, so progress updates are clamped to it.
		/// </summary>
		public int TotalFileNum;

		private System.Windows.Forms.Button btnCompress;

		private System.Windows.Forms.Button btnFolderSelect;

		private System.Windows.Forms.Button btnClose;

		private System.Windows.Forms.Label lblSelectedFolderPath;

		/// <summary>
		/// Cancel request: cleared at the start of ZipCompress, set by btnCancel_Click and checked
		/// after each entry.
		/// </summary>
		private bool FlagBreak;

		private System.ComponentModel.IContainer components;


		/// <summary>
		/// These Win32 calls read the raw process command line, so the arguments can be split by
		/// their quote marks instead of through args.
		/// </summary>
		[DllImportAttribute("kernel32.dll", CharSet = CharSet.Auto)]

		private static extern IntPtr GetCommandLineW();


		[DllImportAttribute("kernel32.dll", CharSet = CharSet.Auto)]

		private static extern int lstrlenW([In,Out] IntPtr lpString);


		[DllImportAttribute("kernel32.dll", CharSet = CharSet.Unicode)]

		private static extern int lstrcpyW(string lpString1,[In,Out] IntPtr lpString2);


		public frmMain()
		{

			this.InitializeComponent();

			this.strPathSeparatorChar = System.IO.Path.DirectorySeparatorChar.ToString();

			// Must come after InitializeComponent and the separator setup, because parsing fills
			// zipFile, emSrcFolderPath and TotalFileNum, and the visibility switch below touches
			// the controls.
			this.blnBootFromPhotomaster = this.IsBootFromPhotomaster();

			if (this.blnBootFromPhotomaster)
			{

				this.ControlVisibleChange(true);
			}
			else
			{

				this.ControlVisibleChange(false);
			}
		}


		private bool IsBootFromPhotomaster()
		{

			IntPtr intPtr = frmMain.GetCommandLineW();

			int length = frmMain.lstrlenW(intPtr);

			// The buffer holds the reported length plus a terminator and starts filled with NULs;
			// GetStrFromBufferA then keeps only the text before the first NUL.
			string commandLine = new string('\0', (length + 1) * 2);

			frmMain.lstrcpyW(commandLine,intPtr);

			commandLine = this.GetStrFromBufferA(commandLine);

			bool result;

			try
			{

				// Walks the quote marks one at a time, and each value taken is the text between an
				// opening and a closing quote. The executable path must itself be quoted, since
				// the first quoted value is skipped. For "C:\app.exe" "KEY" "C:\out.zip" "C:\src"
				// "12", where KEY is the keyword tested below, zipFile becomes C:\out.zip,
				// emSrcFolderPath C:\src and TotalFileNum 12. Any missing quote gives false, and
				// fields assigned before that point keep their values.
				int quoteIndex = commandLine.IndexOf("\"", 0);

				if (quoteIndex == -1)
				{

					result = false;
				}
				else
				{

					commandLine = commandLine.Substring(quoteIndex + 1);

					quoteIndex = commandLine.IndexOf("\"", 0);

					if (quoteIndex == -1)
					{

						result = false;
					}
					else
					{

						commandLine = commandLine.Substring(quoteIndex + 1);

						quoteIndex = commandLine.IndexOf("\"");

						if (quoteIndex == -1)
						{

							result = false;
						}
						else
						{

							commandLine = commandLine.Substring(quoteIndex + 1);

							quoteIndex = commandLine.IndexOf("\"");

							if (quoteIndex == -1)
							{

								result = false;
							}
							else
							{

								string keyword = commandLine.Substring(0, quoteIndex);

								// Compared after upper-casing, so the keyword matches in any
								// letter case.
								if (!keyword.ToUpper().Equals("PHOTOMASTER"))
								{

									result = false;
								}
								else
								{

									commandLine = commandLine.Substring(quoteIndex + 1);

									quoteIndex = commandLine.IndexOf("\"");

									if (quoteIndex == -1)
									{

										result = false;
									}
									else
									{

										commandLine = commandLine.Substring(quoteIndex + 1);

										quoteIndex = commandLine.IndexOf("\"");

										if (quoteIndex == -1)
										{

											result = false;
										}
										else
										{

											this.zipFile = commandLine.Substring(0, quoteIndex);

											quoteIndex = commandLine.IndexOf("\"");

											if (quoteIndex == -1)
											{

												result = false;
											}
											else
											{

												commandLine = commandLine.Substring(quoteIndex + 1);

												quoteIndex = commandLine.IndexOf("\"");

												if (quoteIndex == -1)
												{

													result = false;
												}
												else
												{

													commandLine = commandLine.Substring(quoteIndex + 1);

													quoteIndex = commandLine.IndexOf("\"");

													if (quoteIndex == -1)
													{

														result = false;
													}
													else
													{

														this.emSrcFolderPath = commandLine.Substring(0, quoteIndex);

														quoteIndex = commandLine.IndexOf("\"");

														if (quoteIndex == -1)
														{

															result = false;
														}
														else
														{

															commandLine = commandLine.Substring(quoteIndex + 1);

															quoteIndex = commandLine.IndexOf("\"");

															if (quoteIndex == -1)
															{

																result = false;
															}
															else
															{

																commandLine = commandLine.Substring(quoteIndex + 1);

																quoteIndex = commandLine.IndexOf("\"");

																if (quoteIndex == -1)
																{

																	result = false;
																}
																else
																{

																	// A non-numeric count makes parseInt throw, which
																	// the catch below reports and turns into false.
																	this.TotalFileNum = java.lang.Integer.parseInt(commandLine.Substring(0, quoteIndex));

																	result = true;
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{

				MessageBox.Show(ex.Message, "J# Zip圧縮", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

				result = false;
			}

			return result;
		}


		/// <summary>
		/// Returns the text before the first NUL, or the whole string when there is none.
		/// </summary>
		private string GetStrFromBufferA(string sz)
		{

			if (sz.IndexOf('\0') != -1)
			{

				return sz.Substring(0, sz.IndexOf('\0'));
			}


			return sz;
		}


		protected override void Dispose(bool disposing)
		{

			if (disposing && this.components != null)
			{

				this.components.Dispose();
			}

			base.Dispose(disposing);
		}


		private void InitializeComponent()
		{

			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));

			this.lblMessage = new System.Windows.Forms.Label();

			this.ProgressBar1 = new System.Windows.Forms.ProgressBar();

			this.btnCancel = new System.Windows.Forms.Button();

			this.Label1 = new System.Windows.Forms.Label();

			this.label3 = new System.Windows.Forms.Label();

			this.btnCompress = new System.Windows.Forms.Button();

			this.btnFolderSelect = new System.Windows.Forms.Button();

			this.btnClose = new System.Windows.Forms.Button();

			this.lblSelectedFolderPath = new System.Windows.Forms.Label();

			this.SuspendLayout();

			// lblMessage
			this.lblMessage.AutoSize = true;

			this.lblMessage.Location = new System.Drawing.Point(199, 80);

			this.lblMessage.Name = "lblMessage";

			this.lblMessage.Size = new System.Drawing.Size(95, 12);

			this.lblMessage.TabIndex = 0;

			this.lblMessage.Text = "Zip圧縮中です・・・";

			// ProgressBar1
			this.ProgressBar1.Location = new System.Drawing.Point(77, 109);

			this.ProgressBar1.Name = "ProgressBar1";

			this.ProgressBar1.Size = new System.Drawing.Size(324, 19);

			this.ProgressBar1.TabIndex = 1;

			// btnCancel
			this.btnCancel.BackColor = System.Drawing.Color.White;

			this.btnCancel.Location = new System.Drawing.Point(201, 177);

			this.btnCancel.Name = "btnCancel";

			this.btnCancel.Size = new System.Drawing.Size(77, 29);

			this.btnCancel.TabIndex = 2;

			this.btnCancel.Text = "キャンセル";

			this.btnCancel.UseVisualStyleBackColor = false;

			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

			// Label1
			this.Label1.Location = new System.Drawing.Point(170, 145);

			this.Label1.Name = "Label1";

			this.Label1.Size = new System.Drawing.Size(74, 20);

			this.Label1.TabIndex = 3;

			this.Label1.Text = "label2";

			this.Label1.TextAlign = System.Drawing.ContentAlignment.TopRight;

			// label3
			this.label3.AutoSize = true;

			this.label3.Location = new System.Drawing.Point(247, 145);

			this.label3.Name = "label3";

			this.label3.Size = new System.Drawing.Size(29, 12);

			this.label3.TabIndex = 4;

			this.label3.Text = "枚数";

			// btnCompress
			this.btnCompress.BackColor = System.Drawing.Color.FromArgb(255, 128, 255);

			this.btnCompress.Location = new System.Drawing.Point(260, 137);

			this.btnCompress.Name = "btnCompress";

			this.btnCompress.Size = new System.Drawing.Size(100, 29);

			this.btnCompress.TabIndex = 5;

			this.btnCompress.Text = "フォルダzip圧縮";

			this.btnCompress.UseVisualStyleBackColor = false;

			this.btnCompress.Click += new System.EventHandler(this.btnCompress_Click);

			// btnFolderSelect
			this.btnFolderSelect.BackColor = System.Drawing.Color.White;

			this.btnFolderSelect.Location = new System.Drawing.Point(123, 137);

			this.btnFolderSelect.Name = "btnFolderSelect";

			this.btnFolderSelect.Size = new System.Drawing.Size(100, 29);

			this.btnFolderSelect.TabIndex = 6;

			this.btnFolderSelect.Text = "フォルダ選択";

			this.btnFolderSelect.UseVisualStyleBackColor = false;

			this.btnFolderSelect.Click += new System.EventHandler(this.btnFolderSelect_Click);

			// btnClose
			this.btnClose.BackColor = System.Drawing.Color.White;

			this.btnClose.Location = new System.Drawing.Point(399, 195);

			this.btnClose.Name = "btnClose";

			this.btnClose.Size = new System.Drawing.Size(62, 29);

			this.btnClose.TabIndex = 7;

			this.btnClose.Text = "閉じる";

			this.btnClose.UseVisualStyleBackColor = false;

			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);

			// lblSelectedFolderPath
			this.lblSelectedFolderPath.Location = new System.Drawing.Point(75, 9);

			this.lblSelectedFolderPath.Name = "lblSelectedFolderPath";

			this.lblSelectedFolderPath.Size = new System.Drawing.Size(326, 83);

			this.lblSelectedFolderPath.TabIndex = 8;

			// frmMain
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);

			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

			this.ClientSize = new System.Drawing.Size(473, 236);

			this.Controls.Add(this.btnClose);

			this.Controls.Add(this.btnFolderSelect);

			this.Controls.Add(this.btnCompress);

			this.Controls.Add(this.label3);

			this.Controls.Add(this.Label1);

			this.Controls.Add(this.btnCancel);

			this.Controls.Add(this.ProgressBar1);

			this.Controls.Add(this.lblMessage);

			this.Controls.Add(this.lblSelectedFolderPath);

			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;

			this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");

			this.MaximizeBox = false;

			this.MinimizeBox = false;

			this.Name = "frmMain";

			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

			this.Text = "J#Zip圧縮";

			this.Shown += new System.EventHandler(this.frmMain_Shown);

			this.ResumeLayout(false);

			this.PerformLayout();
		}


		// 候補のフォルダ内にあるファイル一覧を取得する
		private void getFolderFileList(string SrcFolderPath)
		{

			// Depth-first listing: a folder's files come first, then each subfolder as a marker
			// ending in the separator, followed by that subfolder's contents. For src holding
			// a.jpg and sub\b.jpg this gives src\a.jpg, src\sub\, src\sub\b.jpg. The caller must
			// create fileList first.
			DirectoryInfo directoryInfo = new DirectoryInfo(SrcFolderPath);

			FileInfo[] files = directoryInfo.GetFiles();

			for (int i = 0; i < files.Length; i++)
			{

				this.fileList.Add(files[i].FullName);
			}

			DirectoryInfo[] directories = directoryInfo.GetDirectories();

			for (int i = 0; i < directories.Length; i++)
			{

				this.fileList.Add(directories[i].FullName + this.strPathSeparatorChar);

				this.getFolderFileList(directories[i].FullName);
			}

			// Pumps messages while a large tree is scanned, so the window keeps repainting.
			System.Windows.Forms.Application.DoEvents();
		}


		/// <summary>
		/// Converts to milliseconds since 1970-01-01 UTC, which ZipEntry.setTime expects.
		/// 621355968000000000 is the tick count of that instant.
		/// </summary>
		private long toEpochTime(DateTime dt)
		{

			double milliseconds = ((System.Convert.ToDouble(dt.ToUniversalTime().Ticks) - 621355968000000000) / TimeSpan.TicksPerMillisecond);

			// The double keeps fractional milliseconds, and the cast drops them toward zero.
			return unchecked((long)milliseconds);
		}


		private void frmMain_Shown(object sender, EventArgs e)
		{

			// Runs on first display, so the progress controls are already visible during the
			// automatic run; the form closes afterwards whether compression succeeded or not.
			if (this.blnBootFromPhotomaster)
			{

				// PHOTOMASTERから呼び出された場合は自動でzip圧縮を実行
				this.lblSelectedFolderPath.Text = "圧縮するフォルダ：" + Environment.NewLine + this.emSrcFolderPath + Environment.NewLine + "zipファイルパス：" + Environment.NewLine + this.zipFile;

				this.ZipCompress(true);

				this.Close();
			}
		}


		/// <summary>
		/// true shows the message, bar, count and cancel controls and hides the compress, close and
		/// folder buttons; false does the reverse.
		/// </summary>
		private void ControlVisibleChange(bool blnWk)
		{

			this.btnCompress.Visible = !blnWk;

			this.lblMessage.Visible = blnWk;

			this.ProgressBar1.Visible = blnWk;

			this.Label1.Visible = blnWk;

			this.label3.Visible = blnWk;

			this.btnCancel.Visible = blnWk;

			// 閉じるボタンと圧縮フォルダ選択は逆にする
			this.btnClose.Visible = !blnWk;

			this.btnFolderSelect.Visible = !blnWk;
		}


		/// <summary>
		/// When FlagDeleteSrcFolder is true, the source folder is removed after the archive is
		/// closed, unless the run was cancelled. A missing source folder or an empty one returns
		/// without creating an archive.
		/// </summary>
		private void ZipCompress(bool FlagDeleteSrcFolder)
		{

			// Reset so that a cancel from an earlier run does not stop this one.
			this.FlagBreak = false;

			bool hasItems = false;

			int fileCount = 0;

			string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(this.zipFile);

			java.io.FileOutputStream fileOutputStream = null;

			ZipOutputStream zipOutputStream = null;

			java.io.FileInputStream fileInputStream = null;

			this.ProgressBar1.Maximum = this.TotalFileNum;

			try
			{

				// Rebuilt on every run so items from a previous folder do not carry over.
				this.fileList = new ArrayList();

				if (System.IO.Directory.Exists(this.emSrcFolderPath))
				{

					this.getFolderFileList(this.emSrcFolderPath);

					if (this.fileList.Count > 0)
					{

						hasItems = true;

						// フォルダ下にファイルもしくはフォルダが存在していれば
					}
					else
					{

						this.fileList.Add(this.emSrcFolderPath);

						// フォルダ下にファイルもしくはフォルダが存在しない場合は処理終了
						return;
					}
				}
				else
				{

					// 選択されたパスが見つからない場合は処理終了
					return;
				}

				// The archive file is created only after the folder is known to hold at least one
				// item.
				fileOutputStream = new java.io.FileOutputStream(this.zipFile);

				zipOutputStream = new ZipOutputStream(fileOutputStream);

				for (int i = 0; i < this.fileList.Count; i++)
				{
					string path = System.Convert.ToString(this.fileList[i]);

					if (path != String.Empty)
					{

						string entryName;  // zipファイル内のファイル名
						if (!hasItems)
						{

							entryName = System.IO.Path.GetFileName(path);
						}
						else
						{

							// Strips the source folder prefix. With emSrcFolderPath C:\src\ the
							// path C:\src\sub\b.jpg becomes sub\b.jpg; with C:\src it becomes
							// \sub\b.jpg, and the next step removes that leading separator.
							entryName = path.Remove(0, this.emSrcFolderPath.Length);
						}


						if (this.strPathSeparatorChar.Equals(entryName.Substring(0, this.strPathSeparatorChar.Length)))
						{

							entryName = entryName.Substring(this.strPathSeparatorChar.Length);
						}

						// Every entry is nested under a folder named after the archive, with the
						// forward slashes that zip entry names use. For example, Out.zip gives
						// "Out/x/y.jpg".
						entryName = (fileNameWithoutExtension + this.strPathSeparatorChar + entryName).Replace(this.strPathSeparatorChar, "/");

						ZipEntry zipEntry = new ZipEntry(entryName);

						zipEntry.setMethod(ZipEntry.DEFLATED);

						// Stamps the entry with the item's last write time, converted by
						// toEpochTime to the form setTime takes.
						zipEntry.setTime(this.toEpochTime(System.IO.File.GetLastWriteTime(path)));

						zipOutputStream.putNextEntry(zipEntry);

						// Folder markers end in the separator and become empty directory entries;
						// only files have data copied and count toward progress.
						if (!this.strPathSeparatorChar.Equals(path.Substring(path.Length - this.strPathSeparatorChar.Length)))
						{

							sbyte[] buffer = new sbyte[8191];

							fileInputStream = new java.io.FileInputStream(path);

							int readCount;
							// Copies in 8191-byte chunks until read returns no more bytes.
							while ((readCount = fileInputStream.read(buffer, 0, buffer.Length)) > 0)
							{

								zipOutputStream.write(buffer, 0, readCount);
							}

							fileInputStream.close();

							fileInputStream = null;

							fileCount++;

							// Clamped because more files can be written than TotalFileNum
							// predicted, and setting Value above Maximum throws.
							if (fileCount <= this.ProgressBar1.Maximum)
							{

								this.ProgressBar1.Value = fileCount;
							}


							this.Label1.Text = fileCount + "/" + this.TotalFileNum;
						}

						zipOutputStream.closeEntry();

						// Lets button clicks run between entries, so a cancel takes effect only
						// after the current entry is closed.
						System.Windows.Forms.Application.DoEvents();

						if (this.FlagBreak)
						{

							break;
						}
					}
				}


				// Both streams are closed before the source folder is deleted or the archive is
				// removed, so neither file is still open then.
				zipOutputStream.close();

				zipOutputStream = null;

				fileOutputStream.close();

				fileOutputStream = null;

				this.fileList.Clear();

				try
				{

					// Only the automatic run asks for deletion, and never after a cancel, so a
					// cancelled run keeps its source folder.
					if (FlagDeleteSrcFolder && !this.FlagBreak)
					{

						// 圧縮フォルダの削除
						frmMain.DeleteDirectory(this.emSrcFolderPath);
					}
				}
				catch (System.Exception ex)
				{

					MessageBox.Show(ex.Message, "J# Zip圧縮", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}

				// 中断処理
				if (this.FlagBreak)
				{

					// On cancel the partial archive is deleted, and the method returns without the
					// size report or the Explorer window; a failed delete is ignored.
					this.ProgressBar1.Value = 0;

					MessageBox.Show("中断されました。", "J# Zip圧縮", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

					try
					{

						System.IO.File.Delete(this.zipFile);

						return;
					}
					catch (System.Exception)
					{

						return;
					}
				}

				// ファイルサイズ取得
				string fileSize = String.Empty;

				// Size is shown in KB and switches to MB from 1024 KB. For example, 3,145,728
				// bytes gives 3072 KB, shown as 3.00MB. If reading the size fails, the text stays
				// empty.
				DecimalFormat decimalFormat = new DecimalFormat("#####0.00");

				try
				{

					var fileInfo = new FileInfo(this.zipFile);

					float kiloBytes = fileInfo.Length / 1024;

					fileSize = decimalFormat.format(kiloBytes) + "KB";

					if (kiloBytes >= 1024f)
					{

						fileSize = decimalFormat.format(kiloBytes / 1024f) + "MB";
					}
				}
				catch (System.Exception)
				{
				}

				this.lblMessage.Visible = false;

				this.ProgressBar1.Value = 0;

				this.Label1.Text = String.Empty;

				string message = "アルバムデータをzipファイルに圧縮保存しました。" + Environment.NewLine + Environment.NewLine + "(圧縮後のファイルサイズ・・・" + fileSize + ")";

				MessageBox.Show(message, "J# Zip圧縮", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

				if (System.IO.File.Exists(this.zipFile))
				{

					// Opens Explorer on the folder holding the archive, with a trailing separator
					// added if it is missing.
					string directoryName = System.IO.Path.GetDirectoryName(this.zipFile);

					if (!directoryName.Substring(directoryName.Length - this.strPathSeparatorChar.Length, this.strPathSeparatorChar.Length).Equals(this.strPathSeparatorChar))
					{

						directoryName = directoryName + this.strPathSeparatorChar;
					}

					try
					{

						System.Diagnostics.Process.Start("EXPLORER.EXE", directoryName);
					}
					catch (System.Exception ex)
					{

						MessageBox.Show(ex.Message, "J# Zip圧縮", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				}
			}
			catch (System.Exception ex)
			{

				// Closes whichever streams were opened before the error message is shown.
				if (zipOutputStream != null)
				{

					zipOutputStream.close();

					zipOutputStream = null;
				}

				if (fileOutputStream != null)
				{

					fileOutputStream.close();

					fileOutputStream = null;
				}

				if (fileInputStream != null)
				{

					fileInputStream.close();

					fileInputStream = null;
				}

				this.fileList.Clear();

				this.lblMessage.Visible = false;

				this.ProgressBar1.Value = 0;

				MessageBox.Show(ex.Message, "J# Zip圧縮", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}


		public static void DeleteDirectory(string stDirPath)
		{

			frmMain.DeleteDirectory(new DirectoryInfo(stDirPath));
		}


		/// <summary>
		/// Clears read-only attributes bottom-up, on files and then on the folder itself, so the
		/// recursive Delete at the end is not blocked by read-only items. A subfolder is fully
		/// deleted before its parent is.
		/// </summary>
		public static void DeleteDirectory(DirectoryInfo hDirectoryInfo)
		{

			FileInfo[] files = hDirectoryInfo.GetFiles();

			for (int i = 0; i < files.Length; i++)
			{

				if ((files[i].Attributes & FileAttributes.ReadOnly).Equals(FileAttributes.ReadOnly))
				{

					files[i].Attributes = FileAttributes.Normal;
				}
			}

			DirectoryInfo[] directories = hDirectoryInfo.GetDirectories();

			for (int i = 0; i < directories.Length; i++)
			{

				frmMain.DeleteDirectory(directories[i]);
			}

			if ((hDirectoryInfo.Attributes & FileAttributes.ReadOnly).Equals(FileAttributes.ReadOnly))
			{

				// Replaces all attributes with plain Directory, which drops read-only along with
				// any other flag.
				hDirectoryInfo.Attributes = FileAttributes.Directory;
			}

			hDirectoryInfo.Delete(true);
		}


		private void btnCancel_Click(object sender, EventArgs e)
		{

			this.FlagBreak = true;
		}


		private bool IsDriveReady(string TargetDirPath)
		{

			// Appends a separator so DriveInfo gets a root-style path. For non-network drives the
			// result is DriveInfo.IsReady, so an empty removable drive gives false. A DriveInfo
			// exception goes to the caller, whose catch reports it.
			string dirPath = TargetDirPath;

			if (!dirPath.Substring(dirPath.Length - this.strPathSeparatorChar.Length, this.strPathSeparatorChar.Length).Equals(this.strPathSeparatorChar))
			{

				dirPath = dirPath + this.strPathSeparatorChar;
			}

			bool result;

			if (!this.GetDriveType(dirPath).Equals(System.IO.DriveType.Network))
			{

				// ネットワークドライブの場合は準備一命なのでクエリしない
				// クエリする
				System.IO.DriveInfo driveInfo = new System.IO.DriveInfo(dirPath);

				result = driveInfo.IsReady;
			}
			else
			{

				result = true;
			}

			return result;
		}



		/// <summary>
		/// [ドライブ種類取り]
		/// </summary>
		/// <param name="sPath">sPath</param>
		/// <returns>IO.DriveType</returns>
		private System.IO.DriveType GetDriveType(string sPath)
		{

			// A path that starts with two separators, a UNC path such as \\server\share, counts as
			// Network before DriveInfo is tried. If DriveInfo rejects the path, NoRootDirectory is
			// returned.
			try
			{

				// UNCのネットワークパスの場合はサーバ名しか引数に渡せないので考慮する
				if (!sPath.Equals(String.Empty) && sPath.Length >= 2 && sPath.Substring(0, this.strPathSeparatorChar.Length * 2).Equals(this.strPathSeparatorChar + this.strPathSeparatorChar))
				{

					return System.IO.DriveType.Network;
				}
			}
			catch (System.Exception)
			{
			}

			try
			{

				System.IO.DriveInfo driveInfo = new System.IO.DriveInfo(sPath);

				return driveInfo.DriveType;
			}
			catch (System.Exception)
			{
			}

			return System.IO.DriveType.NoRootDirectory;
		}


		private void btnClose_Click(object sender, EventArgs e)
		{

			this.Close();
		}


		private int GetTotalFileNum(string strFolderPath)
		{

			// Counts the files in the folder and in every subfolder at any depth, but not the
			// folders themselves, which matches what ZipCompress counts as progress.
			var directories = System.IO.Directory.GetDirectories(strFolderPath, "*", SearchOption.AllDirectories);

			var files = System.IO.Directory.GetFiles(strFolderPath, "*", System.IO.SearchOption.TopDirectoryOnly);

			int count = 0;

			if (files != null)
			{

				count += files.Length;
			}

			for (int i = 0; i < directories.Length; i++)
			{

				files = System.IO.Directory.GetFiles(directories[i], "*", System.IO.SearchOption.TopDirectoryOnly);

				if (files != null)
				{

					count += files.Length;
				}
			}

			return count;
		}


		private void btnFolderSelect_Click(object sender, EventArgs e)
		{

			System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

			string startPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

			// Every rejected, failed or cancelled selection below resets emSrcFolderPath to empty,
			// which makes btnCompress_Click refuse to run.
			this.lblSelectedFolderPath.Text = String.Empty;

			try
			{

				if (startPath.Substring(startPath.Length - this.strPathSeparatorChar.Length, this.strPathSeparatorChar.Length).Equals(this.strPathSeparatorChar))
				{

					startPath = startPath.Substring(0, startPath.Length - this.strPathSeparatorChar.Length);
				}

				folderBrowserDialog.Description = "希望のﾌｫﾙﾀﾞｰ名をｸﾘｯｸして、ﾌｫﾙﾀﾞｰｱｲｺﾝをｵｰﾌﾟﾝ状態にし、[OK]を押してください";

				folderBrowserDialog.RootFolder = Environment.SpecialFolder.Desktop;

				folderBrowserDialog.SelectedPath = startPath;

				folderBrowserDialog.ShowNewFolderButton = true;

				if (folderBrowserDialog.ShowDialog(this).Equals(System.Windows.Forms.DialogResult.OK))
				{

					string selectedPath = folderBrowserDialog.SelectedPath;

					// A three-character path ending in a separator, such as D:\, is a drive root
					// and is rejected.
					if (selectedPath.Length == 3 && selectedPath.Substring(selectedPath.Length - this.strPathSeparatorChar.Length, this.strPathSeparatorChar.Length).Equals(this.strPathSeparatorChar))
					{

						// ドライブを選択した場合はNG
						MessageBox.Show("ドライブは指定できません。", "アルバムデータ圧縮保存", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

						this.emSrcFolderPath = String.Empty;

						return;
					}

					if (!selectedPath.Substring(selectedPath.Length - this.strPathSeparatorChar.Length, this.strPathSeparatorChar.Length).Equals(this.strPathSeparatorChar))
					{

						selectedPath = selectedPath + this.strPathSeparatorChar;
					}

					if (!this.IsDriveReady(selectedPath))
					{

						// ドライブ未挿入の場合はNG
						MessageBox.Show("ディスクを挿入してください", "アルバムデータ圧縮保存", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

						this.emSrcFolderPath = String.Empty;

						return;
					}

					if (!System.IO.Directory.Exists(selectedPath))
					{

						// Reconnect=TRUE等でネットワークドライブは接続はされている可能性はあるので再度チェックしてもNGならば
						System.Windows.Forms.MessageBox.Show("パスが存在しません。", "アルバムデータ圧縮保存", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);

						this.emSrcFolderPath = String.Empty;

						return;
					}

					this.emSrcFolderPath = selectedPath;

					this.lblSelectedFolderPath.Text = "圧縮するフォルダ：" + Environment.NewLine + selectedPath;

					// Counted here so the progress maximum is ready before compressing starts.
					this.TotalFileNum = this.GetTotalFileNum(selectedPath);
				}
				else
				{

					this.emSrcFolderPath = String.Empty;
				}
			}
			catch (System.Exception ex)
			{

				System.Windows.Forms.MessageBox.Show(ex.Message, "J# Zip圧縮", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);

				this.emSrcFolderPath = String.Empty;
			}
		}


		private void btnCompress_Click(object sender, EventArgs e)
		{

			// Directory.Exists returns false for a null or empty path, so this also catches the
			// case where no folder was selected.
			if (!System.IO.Directory.Exists(this.emSrcFolderPath))
			{

				System.Windows.Forms.MessageBox.Show("圧縮するフォルダが指定されていません。", "J# Zip圧縮", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
			}
			else
			{

				string parentFolderPath = this.emSrcFolderPath;

				// C:\photos\trip\ is trimmed to C:\photos\trip so that GetDirectoryName yields its
				// parent C:\photos, and the default name below becomes trip.zip.
				if (parentFolderPath.Substring(parentFolderPath.Length - this.strPathSeparatorChar.Length, this.strPathSeparatorChar.Length).Equals(this.strPathSeparatorChar))
				{

					parentFolderPath = parentFolderPath.Substring(0, parentFolderPath.Length - this.strPathSeparatorChar.Length);
				}

				parentFolderPath = System.IO.Path.GetDirectoryName(parentFolderPath);

				DirectoryInfo directoryInfo = new DirectoryInfo(this.emSrcFolderPath);

				string zipFileName = directoryInfo.Name + ".zip";

				var saveFileDialog = new System.Windows.Forms.SaveFileDialog();

				saveFileDialog.InitialDirectory = parentFolderPath;

				saveFileDialog.Filter = "(*.zip)|*.zip";

				saveFileDialog.DefaultExt = ".zip";

				saveFileDialog.FileName = zipFileName;

				saveFileDialog.FilterIndex = 1;

				saveFileDialog.Title = "保存先と保存名を指示して下さい(*.zip)。";

				saveFileDialog.OverwritePrompt = true;

				saveFileDialog.CheckPathExists = true;

				saveFileDialog.RestoreDirectory = true;

				if (saveFileDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
				{

					this.zipFile = saveFileDialog.FileName;

					saveFileDialog.Dispose();
				}
				else
				{

					saveFileDialog.Dispose();

					return;
				}

				this.lblSelectedFolderPath.Text = "圧縮するフォルダ：" + Environment.NewLine + this.emSrcFolderPath + Environment.NewLine + "zipファイルパス：" + Environment.NewLine + this.zipFile;

				// Compression runs on the UI thread, with message pumping inside ZipCompress; the
				// source folder is kept, and the selection controls come back afterwards.
				this.ControlVisibleChange(true);

				this.ZipCompress(false);

				this.ControlVisibleChange(false);
			}
		}
	}
}
