/*
 * Drives the real MainForm as a user would and checks what lands in its editor, grids, trees and
 * message panes, against the server named by Server. Private fields and menu handlers are reached
 * by reflection through Get and Call, while Pump keeps the message loop running so timers and
 * layout get processed. Start must run first in each test: it shows the form and pumps. Connect
 * arms WhenShown to press the connect dialog's accept button, and only then calls the handler,
 * which blocks in that modal dialog. Execute sets the active window's text, runs it and waits on
 * the form's Query. Dispose clears every document's Changed flag, then closes the form.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AdvancedDataGridView;
using MDXStudio.Properties;
using MDXStudio.QueryEditor;
using MDXStudio.Tracing;
using Microsoft.AnalysisServices;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace MDXStudio.Tests
{
    // Drives the main form as a user does, against the stand-in server that tests/run.sh starts.
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// QUERYTOOL_SERVER overrides the address; without it the tests expect an XMLA endpoint on
        /// local port 8090.
        /// </summary>
        static readonly string Server = Environment.GetEnvironmentVariable("QUERYTOOL_SERVER") ?? "http://127.0.0.1:8090/xmla";
        MainForm m_Form;

        void Start(params string[] args)
        {
            m_Form = new MainForm(args);
            m_Form.Show();
            // Gives the form 300 ms of message processing (handles, docking layout) before a test
            // reads its windows.
            Pump(300);
        }

        public void Dispose()
        {
            foreach (IDockContent content in Get<DockPanel>("dockPanel").DocumentsToArray())
                ((QueryWindow)content).Changed = false;
            m_Form.Close();
            m_Form.Dispose();
        }

        static void Pump(int milliseconds)
        {
            // Runs DoEvents with 10 ms sleeps until the wall-clock deadline, so 300 ms gives
            // roughly 30 rounds. Only inside such a loop, or a modal one, do Forms timers such as
            // WhenShown's get to tick.
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        T Get<T>(string field)
        {
            // Reads a private instance field of MainForm by name. A misspelled name makes GetField
            // return null, and the test then fails with a NullReferenceException rather than a
            // clear message.
            return (T)typeof(MainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_Form);
        }

        void Call(string method)
        {
            // Menu handlers have the (sender, EventArgs) shape, so they are invoked with a null
            // sender and EventArgs.Empty.
            typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_Form, new object[] { null, EventArgs.Empty });
        }

        string Messages
        {
            get { return Get<RichTextBox>("richTextBoxMessages").Text; }
        }

        QueryWindow Window
        {
            get { return (QueryWindow)Get<DockPanel>("dockPanel").ActiveDocumentPane.ActiveContent; }
        }

        // Answers the next dialog of the given type as soon as it shows.
        static void WhenShown<T>(Action<T> answer) where T : Form
        {
            // A Forms timer ticks on the UI thread, so it still runs while a modal dialog's loop
            // is pumping. It checks every 100 ms and stops at the first tick that finds an open
            // form of type T, so it answers one dialog only.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (dialog != null)
                {
                    timer.Stop();
                    answer(dialog);
                }
            };
            timer.Start();
        }

        void Connect(string server)
        {
            Settings.Default.Connection_Server = server;
            Settings.Default.Connection_Options = "User ID=test;Password=test";
            // The answer is armed before the call because the connect handler does not return
            // until the dialog closes; the dialog is accepted as shown.
            WhenShown<ConnectDialog>(dialog => ((Button)dialog.AcceptButton).PerformClick());
            Call("connectToolStripMenuItem_Click");
        }

        void Execute(string query)
        {
            Window.MDXEditor.Text = query;
            m_Form.toolStripButtonExecute_Click(null, null);
            // WaitForCompletion blocks until the query has finished, so assertions that follow see
            // the final grid and messages.
            Get<Query>("m_Query").WaitForCompletion();
        }

        string Cell(int column, int row)
        {
            DataGridViewCellValueEventArgs e = new DataGridViewCellValueEventArgs(column, row);
            // The results grid is virtual, so a cell is read by calling its CellValueNeeded
            // handler directly with a fresh args object and taking the value it fills in; the
            // arguments are column, then row.
            Get<ResultsWindow>("m_ResultsWindow").VirtualGrid.CellValueNeeded(null, e);
            return Convert.ToString(e.Value);
        }

        [Fact]
        public void StartShowsTheWindowsAndOpensTheFileNamedOnTheCommandLine()
        {
            string path = Path.Combine(Path.GetTempPath(), "start.mdx");
            File.WriteAllText(path, "SELECT FROM [Sales]");
            Start(path);
            string[] tabs = Get<DockPanel>("dockPanel").Contents.Select(c => c.DockHandler.TabText).ToArray();
            // The opened file's tab comes first, followed by the tool windows in the order the
            // form docks them.
            Assert.Equal(new[] { "start.mdx", "Results", "Messages", "Statistics", "Trace", "Context", "Parse Tree" }, tabs);
            Assert.Equal("SELECT FROM [Sales]", Window.MDXEditor.Text);
            // A query window keeps its file path in Tag, which Save also uses in the test below.
            Assert.Equal(path, Window.Tag);
        }

        [Fact]
        public void ConnectFillsTheConnectionOfEveryQueryWindowAndReportsABadServer()
        {
            Start();
            // Connecting to port 1 is expected to fail, so m_Connection stays null and the error
            // goes to the messages pane.
            Connect("http://127.0.0.1:1/xmla");
            Assert.Null(Get<Connection>("m_Connection"));
            Assert.NotEqual("", Messages);

            Connect(Server);
            Connection connection = Get<Connection>("m_Connection");
            Assert.Equal(Server, connection.ServerName);
            Assert.Equal("Sample", connection.CurrentCatalog);
            Assert.Equal("Sales", connection.CurrentCube);
            Assert.Equal(System.Data.ConnectionState.Open, connection.QueryConnection.State);
            Assert.True(connection.AMOConnection.Connected && connection.TraceConnection.Connected);
            Assert.Same(connection, Window.m_Connection);
            Call("newToolStripMenuItem_Click");
            // The second window gets the next number, and it shares the same connection object
            // rather than a copy.
            Assert.Equal("Query2", Window.TabText);
            Assert.Same(connection, Window.m_Connection);
            // Reload re-reads the stored settings, so this passes only if a successful Connect
            // saved the server.
            Settings.Default.Reload();
            Assert.Equal(Server, Settings.Default.Connection_Server);
        }

        [Fact]
        public void TypingMarksTheTabAndSaveWritesTheFile()
        {
            Start();
            // The "nodir" folder is not created, so the save fails: the message names the file,
            // the tab keeps its "*" and Changed stays true.
            Window.Tag = Path.Combine(Path.GetTempPath(), "nodir", "failed.mdx");
            Window.MDXEditor.Text = "SELECT {} ON 0 FROM [Sales]";
            Call("saveToolStripMenuItem_Click");
            Assert.Contains("failed.mdx", Messages);
            Assert.Equal("Query*", Window.TabText);
            Assert.True(Window.Changed);

            string path = Path.Combine(Path.GetTempPath(), "saved.mdx");
            Window.Tag = path;
            Call("saveToolStripMenuItem_Click");
            Assert.Equal("SELECT {} ON 0 FROM [Sales]", File.ReadAllText(path));
            Assert.Equal("saved.mdx", Window.TabText);
            Assert.False(Window.Changed);
        }

        [Fact]
        public void ExecuteFillsResultsStatisticsAndCellPropertiesOrReportsTheError()
        {
            Start();
            Execute("SELECT {} ON 0 FROM [Sales]");
            // Executing before any connection only reports "Not connected".
            Assert.Contains("Not connected", Messages);

            Connect(Server);
            string heavy = "[Measures].[Amount]";
            // Eleven nested SUMs alternate [Product].[Category] (even i) and [Date].[Year] (odd
            // i), so the outermost, i = 10, iterates categories. The work grows with the product
            // of the member counts, which keeps the query running long enough to cancel.
            for (int i = 0; i < 11; i++)
                heavy = string.Format("SUM({0}.Members, {1})", i % 2 == 0 ? "[Product].[Category]" : "[Date].[Year]", heavy);
            Window.MDXEditor.Text = "WITH MEMBER [Measures].[X] AS " + heavy + " SELECT {[Measures].[X]} ON 0 FROM [Sales]";
            m_Form.toolStripButtonExecute_Click(null, null);
            Pump(300);
            DateTime cancelled = DateTime.Now;
            Call("toolStripButtonCancel_Click");
            Get<Query>("m_Query").WaitForCompletion();
            // Cancel must end the running query within 3 seconds of the click.
            Assert.InRange((DateTime.Now - cancelled).TotalSeconds, 0, 3);
            Assert.Contains("cancelled", Messages);

            Execute("SELECT {[Measures].[Amount], [Measures].[Quantity]} ON 0, [Product].[Category].Members ON 1 FROM [Sales] WHERE ([Date].[Year].&[2024])");
            Assert.Contains("Execution complete", Messages);
            // Row 0 holds the column captions and column 0 the row captions, so the first data
            // cell is at (1, 1).
            Assert.Equal("Amount", Cell(1, 0));
            Assert.Equal("All", Cell(0, 1));
            Assert.Equal("4412.5", Cell(1, 1));
            Assert.Equal(5, Get<ResultsWindow>("m_ResultsWindow").DataGridView.RowCount);
            string statistics = Get<RichTextBox>("richTextBoxStatistics").Text;
            Assert.Contains("Time", statistics);
            Assert.Contains("Calc covers       : ?", statistics);

            ToolStripDropDownButton menu = (ToolStripDropDownButton)typeof(ResultsWindow).GetField("toolStripDropDownButtonShowCellProp", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Get<ResultsWindow>("m_ResultsWindow"));
            menu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "CellOrdinal").PerformClick();
            // With CellOrdinal chosen, cells show their ordinal. Grid cell (2, 2) is data row 1,
            // column 1 of a two-column result, so its ordinal is 1 × 2 + 1 = 3.
            Assert.Equal("3", Cell(2, 2));

            Execute("SELECT {[Product].[Category].[Unknown]} ON 0 FROM [Sales]");
            // The messages end with a newline, so the last split piece is empty; skipping it
            // leaves the last real line, which must name the failing member.
            Assert.Contains("Unknown", Messages.Split('\n').Reverse().Skip(1).First());
            // The Execute button is enabled again after a failed query.
            Assert.True(Get<ToolStripButton>("toolStripButtonExecute").Enabled);
        }

        [Fact]
        public void ParseColoursFillsTheTreeOrDrawsAWigglyLine()
        {
            Start();
            Window.MDXEditor.Text = "SELECT {[Measures].[Amount]} ON 0 FROM [Sales]";
            m_Form.toolStripButtonParse_Click(null, null);
            TreeView tree = Get<TreeView>("treeViewParse");
            Assert.IsType<MDXParser.MDXSelectNode>(tree.Nodes[0].Tag);
            Assert.Equal("FROM [Sales]", tree.Nodes[0].Nodes.Cast<TreeNode>().Last().Text);
            // Selecting the keyword SELECT (0 to 6) shows the colour the parse applied to it.
            Window.MDXEditor.Select(0, 6);
            Assert.Equal(System.Drawing.Color.Blue, Window.MDXEditor.SelectionColor);

            Window.MDXEditor.Text = "SELECT {[Measures].[Amount] ON 0 FROM [Sales]";
            m_Form.toolStripButtonParse_Click(null, null);
            // The missing '}' gives an error that names the token found, 'ON'. The editor's Tag
            // holds the painter, which keeps exactly one wiggly line, and the parse tree is
            // cleared.
            Assert.Contains("'ON'", Messages);
            WigglyLinesPainter painter = (WigglyLinesPainter)Window.MDXEditor.Tag;
            Assert.Equal(1, ((System.Collections.ICollection)typeof(WigglyLinesPainter).GetField("m_Lines", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(painter)).Count);
            Assert.Empty(tree.Nodes);
        }

        [Fact]
        public void CompletionListsTheCubeMetadataAndInsertsTheChoice()
        {
            Start();
            Connect(Server);
            MdxEditor editor = Window.MDXEditor;
            Intellisense intellisense = (Intellisense)typeof(QueryWindow).GetField("m_Intellisense", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Window);
            editor.Text = "SELECT [Measures]";
            editor.Select(editor.TextLength, 0);
            // The key events are fed to Intellisense directly, with no keystroke reaching the
            // editor; the '.' after [Measures] opens the list with the cube's measures.
            intellisense.ProcessKeyPressEvent(editor, new KeyPressEventArgs('.'), Window.m_Connection);
            Assert.True(intellisense.m_AutoCompleteList.Visible);
            Assert.Equal(3, intellisense.m_AutoCompleteList.Items.Cast<AutoCompleteListItem>().Single(i => i.Text == "[Measures].[Quantity]").ImageIndex);
            intellisense.ProcessKeyPressEvent(editor, new KeyPressEventArgs('['), Window.m_Connection);
            intellisense.ProcessKeyPressEvent(editor, new KeyPressEventArgs('Q'), Window.m_Connection);
            intellisense.ProcessKeyDownEvent(editor, new KeyEventArgs(Keys.Enter));
            // Enter inserts the chosen item, so the text ends in the full name, and the list
            // closes.
            Assert.Equal("SELECT [Measures].[Quantity]", editor.Text);
            Assert.False(intellisense.m_AutoCompleteList.Visible);

            // When the metadata can't be read, the list opens with the functions and keywords alone.
            Window.m_Connection.MetadataConnection = new Microsoft.AnalysisServices.AdomdClient.AdomdConnection("Data Source=http://127.0.0.1:1/xmla");
            Window.m_Connection.CurrentCube = "Other";
            intellisense.ProcessKeyPressEvent(editor, new KeyPressEventArgs('['), Window.m_Connection);
            Assert.True(intellisense.m_AutoCompleteList.Visible);
            Assert.All(intellisense.m_AutoCompleteList.Items.Cast<AutoCompleteListItem>(), i => Assert.True(i.ImageIndex >= 7));
        }

        [Fact]
        public void TraceShowsEachQueryUnlessTheSettingDropsQueryEvents()
        {
            Start();
            Connect(Server);
            TreeGridView grid = Get<TraceWindow>("m_TraceWindow").TreeGridViewTrace;
            Execute("SELECT {[Measures].[Amount]} ON 0 FROM [Sales]");
            // Polls in 100 ms steps, for at most 50 steps (about 5 seconds), until at least two
            // trace rows exist.
            for (int i = 0; i < 50 && grid.Rows.Count < 2; i++)
                Pump(100);
            for (int i = 0; i < grid.Rows.Count; i++)
                grid.GetNodeForRow(grid.Rows[i]).Expand();
            string[] labels = grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[0].Value)).ToArray();
            Assert.StartsWith("Query", labels[0]);
            Assert.Contains("SE query to Measure Group 'Sales'", labels);
            Assert.Contains("Partition 'Sales 2023'", labels);

            int rows = grid.Rows.Count;
            WhenShown<TracerSettingDialog>(dialog =>
            {
                ((CheckedListBox)typeof(TracerSettingDialog).GetField("mLstEvents", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).SetItemChecked(0, false);
                dialog.Close();
            });
            Call("traceSettingsToolStripMenuItem_Click");
            Assert.Equal(TracerSetting.GetFullSetting().EventTypeList, Get<TracerSetting>("m_TracerSetting").EventTypeList);
            Get<TracerSetting>("m_TracerSetting").EventTypeList.RemoveAll(c => c == TraceEventClass.QueryBegin || c == TraceEventClass.QueryEnd);
            // Removing the query events from the live setting has no effect until the private
            // StartTrace restarts the trace with the edited list.
            typeof(MainForm).GetMethod("StartTrace", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_Form, null);
            Execute("SELECT {[Measures].[Amount]} ON 0 FROM [Sales]");
            Pump(1000);
            // After a second of pumping, the trace grid must have no new rows for this query.
            Assert.Equal(rows, grid.Rows.Count);
        }

        [Fact]
        public void DebugListsTheSlicerWatchesTheExpressionAndEndDropsTheSubcube()
        {
            Start();
            Connect(Server);
            Window.MDXEditor.Text = "WITH MEMBER [Measures].[M] AS [Measures].[Amount] * 2 SELECT {[Measures].[M]} ON 0 FROM [Sales] WHERE ([Date].[Year].&[2024])";
            // Starting a debug session lists each coordinate of the WHERE tuple in the context
            // view: hierarchy, then member caption.
            Call("startDebugToolStripMenuItem_Click");
            ListViewItem coordinate = Get<ListView>("listViewContext").Items[0];
            Assert.Equal("[Date].[Year]", coordinate.Text);
            Assert.Equal("2024", coordinate.SubItems[1].Text);

            TreeView tree = Get<TreeView>("treeViewParse");
            // This path leads to the "*" node of M's definition; its text is checked before it is
            // used.
            TreeNode product = tree.Nodes[0].Nodes[0].Nodes[0].Nodes[0];
            Assert.Equal("*", product.Text);
            tree.SelectedNode = tree.Nodes[0].Nodes[1];
            // The selected node lies outside every calculated member, so no watch is added and a
            // message explains why.
            Call("addWatchToolStripMenuItem_Click");
            Assert.Contains("calculated member", Messages);
            tree.SelectedNode = product;
            Call("addWatchToolStripMenuItem_Click");
            Get<Query>("m_Query").WaitForCompletion();
            tree.SelectedNode = product.Nodes[0];
            Call("addWatchToolStripMenuItem_Click");
            Get<Query>("m_Query").WaitForCompletion();
            // Column 0 is M and column 1 the watch on [Measures].[Amount], named "M (0)". Under
            // the 2024 slicer, M = 2 × 4412.5 = 8825.
            Assert.Equal("M (0)", Cell(1, 0));
            Assert.Equal("8825", Cell(0, 1));
            Assert.Equal("4412.5", Cell(1, 1));

            Call("endDebugToolStripMenuItem_Click");
            Assert.Equal(0, Get<ListView>("listViewContext").Items.Count);
            Execute("SELECT {[Measures].[Amount]} ON 0 FROM [Sales]");
            // With the session ended and no WHERE clause, Amount is no longer limited to 2024 and
            // differs from the sliced 4412.5.
            Assert.Equal("8382.5", Cell(0, 1));
        }
    }
}
