/*
 * Shows a trace as a tree grid in a dockable window that hides rather than closes. Clicking a cell
 * writes the TextData of every selected row's event into the read-only text box below, in grid
 * order. Verbose subcube events get a list of pattern matches before their full text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using AdvancedDataGridView;
using Microsoft.AnalysisServices;
using System.Text.RegularExpressions;

namespace MDXStudio
{
    public partial class TraceWindow : DockContent
    {
        public TraceWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets other code in the assembly fill the grid.
        /// </summary>
        internal TreeGridView TreeGridViewTrace
        {
            get
            {
                return this.treeGridViewTrace;
            }
        }

        private void treeGridViewTrace_CellContentClick(object sender, DataGridViewCellEventArgs de)
        {
            TreeGridView traceView = sender as TreeGridView;
            textBoxFreeText.Clear();
               
            List<DataGridViewRow> list = new List<DataGridViewRow>();
            foreach (DataGridViewRow row in traceView.SelectedRows)
            {
                list.Add(row);
            }

            // SelectedRows is not kept in grid order, so rows are sorted by Index: selecting row 5
            // and then row 2 prints row 2 first.
            list.Sort(delegate(DataGridViewRow r1, DataGridViewRow r2) { return r1.Index - r2.Index; });

            // Matches a bracketed name, a colon, then either one character other than '0' or '[',
            // or a bracketed value.
            Regex r = new Regex(@"\[((\w)| |-|_)*\]:([^0\[]|(\[[^\]]*\]))");

            foreach (DataGridViewRow row in list)
            {
                TreeGridNode node = traceView.GetNodeForRow(row);
                if (node != null && node.Tag != null)
                {
                    TraceEventArgs args = node.Tag as TraceEventArgs;
                    if (args.TextData != null)
                    {
                        // The multiline TextBox breaks lines only on Environment.NewLine, not on a
                        // bare "\n".
                        string s = args.TextData.Replace("\n", Environment.NewLine);
                        if (TraceEventClass.QuerySubcubeVerbose == args.EventClass)
                        {
                            // dump the IDs
                            foreach (Match m in r.Matches(s))
                            {
                                textBoxFreeText.AppendText(m.ToString());
                                textBoxFreeText.AppendText(Environment.NewLine);
                            }
                            textBoxFreeText.AppendText(Environment.NewLine);
                        }

                        textBoxFreeText.AppendText(s);
                        textBoxFreeText.AppendText(Environment.NewLine);
                        textBoxFreeText.AppendText(Environment.NewLine);
                    }
                }
            }

            // Scrolls back to the top after the appends.
            textBoxFreeText.SelectionStart = 0;
            textBoxFreeText.ScrollToCaret();
        }
    }
}
