/*
 * Starts the application: the static Main forwards to main, which enables visual styles and runs
 * frmMain as the main window.
 */
using System;



using System.Windows.Forms;



namespace ZipCompress

{
	public class Program

	{

		[STAThread]
		private static void Main(string[] args)
		{

			main(args);
		}


		/// <summary>

		/// アプリケーションのメイン エントリ ポイントです。

		/// </summary>

		[STAThread]
		public static void main(string[] args)
		{

			Application.EnableVisualStyles();

			Application.SetCompatibleTextRenderingDefault(false);

			Application.Run(new frmMain());
		}
	}
}
