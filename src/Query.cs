/*
 * Runs one MDX query at a time on a background worker and shows the resulting cell set in a grid.
 * RunAndDisplay disables the toolbar buttons, picks a version label, builds a parameterised
 * command, starts the timer and passes the command to the worker. OnDoWork executes it away from
 * the UI thread, and OnWorkCompleted stops the timer, logs the outcome, draws the grid and
 * re-enables the buttons. The m_Busy flag covers the span from RunAndDisplay to completion, and
 * IsBusy and WaitForCompletion read it.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.AnalysisServices.AdomdClient;
using Microsoft.AnalysisServices;
using MDXParser;

namespace MDXStudio
{
    class Query
    {
        #region Private Members
        /// <summary>
        /// Disabled when a run starts and re-enabled in OnWorkCompleted, whether the run failed,
        /// was cancelled or succeeded.
        /// </summary>
        private ToolStripButton[] ButtonsToEnable;
        private AdomdCommand Command;
        private VirtualGrid DisplayGrid;
        private MessageLog MessageLog;
        private PerfStats PerfStats;
        private ResultsWindow ResultsWindow;
        private string ServerName;
        private System.Windows.Forms.Timer m_Timer;
        private string m_Version;
        private BackgroundWorker Worker;
        /// <summary>
        /// Set at the start of RunAndDisplay and cleared either in OnWorkCompleted or when setup
        /// throws before the worker starts.
        /// </summary>
        private bool m_Busy = false;
        #endregion
        #region Constructor
        public Query(MessageLog inMessageLog, System.Windows.Forms.Timer t, PerfStats inPerfStats, ToolStripButton[] inButtonsToEnable)
        {
            m_Timer = t;
            this.ButtonsToEnable = inButtonsToEnable;
            this.MessageLog = inMessageLog;
            this.PerfStats = inPerfStats;
            this.Worker = new BackgroundWorker();
            this.Worker.WorkerReportsProgress = false;
            this.Worker.WorkerSupportsCancellation = true;
            this.Worker.RunWorkerCompleted += this.OnWorkCompleted;
            this.Worker.DoWork += this.OnDoWork;
        }
        #endregion
        public void Cancel()
        {
            try
            {
                // If no query has run yet, Command is null and the resulting exception is logged.
                // The finally block still flags the worker for cancellation.
                this.Command.Cancel();
            }
            catch (Exception e)
            {
                this.MessageLog.WriteErrorMessage(e.Message);
            }
            finally
            {
                this.Worker.CancelAsync();
            }
        }
        /// <summary>
        /// The command comes from the worker argument rather than the field. Perf stats start only
        /// when a server name was given, which matches the Finish and Display calls on completion.
        /// </summary>
        private void OnDoWork(object sender, DoWorkEventArgs e) 
        {
            if (this.ServerName != null)
            {
                this.PerfStats.Start(this.ServerName, m_Version);
            }
            BackgroundWorker Worker = sender as BackgroundWorker;
            AdomdCommand Command = e.Argument as AdomdCommand;
            CellSet Result = Command.ExecuteCellSet();
            // Cancellation is checked only after ExecuteCellSet returns. A result that arrives
            // after Cancel is discarded, and e.Cancel makes completion report it as cancelled.
            if (Worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            e.Result = Result;
        }
        private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The timer runs only for the span of the query, so it is stopped first on every
            // outcome.
            m_Timer.Stop();
            m_Timer.Enabled = false;
            if (this.ServerName != null)
            {
                this.PerfStats.Finish();
            }
            m_Busy = false;
            // Display Result
            if (e.Error != null)
            {
                // An exception thrown in OnDoWork lands here. Error is tested before Cancelled and
                // Result because reading Result throws when the work failed or was cancelled.
                this.MessageLog.WriteErrorMessage(e.Error.Message);
            }
            else
            {
                if (e.Cancelled)
                {
                    this.MessageLog.WriteErrorMessage("Operation was cancelled");
                }

                else
                {
                    // Done the query lets display messages relevant to display grid
                    if (this.DisplayGrid != null)
                    {
                        this.MessageLog.WriteMessage("Execution complete");
                    }
                    if (this.ServerName != null)
                    {
                        this.PerfStats.Display();
                    }
                    // Display the result
                    CellSet Result = e.Result as CellSet;
                    if (this.DisplayGrid != null)
                    {
                        // A null grid skips drawing, as it also skips the progress messages.
                        DisplayGrid.DrawCellSetInGrid(Result, this.MessageLog, false);           
                    }
                }
            }
            if (this.ResultsWindow != null)
                this.ResultsWindow.InitToobarMenus();
            // This runs on every outcome, so the buttons never stay disabled after a run that
            // reached the worker.
            foreach(ToolStripButton b in this.ButtonsToEnable)
            {
                b.Enabled = true;
            }
        }
        /// <summary>
        /// The server name, grid and results window may be null. A null server name skips perf
        /// stats, and a null grid skips messages and drawing.
        /// </summary>
        public void RunAndDisplay(AdomdConnection Connection, Server AmoServer, string inServerName, string QueryText, List<MDXParameter> Params, VirtualGrid inDisplayGrid, ResultsWindow inResultsWindow)
        {
            try
            {
                m_Busy = true;
                foreach (ToolStripButton b in this.ButtonsToEnable)
                {
                    b.Enabled = false;
                }
                this.ServerName = inServerName;
                this.DisplayGrid = inDisplayGrid;
                this.ResultsWindow = inResultsWindow;
                // "2008" is the fallback for any version string not starting with "9.", "11." or
                // "12.", so "10.50.1600" and "13.0.1" both give "2008".
                m_Version = "2008";      
                if (Connection.ServerVersion.StartsWith("9."))
                {
                    m_Version = "2005";
                }
                else if(Connection.ServerVersion.StartsWith("11."))
                {
                    m_Version = "2012";
                }
                else if(Connection.ServerVersion.StartsWith("12."))
                {
                        m_Version = "2014";
                }
                // A new command is made for each run and kept in the field so that Cancel can
                // reach it.
                this.Command = Connection.CreateCommand();

                this.Command.CommandText = QueryText;

                if (Params != null)
                {
                    foreach (MDXParameter m in Params)
                    {
                        this.Command.Parameters.Add(m.Name, m.Value);
                    }
                }

                m_Timer.Enabled = true;
                m_Timer.Start();

                // Display Execution Message
                if (this.DisplayGrid != null)
                {
                    this.MessageLog.WriteMessage("Executing the query ...");
                }

                Worker.RunWorkerAsync(this.Command);
            }
            catch (Exception e)
            {
                // If setup or RunWorkerAsync throws, the worker never runs and OnWorkCompleted is
                // never raised, so the busy flag is cleared here.
                this.MessageLog.WriteErrorMessage(e.Message);
                m_Busy = false;
            }
        }
        public void WaitForCompletion()
        {
            // The completion event is delivered through the UI message loop, so pumping it with
            // DoEvents is what lets m_Busy become false. Without the pumping, a call from the UI
            // thread would loop forever.
            while (this.IsBusy)
                Application.DoEvents();
            return;
        }
        #region Properties
        internal bool IsBusy
        {
            get
            {
                return m_Busy;
            }
        }
        #endregion
    }
}
