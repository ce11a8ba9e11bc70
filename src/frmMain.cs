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

	/// <summary>
	/// Main window that zips one folder into a single archive, either picked by hand or taken from
	/// quoted command-line arguments and then run automatically.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form

	{

		private System.Windows.Forms.Label lblMessage;

		private System.Windows.Forms.ProgressBar ProgressBar1;

		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Set once in the constructor. When true, the form compresses on first show, deletes the
		/// source folder and closes.
		/// </summary>
		private bool blnBootFromPhotomaster;

		/// <summary>
		/// Archive work list: full file paths, plus folder paths that end with the separator so the
		/// zip loop can tell folders from files.
		/// </summary>
		public ArrayList rVal;

		public string strPathSeparatorChar;

		public string zipFile;

		public string emSrcFolderPath;

		private System.Windows.Forms.Label Label1;

		private System.Windows.Forms.Label label3;

		/// <summary>
		/// Upper bound for the progress bar. Counted in advance or passed on the command line, so
		/// it may differ from the number of files actually written.
		/// </summary>
		public int TotalFileNum;

		private System.Windows.Forms.Button btnCompress;

		private System.Windows.Forms.Button btnFolderSelect;

		private System.Windows.Forms.Button btnClose;

		private System.Windows.Forms.Label lblSelectedFolderPath;

		/// <summary>
		/// Set by the cancel button and polled between entries, because the zip loop runs on the UI
		/// thread and only sees clicks through DoEvents.
		/// </summary>
		private bool FlagBreak;

		private System.ComponentModel.IContainer components;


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

			// This must run before ControlVisibleChange, because it also fills zipFile,
			// emSrcFolderPath and TotalFileNum for the automatic run.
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


		/// <summary>
		/// Expects the raw command line to hold five quoted fields in order: the program path, a
		/// keyword that must match case-insensitively, the zip path, the source folder and the file
		/// count. Any missing quote gives false. A count that cannot be parsed shows the error and
		/// also gives false.
		/// </summary>
		private bool IsBootFromPhotomaster()
		{

			IntPtr intPtr = frmMain.GetCommandLineW();

			int num = frmMain.lstrlenW(intPtr);

			// The buffer holds more characters than the command line plus its terminator. The
			// padding nulls are cut off by GetStrFromBufferA below.
			string commandLine = new string('\0', (num + 1) * 2);

			frmMain.lstrcpyW(commandLine,intPtr);

			commandLine = this.GetStrFromBufferA(commandLine);

			bool result;

			try
			{

				int num2 = commandLine.IndexOf("\"", 0);

				if (num2 == -1)
				{

					result = false;
				}
				else
				{

					// Drops everything up to and including the opening quote of the program path.
					// The next quote found is its closing quote.
					commandLine = commandLine.Substring(num2 + 1);

					num2 = commandLine.IndexOf("\"", 0);

					if (num2 == -1)
					{

						result = false;
					}
					else
					{

						commandLine = commandLine.Substring(num2 + 1);

						num2 = commandLine.IndexOf("\"");

						if (num2 == -1)
						{

							result = false;
						}
						else
						{

							commandLine = commandLine.Substring(num2 + 1);

							num2 = commandLine.IndexOf("\"");

							if (num2 == -1)
							{

								result = false;
							}
							else
							{

								// The fourth quote opens the keyword, so the text up to the next
								// quote is the keyword itself.
								string text = commandLine.Substring(0, num2);

								if (!text.ToUpper().Equals("PHOTOMASTER"))
								{

									result = false;
								}
								else
								{

									commandLine = commandLine.Substring(num2 + 1);

									num2 = commandLine.IndexOf("\"");

									if (num2 == -1)
									{

										result = false;
									}
									else
									{

										commandLine = commandLine.Substring(num2 + 1);

										num2 = commandLine.IndexOf("\"");

										if (num2 == -1)
										{

											result = false;
										}
										else
										{

											this.zipFile = commandLine.Substring(0, num2);

											// The string still starts inside the zip path, so this
											// finds the zip path's closing quote again before
											// moving on to the next field.
											num2 = commandLine.IndexOf("\"");

											if (num2 == -1)
											{

												result = false;
											}
											else
											{

												commandLine = commandLine.Substring(num2 + 1);

												num2 = commandLine.IndexOf("\"");

												if (num2 == -1)
												{

													result = false;
												}
												else
												{

													commandLine = commandLine.Substring(num2 + 1);

													num2 = commandLine.IndexOf("\"");

													if (num2 == -1)
													{

														result = false;
													}
													else
													{

														this.emSrcFolderPath = commandLine.Substring(0, num2);

														num2 = commandLine.IndexOf("\"");

														if (num2 == -1)
														{

															result = false;
														}
														else
														{

															commandLine = commandLine.Substring(num2 + 1);

															num2 = commandLine.IndexOf("\"");

															if (num2 == -1)
															{

																result = false;
															}
															else
															{

																commandLine = commandLine.Substring(num2 + 1);

																num2 = commandLine.IndexOf("\"");

																if (num2 == -1)
																{

																	result = false;
																}
																else
																{

																	// Parsing happens inside the try, so a non-numeric
																	// count ends up in the catch and returns false.
																	this.TotalFileNum = java.lang.Integer.parseInt(commandLine.Substring(0, num2));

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
		/// Returns the text before the first null character, or the whole string when it contains
		/// no null.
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

			DirectoryInfo directoryInfo = new DirectoryInfo(SrcFolderPath);

			FileInfo[] files = directoryInfo.GetFiles();

			for (int i = 0; i < files.Length; i++)
			{

				this.rVal.Add(files[i].FullName);
			}

			DirectoryInfo[] directories = directoryInfo.GetDirectories();

			for (int i = 0; i < directories.Length; i++)
			{

				this.rVal.Add(directories[i].FullName + this.strPathSeparatorChar);

				this.getFolderFileList(directories[i].FullName);
			}

			// Keeps the window responsive while large trees are walked.
			System.Windows.Forms.Application.DoEvents();
		}


		/// <summary>
		/// Converts to milliseconds since 1970-01-01 UTC, which ZipEntry.setTime expects.
		/// 621355968000000000 is the tick count of that instant, and 10000 ticks make one
		/// millisecond.
		/// </summary>
		private long toEpochTime(DateTime dt)
		{

			double num = ((System.Convert.ToDouble(dt.ToUniversalTime().Ticks) - 621355968000000000) / 10000);

			return unchecked((long)num);
		}


		private void frmMain_Shown(object sender, EventArgs e)
		{

			if (this.blnBootFromPhotomaster)
			{

				// PHOTOMASTERから呼び出された場合は自動でzip圧縮を実行
				this.lblSelectedFolderPath.Text = "圧縮するフォルダ：" + Environment.NewLine + this.emSrcFolderPath + Environment.NewLine + "zipファイルパス：" + Environment.NewLine + this.zipFile;

				this.ZipCompress(true);

				this.Close();
			}
		}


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

			this.FlagBreak = false;

			bool flag = false;

			int num = 0;

			string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(this.zipFile);

			java.io.FileOutputStream fileOutputStream = null;

			ZipOutputStream zipOutputStream = null;

			java.io.FileInputStream fileInputStream = null;

			// Set before the loop so the clamped Value updates below stay inside the range.
			this.ProgressBar1.Maximum = this.TotalFileNum;

			try
			{

				this.rVal = new ArrayList();

				if (System.IO.Directory.Exists(this.emSrcFolderPath))
				{

					this.getFolderFileList(this.emSrcFolderPath);

					if (this.rVal.Count > 0)
					{

						flag = true;

						// フォルダ下にファイルもしくはフォルダが存在していれば
					}
					else
					{

						// Empty folder: nothing is archived and the method returns.
						this.rVal.Add(this.emSrcFolderPath);

						// フォルダ下にファイルもしくはフォルダが存在しない場合は処理終了
						return;
					}
				}
				else
				{

					// 選択されたパスが見つからない場合は処理終了
					return;
				}

				fileOutputStream = new java.io.FileOutputStream(this.zipFile);

				zipOutputStream = new ZipOutputStream(fileOutputStream);

				for (int i = 0; i < this.rVal.Count; i++)
				{
					string str = System.Convert.ToString(this.rVal[i]);

					if (str != String.Empty)
					{

						string text;  // zipファイル内のファイル名
						if (!flag)
						{

							text = System.IO.Path.GetFileName(str);
						}
						else
						{

							// Gives the path relative to the source folder. For source C:\A\ and
							// file C:\A\x\y.jpg this yields "x\y.jpg".
							text = str.Remove(0, this.emSrcFolderPath.Length);
						}


						// Strips a leading separator so the prefix join below does not create an
						// empty path segment.
						if (this.strPathSeparatorChar.Equals(text.Substring(0, this.strPathSeparatorChar.Length)))
						{

							text = text.Substring(this.strPathSeparatorChar.Length);
						}

						// Every entry is nested under a folder named after the archive, with the
						// forward slashes that zip entry names use. For example, Out.zip gives
						// "Out/x/y.jpg".
						text = (fileNameWithoutExtension + this.strPathSeparatorChar + text).Replace(this.strPathSeparatorChar, "/");

						ZipEntry zipEntry = new ZipEntry(text);

						// 8 is the DEFLATED method in java.util.zip.
						zipEntry.setMethod(8);

						zipEntry.setTime(this.toEpochTime(System.IO.File.GetLastWriteTime(str)));

						zipOutputStream.putNextEntry(zipEntry);

						// Paths ending with the separator are directory entries and carry no data,
						// so only files are read and counted.
						if (!this.strPathSeparatorChar.Equals(str.Substring(str.Length - this.strPathSeparatorChar.Length)))
						{

							sbyte[] array = new sbyte[8191];

							fileInputStream = new java.io.FileInputStream(str);

							int num2;
							while ((num2 = fileInputStream.read(array, 0, array.Length)) > 0)
							{

								zipOutputStream.write(array, 0, num2);
							}

							fileInputStream.close();

							fileInputStream = null;

							num++;

							// The count can go past the precomputed total, and ProgressBar.Value
							// throws when set above Maximum.
							if (num <= this.ProgressBar1.Maximum)
							{

								this.ProgressBar1.Value = num;
							}


							this.Label1.Text = num + "/" + this.TotalFileNum;
						}

						zipOutputStream.closeEntry();

						System.Windows.Forms.Application.DoEvents();

						if (this.FlagBreak)
						{

							break;
						}
					}
				}


				// The streams are closed before the source folder is deleted, so no file is still
				// open when it is removed.
				zipOutputStream.close();

				zipOutputStream = null;

				fileOutputStream.close();

				fileOutputStream = null;

				this.rVal.Clear();

				try
				{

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
				string text3 = String.Empty;

				DecimalFormat decimalFormat = new DecimalFormat("#####0.00");

				try
				{

					var fileInfo = new FileInfo(this.zipFile);

					// Integer division happens before the conversion to float, so the byte count
					// is truncated to whole KB. For example, 5,000,000 bytes gives 4882 KB, which
					// is at least 1024, so 4.77MB is shown.
					float num3 = fileInfo.Length / 1024;

					text3 = decimalFormat.format(num3) + "KB";

					if (num3 >= 1024f)
					{

						text3 = decimalFormat.format(num3 / 1024f) + "MB";
					}
				}
				catch (System.Exception)
				{
				}

				this.lblMessage.Visible = false;

				this.ProgressBar1.Value = 0;

				this.Label1.Text = String.Empty;

				string text4 = "アルバムデータをzipファイルに圧縮保存しました。" + Environment.NewLine + Environment.NewLine + "(圧縮後のファイルサイズ・・・" + text3 + ")";

				MessageBox.Show(text4, "J# Zip圧縮", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

				if (System.IO.File.Exists(this.zipFile))
				{

					string directoryName = System.IO.Path.GetDirectoryName(this.zipFile);

					// Explorer is given the folder path with a trailing separator.
					if (!directoryName.Substring(directoryName.Length - this.strPathSeparatorChar.Length, this.strPathSeparatorChar.Length).Equals(this.strPathSeparatorChar))
					{

						directoryName = directoryName + this.strPathSeparatorChar;
					}

					try
					{

						System.Diagnostics.Process.Start("EXPLORER.EXE", directoryName);
					}
					catch (System.Exception ex4)
					{

						MessageBox.Show(ex4.Message, "J# Zip圧縮", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				}
			}
			catch (System.Exception ex5)
			{

				// Closes whatever is still open so the archive and the source files are not left
				// locked after an error.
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

				this.rVal.Clear();

				this.lblMessage.Visible = false;

				this.ProgressBar1.Value = 0;

				MessageBox.Show(ex5.Message, "J# Zip圧縮", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}


		public static void DeleteDirectory(string stDirPath)
		{

			frmMain.DeleteDirectory(new DirectoryInfo(stDirPath));
		}


		/// <summary>
		/// Recurses into subfolders first. Read-only flags are cleared on files and on the folder
		/// before Delete(true), so read-only items do not stop the removal.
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

				hDirectoryInfo.Attributes = FileAttributes.Directory;
			}

			hDirectoryInfo.Delete(true);
		}


		private void btnCancel_Click(object sender, EventArgs e)
		{

			this.FlagBreak = true;
		}


		/// <summary>
		/// Network paths are reported as ready without querying, so an unreachable share is only
		/// caught later by Directory.Exists.
		/// </summary>
		private bool IsDriveReady(string TargetDirPath)
		{

			string str2 = TargetDirPath;

			if (!str2.Substring(str2.Length - this.strPathSeparatorChar.Length, this.strPathSeparatorChar.Length).Equals(this.strPathSeparatorChar))
			{

				str2 = str2 + this.strPathSeparatorChar;
			}

			bool result;

			if (!this.GetDriveType(str2).Equals(System.IO.DriveType.Network))
			{

				// ネットワークドライブの場合は準備一命なのでクエリしない
				// クエリする
				System.IO.DriveInfo driveInfo = new System.IO.DriveInfo(str2);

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


		/// <summary>
		/// Counts files only, at the top level and in every subfolder. Folder entries are not
		/// counted, which matches the progress counter in ZipCompress.
		/// </summary>
		private int GetTotalFileNum(string strFolderPath)
		{

			var array = System.IO.Directory.GetDirectories(strFolderPath, "*", SearchOption.AllDirectories);

			var array2 = System.IO.Directory.GetFiles(strFolderPath, "*", System.IO.SearchOption.TopDirectoryOnly);

			int num = 0;

			if (array2 != null)
			{

				num += array2.Length;
			}

			for (int i = 0; i < array.Length; i++)
			{

				array2 = System.IO.Directory.GetFiles(array[i], "*", System.IO.SearchOption.TopDirectoryOnly);

				if (array2 != null)
				{

					num += array2.Length;
				}
			}

			return num;
		}


		private void btnFolderSelect_Click(object sender, EventArgs e)
		{

			System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

			string text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

			this.lblSelectedFolderPath.Text = String.Empty;

			try
			{

				// The trailing separator is removed from the start folder before it is used as
				// SelectedPath.
				if (text.Substring(text.Length - this.strPathSeparatorChar.Length, this.strPathSeparatorChar.Length).Equals(this.strPathSeparatorChar))
				{

					text = text.Substring(0, text.Length - this.strPathSeparatorChar.Length);
				}

				folderBrowserDialog.Description = "希望のﾌｫﾙﾀﾞｰ名をｸﾘｯｸして、ﾌｫﾙﾀﾞｰｱｲｺﾝをｵｰﾌﾟﾝ状態にし、[OK]を押してください";

				folderBrowserDialog.RootFolder = Environment.SpecialFolder.Desktop;

				folderBrowserDialog.SelectedPath = text;

				folderBrowserDialog.ShowNewFolderButton = true;

				if (folderBrowserDialog.ShowDialog(this).Equals(System.Windows.Forms.DialogResult.OK))
				{

					string text2 = folderBrowserDialog.SelectedPath;

					// A three-character path ending with a separator, such as a drive root, is
					// rejected.
					if (text2.Length == 3 && text2.Substring(text2.Length - this.strPathSeparatorChar.Length, this.strPathSeparatorChar.Length).Equals(this.strPathSeparatorChar))
					{

						// ドライブを選択した場合はNG
						MessageBox.Show("ドライブは指定できません。", "アルバムデータ圧縮保存", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

						this.emSrcFolderPath = String.Empty;

						return;
					}

					// The separator is added before the drive checks, so DriveInfo and Remove(0,
					// length) in ZipCompress both see a folder path ending with it.
					if (!text2.Substring(text2.Length - this.strPathSeparatorChar.Length, this.strPathSeparatorChar.Length).Equals(this.strPathSeparatorChar))
					{

						text2 = text2 + this.strPathSeparatorChar;
					}

					if (!this.IsDriveReady(text2))
					{

						// ドライブ未挿入の場合はNG
						MessageBox.Show("ディスクを挿入してください", "アルバムデータ圧縮保存", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

						this.emSrcFolderPath = String.Empty;

						return;
					}

					if (!System.IO.Directory.Exists(text2))
					{

						// Reconnect=TRUE等でネットワークドライブは接続はされている可能性はあるので再度チェックしてもNGならば
						System.Windows.Forms.MessageBox.Show("パスが存在しません。", "アルバムデータ圧縮保存", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);

						this.emSrcFolderPath = String.Empty;

						return;
					}

					this.emSrcFolderPath = text2;

					this.lblSelectedFolderPath.Text = "圧縮するフォルダ：" + Environment.NewLine + text2;

					this.TotalFileNum = this.GetTotalFileNum(text2);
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

			if (!System.IO.Directory.Exists(this.emSrcFolderPath))
			{

				System.Windows.Forms.MessageBox.Show("圧縮するフォルダが指定されていません。", "J# Zip圧縮", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
			}
			else
			{

				string text = this.emSrcFolderPath;

				// The trailing separator is removed first, otherwise GetDirectoryName would return
				// the folder itself instead of its parent.
				if (text.Substring(text.Length - this.strPathSeparatorChar.Length, this.strPathSeparatorChar.Length).Equals(this.strPathSeparatorChar))
				{

					text = text.Substring(0, text.Length - this.strPathSeparatorChar.Length);
				}

				text = System.IO.Path.GetDirectoryName(text);

				DirectoryInfo directoryInfo = new DirectoryInfo(this.emSrcFolderPath);

				string text2 = directoryInfo.Name + ".zip";

				var saveFileDialog = new System.Windows.Forms.SaveFileDialog();

				saveFileDialog.InitialDirectory = text;

				saveFileDialog.Filter = "(*.zip)|*.zip";

				saveFileDialog.DefaultExt = ".zip";

				saveFileDialog.FileName = text2;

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

				// The progress controls are shown only for the length of the synchronous
				// ZipCompress call.
				this.ControlVisibleChange(true);

				this.ZipCompress(false);

				this.ControlVisibleChange(false);
			}
		}
	}
}
