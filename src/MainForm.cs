/*
 * Builds the tool's main window and routes each menu or toolbar command to the objects that do the
 * work. On load it opens one query window and docks the results, message, statistics, trace,
 * context and parse-tree panes around it. Connect opens two ADOMD connections and two AMO servers,
 * hands the new Connection to every query window, and starts a server trace whose events are
 * forwarded to TraceWatcher. Execute passes the active window's text to Query, which fills the
 * Results grid, and Parse fills the parse tree. A debug session keeps the parsed SELECT so that
 * watches on an expression picked in that tree can run as generated queries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MDXParser;
using MDXStudio.QueryEditor;
using MDXStudio.Tracing;
using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.AdomdClient;
using WeifenLuo.WinFormsUI.Docking;

namespace MDXStudio
{
    /// <summary>
    /// Main window: query windows in the document area of a DockPanel, the Results, Messages,
    /// Statistics, Trace, Context and Parse Tree windows around them, a menu and a toolbar.
    /// </summary>
    public class MainForm : Form
    {
        private ToolStripMenuItem addObjectWatchToolStripMenuItem;
        private ToolStripMenuItem addWatchToolStripMenuItem;
        private ToolStripMenuItem cancelToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripMenuItem connectToolStripMenuItem;
        private ToolStripMenuItem debugToolStripMenuItem;
        private DockPanel dockPanel;
        private ToolStripMenuItem endDebugToolStripMenuItem;
        private ToolStripMenuItem executeToolStripMenuItem;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ListView listViewContext;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem parseToolStripMenuItem;
        private ToolStripMenuItem queryToolStripMenuItem;
        private RichTextBox richTextBoxMessages;
        private RichTextBox richTextBoxStatistics;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem startDebugToolStripMenuItem;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButtonCancel;
        private ToolStripButton toolStripButtonConnect;
        private ToolStripButton toolStripButtonExecute;
        private ToolStripButton toolStripButtonNew;
        private ToolStripButton toolStripButtonOpen;
        private ToolStripButton toolStripButtonParse;
        private ToolStripButton toolStripButtonSave;
        private ToolStripMenuItem traceSettingsToolStripMenuItem;
        private TreeView treeViewParse;

        /// <summary>
        /// Command-line arguments; only the first is used, as a file to load into the first query
        /// window during load.
        /// </summary>
        string[] m_Args;
        CodeGenerator m_CodeGenerator = new CodeGenerator();
        /// <summary>
        /// Null until Connect succeeds; RunQuery and Debug Start refuse to work while it is null,
        /// and each query window holds its own reference to it.
        /// </summary>
        Connection m_Connection;
        /// <summary>
        /// SELECT parsed when debugging started; null outside a debug session, which AddWatch
        /// checks before building a watch query.
        /// </summary>
        MDXSelectNode m_DebugSelect;
        MessageLog m_MessageLog;
        PerfStats m_PerfStats;
        Query m_Query;
        /// <summary>
        /// Non-null only during a debug session; Debug End clears it and sets it back to null.
        /// </summary>
        QueryContext m_QueryContext;
        /// <summary>
        /// Starts at 1 because the window made on load is named Query; New pre-increments it, so
        /// later windows are Query2, Query3 and so on.
        /// </summary>
        int m_QueryCount = 1;
        QueryWindow m_QueryWindow;
        ResultsWindow m_ResultsWindow;
        /// <summary>
        /// Owned here and disposed in Dispose; Query is given it at construction.
        /// </summary>
        System.Windows.Forms.Timer m_Timer = new System.Windows.Forms.Timer();
        Trace m_Trace;
        /// <summary>
        /// Gets the Trace window's grid on load and the AMO server on connect; Trace_OnEvent feeds
        /// it the trace events.
        /// </summary>
        TraceWatcher m_TraceWatcher = new TraceWatcher();
        TraceWindow m_TraceWindow;
        /// <summary>
        /// Event classes and column names that StartTrace reads; the Trace Settings dialog is given
        /// this object, and a true result restarts the trace with it.
        /// </summary>
        TracerSetting m_TracerSetting = TracerSetting.GetFullSetting();

        /// <summary>
        /// InitializeComponent runs first because the message log, statistics and Query objects
        /// wrap controls it creates; Query is also handed the Execute, Parse and Connect buttons.
        /// </summary>
        public MainForm(string[] args)
        {
            m_Args = args;
            InitializeComponent();
            m_MessageLog = new MessageLog(richTextBoxMessages);
            m_PerfStats = new PerfStats(richTextBoxStatistics);
            m_Query = new Query(m_MessageLog, m_Timer, m_PerfStats, new ToolStripButton[] { toolStripButtonExecute, toolStripButtonParse, toolStripButtonConnect });
        }

        /// <summary>
        /// Null when no document pane is active or its active content is not a QueryWindow, so
        /// every caller checks for null before using it.
        /// </summary>
        QueryWindow ActiveQueryWindow
        {
            get { return dockPanel.ActiveDocumentPane == null ? null : dockPanel.ActiveDocumentPane.ActiveContent as QueryWindow; }
        }

        /// <summary>
        /// Wraps a control in a dock window that hides instead of closing, so the control and its
        /// content survive being closed; given a pane, the window is added to that pane, otherwise
        /// it docks by dockState.
        /// </summary>
        DockContent CreateToolWindow(string text, Control control, DockState dockState, DockPane pane)
        {
            DockContent window = new DockContent();
            window.Text = text;
            window.TabText = text;
            window.HideOnClose = true;
            control.Dock = DockStyle.Fill;
            window.Controls.Add(control);
            if (pane == null)
                window.Show(dockPanel, dockState);
            else
                window.Show(pane, null);
            return window;
        }

        /// <summary>
        /// A new window takes the current connection, which is null before Connect; Connect later
        /// updates every open window.
        /// </summary>
        QueryWindow CreateQueryWindow(string text)
        {
            QueryWindow window = new QueryWindow();
            window.Text = text;
            window.TabText = text;
            window.m_Connection = m_Connection;
            window.Show(dockPanel, DockState.Document);
            return window;
        }

        /// <summary>
        /// Results and Trace are shown first because Messages and Statistics are added to the
        /// Results pane and Context and Parse Tree to the Trace pane; the Activate calls pick the
        /// visible tab of each pane and end on the query window.
        /// </summary>
        void MainForm_Load(object sender, EventArgs e)
        {
            m_QueryWindow = CreateQueryWindow("Query");
            m_ResultsWindow = new ResultsWindow();
            m_ResultsWindow.Text = "Results";
            m_ResultsWindow.TabText = "Results";
            m_ResultsWindow.VirtualGrid = new VirtualGrid(m_ResultsWindow.DataGridView);
            m_ResultsWindow.DebugWatch = new DebugWatch();
            m_ResultsWindow.Show(dockPanel, DockState.DockBottom);
            CreateToolWindow("Messages", richTextBoxMessages, DockState.DockBottom, m_ResultsWindow.Pane);
            CreateToolWindow("Statistics", richTextBoxStatistics, DockState.DockBottom, m_ResultsWindow.Pane);
            m_ResultsWindow.Activate();
            m_TraceWindow = new TraceWindow();
            m_TraceWindow.Text = "Trace";
            m_TraceWindow.TabText = "Trace";
            m_TraceWindow.Show(dockPanel, DockState.DockRight);
            m_TraceWatcher.TreeGridView = m_TraceWindow.TreeGridViewTrace;
            CreateToolWindow("Context", listViewContext, DockState.DockRight, m_TraceWindow.Pane);
            CreateToolWindow("Parse Tree", treeViewParse, DockState.DockRight, m_TraceWindow.Pane);
            m_TraceWindow.Activate();
            // A failed load of the command-line file only writes a message; the window stays as
            // the empty Query window.
            if (m_Args.Length > 0)
                LoadOrSaveQuery(m_QueryWindow, m_Args[0], false);
            m_QueryWindow.Activate();
        }

        void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Each query window is activated first, since its save prompt saves the active one.
            foreach (IDockContent content in dockPanel.DocumentsToArray())
            {
                content.DockHandler.Activate();
                content.DockHandler.Form.Close();
            }
            // The server trace is stopped once the documents are closed; StartTrace is the only
            // place that also drops it.
            if (m_Trace != null)
                m_Trace.Stop();
        }

        // Reads the file into the window, or writes the window's text to it; a file that can't be
        // read or written is reported in Messages and leaves the window as it was.
        void LoadOrSaveQuery(QueryWindow window, string path, bool save)
        {
            try
            {
                if (save)
                    window.MDXEditor.SaveFile(path, RichTextBoxStreamType.PlainText);
                else
                    window.MDXEditor.LoadFile(path, RichTextBoxStreamType.PlainText);
                // Reached only on success: Tag keeps the full path that Save reuses, the title and
                // tab show just the file name, so a path ending in sales.mdx shows as sales.mdx,
                // and Changed is cleared.
                window.Tag = path;
                window.Text = Path.GetFileName(path);
                window.Changed = false;
                window.TabText = window.Text;
            }
            catch (Exception ex)
            {
                m_MessageLog.WriteErrorMessage(ex.Message);
            }
        }

        void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateQueryWindow(string.Format("Query{0}", ++m_QueryCount));
        }

        void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "MDX files (*.mdx)|*.mdx|All files (*.*)|*.*";
            // The window is created before loading, so a file that fails to load still leaves an
            // empty window titled with its file name.
            if (dialog.ShowDialog(this) == DialogResult.OK)
                LoadOrSaveQuery(CreateQueryWindow(Path.GetFileName(dialog.FileName)), dialog.FileName, false);
        }

        void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            QueryWindow window = ActiveQueryWindow;
            if (window == null)
                return;
            // A null Tag means the window was never loaded or saved, so Save falls back to Save As
            // to ask for a path.
            if (window.Tag == null)
                saveAsToolStripMenuItem_Click(sender, e);
            else
                LoadOrSaveQuery(window, window.Tag.ToString(), true);
        }

        internal void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            QueryWindow window = ActiveQueryWindow;
            if (window == null)
                return;
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "MDX files (*.mdx)|*.mdx|All files (*.*)|*.*";
            // A never-saved window suggests its title plus .mdx, e.g. Query2.mdx; a saved one
            // already has the file name, extension included, as its title.
            dialog.FileName = window.Tag == null ? window.Text + ".mdx" : window.Text;
            if (dialog.ShowDialog(this) == DialogResult.OK)
                LoadOrSaveQuery(window, dialog.FileName, true);
        }

        void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ActiveQueryWindow != null)
                ActiveQueryWindow.Close();
        }

        /// <summary>
        /// The new connection is fully built before the old one is touched, so a failure at any
        /// step leaves the current connection and trace in place and is only written to Messages.
        /// </summary>
        void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ConnectDialog dialog = new ConnectDialog();
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;
            try
            {
                Connection connection = new Connection();
                connection.ServerName = dialog.ServerName;
                // Two ADOMD connections come from the same string: one for metadata lookups such
                // as the cube list, one that RunQuery and debugging use.
                connection.MetadataConnection = new AdomdConnection(dialog.GetConnectionString());
                connection.MetadataConnection.Open();
                connection.QueryConnection = new AdomdConnection(dialog.GetConnectionString());
                connection.QueryConnection.Open();
                connection.CurrentCatalog = connection.MetadataConnection.Database;
                connection.CurrentCube = dialog.Cube;
                // An empty cube name in the dialog means the first cube the metadata connection
                // lists for the current catalog.
                if (connection.CurrentCube.Length == 0)
                    connection.CurrentCube = ConnectDialog.GetNames(connection.MetadataConnection, "MDSCHEMA_CUBES", connection.CurrentCatalog, "CUBE_NAME")[0];
                // Two AMO servers are connected by server name alone: one is handed to Query and
                // TraceWatcher, the other owns the trace.
                connection.AMOConnection = new Server();
                connection.AMOConnection.Connect("Data Source=" + connection.ServerName);
                connection.TraceConnection = new Server();
                connection.TraceConnection.Connect("Data Source=" + connection.ServerName);
                if (m_Connection != null)
                {
                    if (m_Trace != null)
                        m_Trace.Stop();
                    // Clearing m_Trace here means StartTrace won't stop or drop the old trace
                    // again through the new server.
                    m_Trace = null;
                    m_Connection.QueryConnection.Close();
                    m_Connection.MetadataConnection.Close();
                }
                m_Connection = connection;
                // Every open query window is switched to the new connection, not only the active
                // one.
                foreach (IDockContent content in dockPanel.Documents)
                {
                    if (content is QueryWindow)
                        (content as QueryWindow).m_Connection = connection;
                }
                m_TraceWatcher.m_AMO = connection.AMOConnection;
                StartTrace();
                Text = string.Format("Query Tool - {0} - {1} - {2}", connection.ServerName, connection.CurrentCatalog, connection.CurrentCube);
                m_MessageLog.WriteMessage(string.Format("Connected to {0}, catalog {1}, cube {2}", connection.ServerName, connection.CurrentCatalog, connection.CurrentCube));
            }
            catch (Exception ex)
            {
                m_MessageLog.WriteErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Starts a trace on the server with the events and columns of the program's TracerSetting,
        /// replacing the one running.
        /// </summary>
        void StartTrace()
        {
            // A trace already running is stopped and dropped from the server before the new one is
            // added; the GUID suffix gives each added trace a distinct name.
            if (m_Trace != null)
            {
                m_Trace.Stop();
                m_Trace.Drop();
            }
            m_Trace = m_Connection.TraceConnection.Traces.Add("QueryTool " + Guid.NewGuid());
            foreach (TraceEventClass eventClass in m_TracerSetting.EventTypeList)
            {
                TraceEvent traceEvent = m_Trace.Events.Add(eventClass);
                // Every chosen column is added to every chosen event; each name is parsed as a
                // TraceColumn member, and Enum.Parse throws on a name that is not one.
                foreach (string column in m_TracerSetting.PropertyList)
                    traceEvent.Columns.Add((TraceColumn)Enum.Parse(typeof(TraceColumn), column));
            }
            // The handler is attached and Update sends the definition to the server before Start,
            // so events arrive only for the complete definition.
            m_Trace.OnEvent += Trace_OnEvent;
            m_Trace.Update();
            m_Trace.Start();
        }

        /// <summary>
        /// Routes each event class to its TraceWatcher handler; both subcube classes share one
        /// handler, and classes not listed are ignored.
        /// </summary>
        void Trace_OnEvent(object sender, TraceEventArgs e)
        {
            switch (e.EventClass)
            {
                case TraceEventClass.QueryBegin:
                    m_TraceWatcher.OnQueryBegin(e);
                    break;
                case TraceEventClass.QueryEnd:
                    m_TraceWatcher.OnQueryEnd(e);
                    break;
                case TraceEventClass.QuerySubcube:
                case TraceEventClass.QuerySubcubeVerbose:
                    m_TraceWatcher.OnQuerySubcubeExEnd(e);
                    break;
                case TraceEventClass.ProgressReportEnd:
                    // Progress-report ends are passed on only when their text ends in partition.
                    // or aggregation.; null text is skipped.
                    if (e.TextData != null && (e.TextData.EndsWith("partition.") || e.TextData.EndsWith("aggregation.")))
                        m_TraceWatcher.OnPartitionQuery(e);
                    break;
                case TraceEventClass.CalculateNonEmptyBegin:
                    m_TraceWatcher.OnNonEmptyBegin(e);
                    break;
                case TraceEventClass.CalculateNonEmptyEnd:
                    m_TraceWatcher.OnNonEmptyEnd(e);
                    break;
                case TraceEventClass.ExecuteMdxScriptBegin:
                    m_TraceWatcher.OnExecuteMdxScriptBegin(e);
                    break;
                case TraceEventClass.ExecuteMdxScriptEnd:
                    m_TraceWatcher.OnExecuteMdxScriptEnd(e);
                    break;
                case TraceEventClass.SerializeResultsBegin:
                    m_TraceWatcher.OnSerializeBegin(e);
                    break;
                case TraceEventClass.SerializeResultsEnd:
                    m_TraceWatcher.OnSerializeEnd(e);
                    break;
            }
        }

        void traceSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The trace restarts only when the dialog returns true and a connection exists;
            // otherwise the new settings wait for the next Connect, whose StartTrace reads them.
            if (TracerSettingDialog.StartDialog(this, m_TracerSetting) && m_Connection != null)
                StartTrace();
        }

        /// <summary>
        /// Runs the text through Query into the Results grid; the trace shows it under the given
        /// description.
        /// </summary>
        void RunQuery(string queryText, List<MDXParameter> parameters, string description)
        {
            if (m_Connection == null)
            {
                m_MessageLog.WriteErrorMessage("Not connected: use Connect first");
                return;
            }
            // The description is queued with TraceWatcher only when a trace exists and its
            // settings include QueryBegin, the event that OnQueryBegin receives.
            if (m_Trace != null && m_TracerSetting.EventTypeList.Contains(TraceEventClass.QueryBegin))
                m_TraceWatcher.AddWatchQuery(description);
            // Statistics from the previous run are cleared before this run starts.
            m_PerfStats.Clear();
            m_Query.RunAndDisplay(m_Connection.QueryConnection, m_Connection.AMOConnection, m_Connection.ServerName, queryText, parameters, m_ResultsWindow.VirtualGrid, m_ResultsWindow);
        }

        internal void toolStripButtonExecute_Click(object sender, EventArgs e)
        {
            QueryWindow window = ActiveQueryWindow;
            // Execute does nothing while Query reports a run in progress; the description is the
            // window title and the time, e.g. Query 2:15:07 PM under an English culture.
            if (window != null && !m_Query.IsBusy)
                RunQuery(window.MDXEditor.Text, null, string.Format("{0} {1:T}", window.Text, DateTime.Now));
        }

        void toolStripButtonCancel_Click(object sender, EventArgs e)
        {
            // Goes straight to Query, whether or not a run is in progress.
            m_Query.Cancel();
        }

        /// <summary>
        /// Parses the active query; with colour true the editor is coloured and a syntax error gets
        /// a wiggly line. The tree of a parsed query fills the Parse Tree window.
        /// </summary>
        MDXNode ParseQuery(QueryWindow window, bool colour)
        {
            MdxEditor editor = window.MDXEditor;
            // Parse passes true and Debug Start passes false; with false a DelayedTextBoxSource is
            // used in place of the plain TextBoxSource.
            TextBoxSource source = colour ? new TextBoxSource(editor, new Locator()) : new DelayedTextBoxSource(editor, new Locator());
            (editor.Tag as WigglyLinesPainter).Clear();
            // The Changed flag and caret are saved because the source works on the editor during
            // parsing; the finally block puts both back and repaints whether or not parsing
            // succeeds.
            bool changed = window.Changed;
            int selectionStart = editor.SelectionStart;
            treeViewParse.Nodes.Clear();
            try
            {
                MDXNode node = new Parser(editor.Text, source).Parse();
                AddParseTreeNode(treeViewParse.Nodes, node);
                treeViewParse.ExpandAll();
                return node;
            }
            catch (MDXParserException ex)
            {
                m_MessageLog.WriteErrorMessage(ex.Message);
                return null;
            }
            finally
            {
                editor.Select(selectionStart, 0);
                window.Changed = changed;
                editor.Invalidate();
            }
        }

        /// <summary>
        /// Recursively mirrors the MDX tree, keeping each MDXNode in its TreeNode's Tag so AddWatch
        /// can find the selected expression and its enclosing calculated member.
        /// </summary>
        void AddParseTreeNode(TreeNodeCollection nodes, MDXNode node)
        {
            TreeNode treeNode = nodes.Add(node.GetLabel());
            treeNode.Tag = node;
            foreach (MDXNode child in node.GetChildren())
                AddParseTreeNode(treeNode.Nodes, child);
        }

        internal void toolStripButtonParse_Click(object sender, EventArgs e)
        {
            QueryWindow window = ActiveQueryWindow;
            if (window != null && ParseQuery(window, true) != null)
                m_MessageLog.WriteMessage("Query parsed successfully");
        }

        void startDebugToolStripMenuItem_Click(object sender, EventArgs e)
        {
            QueryWindow window = ActiveQueryWindow;
            if (window == null)
                return;
            if (m_Connection == null)
            {
                m_MessageLog.WriteErrorMessage("Not connected: use Connect first");
                return;
            }
            // Only a query that parses to a SELECT can be debugged; anything else stops here
            // silently, a parse error having already been written by ParseQuery.
            MDXSelectNode select = ParseQuery(window, false) as MDXSelectNode;
            if (select == null)
                return;
            try
            {
                // Any earlier session is ended first so its context is cleared before a new
                // QueryContext takes the same list view.
                endDebugToolStripMenuItem_Click(sender, e);
                m_QueryContext = new QueryContext();
                m_QueryContext.m_ListView = listViewContext;
                m_QueryContext.SetSelect(select, m_Connection.QueryConnection, select.Cube);
                m_DebugSelect = select;
                m_MessageLog.WriteMessage("Debugging started");
            }
            catch (Exception ex)
            {
                m_MessageLog.WriteErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Needs a debug session and a selected parse-tree node that is an expression inside a
        /// calculated member; the watch query is built from the debugged SELECT and run with its
        /// parameters like a normal query, listed in the trace as Watch plus the member name. Add
        /// Watch passes false and Add Object Watch passes true.
        /// </summary>
        void AddWatch(bool watchObject)
        {
            TreeNode treeNode = treeViewParse.SelectedNode;
            MDXExpNode expression = treeNode == null ? null : treeNode.Tag as MDXExpNode;
            string calcMemberName = m_CodeGenerator.GetCalcMemberName(treeNode);
            if (m_DebugSelect == null || expression == null || calcMemberName == null)
            {
                m_MessageLog.WriteErrorMessage("Start debugging, then select an expression inside a calculated member");
                return;
            }
            try
            {
                DebugWatch watch = m_ResultsWindow.DebugWatch;
                watch.Update(expression, m_CodeGenerator.GetCalcMemberParentName(treeNode), calcMemberName, watchObject);
                RunQuery(watch.BuildMDX(m_DebugSelect, m_DebugSelect.Cube), m_DebugSelect.Params, "Watch " + calcMemberName);
            }
            catch (Exception ex)
            {
                m_MessageLog.WriteErrorMessage(ex.Message);
            }
        }

        void addWatchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddWatch(false);
        }

        void addObjectWatchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddWatch(true);
        }

        void endDebugToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Without a session there is nothing to clear and no message is written.
            if (m_QueryContext == null)
                return;
            try
            {
                m_QueryContext.Clear();
                m_MessageLog.WriteMessage("Debugging ended");
            }
            catch (Exception ex)
            {
                m_MessageLog.WriteErrorMessage(ex.Message);
            }
            // Both debug fields are reset even when clearing the context throws, so a failed Clear
            // still ends the session.
            m_QueryContext = null;
            m_DebugSelect = null;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the timer is disposed here; with disposing false, as from a finalizer, managed
            // objects are left alone.
            if (disposing)
                m_Timer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and wires menu items and toolbar buttons to the same click
        /// handlers. The F5 and Ctrl+P on Execute and Parse are display strings; unlike New, Open
        /// and Save, these items get no ShortcutKeys here. The fill panel is added before the
        /// strips, so the menu and toolbar dock at the top first and the panel fills the space
        /// left.
        /// </summary>
        void InitializeComponent()
        {
            dockPanel = new DockPanel();
            menuStrip1 = new MenuStrip();
            fileToolStripMenuItem = new ToolStripMenuItem();
            newToolStripMenuItem = new ToolStripMenuItem();
            openToolStripMenuItem = new ToolStripMenuItem();
            saveToolStripMenuItem = new ToolStripMenuItem();
            saveAsToolStripMenuItem = new ToolStripMenuItem();
            closeToolStripMenuItem = new ToolStripMenuItem();
            queryToolStripMenuItem = new ToolStripMenuItem();
            connectToolStripMenuItem = new ToolStripMenuItem();
            executeToolStripMenuItem = new ToolStripMenuItem();
            cancelToolStripMenuItem = new ToolStripMenuItem();
            parseToolStripMenuItem = new ToolStripMenuItem();
            traceSettingsToolStripMenuItem = new ToolStripMenuItem();
            debugToolStripMenuItem = new ToolStripMenuItem();
            startDebugToolStripMenuItem = new ToolStripMenuItem();
            addWatchToolStripMenuItem = new ToolStripMenuItem();
            addObjectWatchToolStripMenuItem = new ToolStripMenuItem();
            endDebugToolStripMenuItem = new ToolStripMenuItem();
            toolStrip1 = new ToolStrip();
            toolStripButtonConnect = new ToolStripButton();
            toolStripButtonNew = new ToolStripButton();
            toolStripButtonOpen = new ToolStripButton();
            toolStripButtonSave = new ToolStripButton();
            toolStripButtonExecute = new ToolStripButton();
            toolStripButtonCancel = new ToolStripButton();
            toolStripButtonParse = new ToolStripButton();
            richTextBoxMessages = new RichTextBox();
            richTextBoxStatistics = new RichTextBox();
            listViewContext = new ListView();
            treeViewParse = new TreeView();
            menuStrip1.SuspendLayout();
            toolStrip1.SuspendLayout();
            SuspendLayout();
            dockPanel.Dock = DockStyle.Fill;
            dockPanel.DockRightPortion = 0.35;
            dockPanel.DocumentStyle = DocumentStyle.DockingWindow;
            dockPanel.Name = "dockPanel";
            dockPanel.Theme = new PlainTheme();
            menuStrip1.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem, queryToolStripMenuItem, debugToolStripMenuItem });
            menuStrip1.Name = "menuStrip1";
            fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { newToolStripMenuItem, openToolStripMenuItem, saveToolStripMenuItem, saveAsToolStripMenuItem, closeToolStripMenuItem });
            fileToolStripMenuItem.Text = "&File";
            newToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.N;
            newToolStripMenuItem.Text = "&New";
            newToolStripMenuItem.Click += newToolStripMenuItem_Click;
            openToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.O;
            openToolStripMenuItem.Text = "&Open...";
            openToolStripMenuItem.Click += openToolStripMenuItem_Click;
            saveToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.S;
            saveToolStripMenuItem.Text = "&Save";
            saveToolStripMenuItem.Click += saveToolStripMenuItem_Click;
            saveAsToolStripMenuItem.Text = "Save &As...";
            saveAsToolStripMenuItem.Click += saveAsToolStripMenuItem_Click;
            closeToolStripMenuItem.Text = "&Close";
            closeToolStripMenuItem.Click += closeToolStripMenuItem_Click;
            queryToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { connectToolStripMenuItem, executeToolStripMenuItem, cancelToolStripMenuItem, parseToolStripMenuItem, traceSettingsToolStripMenuItem });
            queryToolStripMenuItem.Text = "&Query";
            connectToolStripMenuItem.Text = "C&onnect...";
            connectToolStripMenuItem.Click += connectToolStripMenuItem_Click;
            executeToolStripMenuItem.ShortcutKeyDisplayString = "F5";
            executeToolStripMenuItem.Text = "&Execute";
            executeToolStripMenuItem.Click += toolStripButtonExecute_Click;
            cancelToolStripMenuItem.Text = "&Cancel";
            cancelToolStripMenuItem.Click += toolStripButtonCancel_Click;
            parseToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+P";
            parseToolStripMenuItem.Text = "&Parse";
            parseToolStripMenuItem.Click += toolStripButtonParse_Click;
            traceSettingsToolStripMenuItem.Text = "&Trace Settings...";
            traceSettingsToolStripMenuItem.Click += traceSettingsToolStripMenuItem_Click;
            debugToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { startDebugToolStripMenuItem, addWatchToolStripMenuItem, addObjectWatchToolStripMenuItem, endDebugToolStripMenuItem });
            debugToolStripMenuItem.Text = "&Debug";
            startDebugToolStripMenuItem.Text = "&Start";
            startDebugToolStripMenuItem.Click += startDebugToolStripMenuItem_Click;
            addWatchToolStripMenuItem.Text = "Add &Watch";
            addWatchToolStripMenuItem.Click += addWatchToolStripMenuItem_Click;
            addObjectWatchToolStripMenuItem.Text = "Add &Object Watch";
            addObjectWatchToolStripMenuItem.Click += addObjectWatchToolStripMenuItem_Click;
            endDebugToolStripMenuItem.Text = "&End";
            endDebugToolStripMenuItem.Click += endDebugToolStripMenuItem_Click;
            toolStrip1.Items.AddRange(new ToolStripItem[] { toolStripButtonConnect, toolStripButtonNew, toolStripButtonOpen, toolStripButtonSave, toolStripButtonExecute, toolStripButtonCancel, toolStripButtonParse });
            toolStrip1.Name = "toolStrip1";
            toolStripButtonConnect.Text = "Connect";
            toolStripButtonConnect.Click += connectToolStripMenuItem_Click;
            toolStripButtonNew.Text = "New";
            toolStripButtonNew.Click += newToolStripMenuItem_Click;
            toolStripButtonOpen.Text = "Open";
            toolStripButtonOpen.Click += openToolStripMenuItem_Click;
            toolStripButtonSave.Text = "Save";
            toolStripButtonSave.Click += saveToolStripMenuItem_Click;
            toolStripButtonExecute.Text = "Execute";
            toolStripButtonExecute.Click += toolStripButtonExecute_Click;
            toolStripButtonCancel.Text = "Cancel";
            toolStripButtonCancel.Click += toolStripButtonCancel_Click;
            toolStripButtonParse.Text = "Parse";
            toolStripButtonParse.Click += toolStripButtonParse_Click;
            richTextBoxMessages.Name = "richTextBoxMessages";
            richTextBoxMessages.ReadOnly = true;
            richTextBoxStatistics.Font = new Font("Courier New", 9F);
            richTextBoxStatistics.Name = "richTextBoxStatistics";
            richTextBoxStatistics.ReadOnly = true;
            listViewContext.Columns.Add("Hierarchy", 150);
            listViewContext.Columns.Add("Member", 150);
            listViewContext.Name = "listViewContext";
            listViewContext.View = View.Details;
            treeViewParse.HideSelection = false;
            treeViewParse.Name = "treeViewParse";
            ClientSize = new Size(1200, 760);
            Controls.Add(dockPanel);
            Controls.Add(toolStrip1);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Name = "MainForm";
            Text = "Query Tool";
            Load += MainForm_Load;
            FormClosing += MainForm_FormClosing;
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
