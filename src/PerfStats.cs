/*
 * Measures one run against an Analysis Services server and writes elapsed time plus counter
 * readings into a rich text box. Start builds thirteen counters for the given server and version,
 * starts each one, then records the start time. Finish finishes every counter and stores the
 * elapsed time, which Display and Duration then read. Start must come before Finish and Display,
 * because PerfCounters stays null until Start runs. Clear, DisplayTitle and DisplaySomeData use
 * the same text box without needing a run.
 */
using System;
using System.Windows.Forms;
using Microsoft.AnalysisServices.AdomdClient;
namespace MDXStudio
{
	internal class PerfStats
	{
		private RichTextBox DisplayTextBox;
		public PerfStats(RichTextBox TextBox)
		{
			DisplayTextBox=TextBox;
		}

		
		public void Clear()
		{
			DisplayTextBox.Clear(); 
		}

		private DateTime dtStart;
		private TimeSpan tsDuration;
		private ASPerfCounter[] PerfCounters;

		public void Start(string ServerName, string version)
		{
			// The last argument is the display label, padded to 17 characters so that its colon
			// lines up with the one after "Time" in Display.
			PerfCounters = new ASPerfCounter[]{
												  new ASPerfCounter(ServerName, version, "MDX", "Total calculation covers", "Calc covers      ")
												  , new ASPerfCounter(ServerName, version,  "MDX", "Total cells calculated", "Cells calculated ")
												  , new ASPerfCounter(ServerName, version,"MDX",   "Total Sonar subcubes", "Sonar subcubes   ") 
												  , new ASPerfCounter(ServerName, version,"MDX",   "Total NON EMPTY", "NON EMPTYs       ")
												  , new ASPerfCounter(ServerName, version,"MDX",   "Total Autoexist", "Autoexists       ")
												  , new ASPerfCounter(ServerName, version,"MDX",   "Total EXISTING", "EXISTINGs        ")
												  , new ASPerfCounter(ServerName, version,"Storage Engine Query", "Total measure group queries", "SE queries       ")
												  , new ASPerfCounter(ServerName, version,"MDX",   "Total flat cache inserts", "Flat cache insert")
												  , new ASPerfCounter(ServerName, version,"Cache", "Total direct hits", "Cache hits       ")	
												  , new ASPerfCounter(ServerName, version,"Cache", "Total misses", "Cache misses     ")
												  , new ASPerfCounter(ServerName, version,"Cache", "Total inserts", "Cache inserts    ")
												  , new ASPerfCounter(ServerName, version,"Cache", "Total lookups", "Cache lookups    ")
												  , new ASPerfCounter(ServerName, version,"Memory","Memory Usage KB", "Memory Usage KB  ")
											  };

			foreach ( ASPerfCounter counter in PerfCounters)
			{
				counter.Start();
			}

			// The start time is taken after all counters have started, so counter startup is not
			// part of the measured time.
			dtStart= DateTime.Now;

		}

		public void Display()
		{
			string strTime = "";

			// Only nonzero parts are added, with spaces between them: 1 min, 0 sec and 250 ms
			// gives "1 min 250 ms", and a zero duration gives an empty string.
			if (tsDuration.Hours>0)
				strTime = tsDuration.Hours + " hr";
			if (tsDuration.Minutes>0)
				strTime+=(strTime==""?"":" ") + tsDuration.Minutes + " min";
			if (tsDuration.Seconds>0)
				strTime+=(strTime==""?"":" ") + tsDuration.Seconds + " sec";
			if (tsDuration.Milliseconds>0)
				strTime+=(strTime==""?"":" ") + tsDuration.Milliseconds + " ms";
			DisplayTextBox.AppendText(string.Format("Time              : {0}\n", strTime));
			
			foreach ( ASPerfCounter counter in PerfCounters)
			{
				DisplayTextBox.AppendText(string.Format("{0} : {1}\n", counter.GetDescription(),counter.GetValueText()));
			}
		}

		internal void DisplaySomeData(string name, string val)
		{
			DisplayTextBox.AppendText(string.Format("{0}\t:{1}\n", name, val));
		}

		internal void DisplayTitle(string title)
		{
			DisplayTextBox.AppendText(string.Format("{0}\n", title));
		}

		public void Finish()
		{
			foreach ( ASPerfCounter counter in PerfCounters)
			{
				counter.Finish();
			}

			// The end time is taken after every counter has finished, so finishing the counters is
			// counted in the duration.
			tsDuration=DateTime.Now-dtStart;
		}

		internal long Duration
		{
			get
			{
				// The cast drops any fraction, so 1.9 ms is reported as 1.
				return (long)tsDuration.TotalMilliseconds;
			}
		}
	}
}
