using System;
using System.Windows.Forms;

namespace MDXStudio
{
	internal static class Program
	{
		public static MainForm m_MainForm;

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// Visual styles must be enabled before any window is created.
			Application.EnableVisualStyles();
			// Must run before the first form is created or it throws.
			Application.SetCompatibleTextRenderingDefault(false);
			m_MainForm = new MainForm(args);
			Application.Run( m_MainForm);
		}

	}
}
