/*
 * Checks the tree of timings that a TraceWatcher builds from synthetic trace events by reading
 * back every grid row as a "label|duration|ratio to total|ratio to parent" string. Each test gets
 * a fresh grid with one tree column and three text columns, wired to a fresh watcher in the
 * constructor. The tests cover a full query timeline, events that must leave no row, and how
 * children past the hundredth are collapsed into a single row.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AdvancedDataGridView;
using Microsoft.AnalysisServices;
using Xunit;

namespace MDXStudio.Tests
{
    // Needs a display: run under xvfb-run
    public class TraceWatcherTests
    {
        TreeGridView m_Grid = new TreeGridView();
        TraceWatcher m_Watcher = new TraceWatcher();

        public TraceWatcherTests()
        {
            // Column 0 holds the node label; the three text columns hold duration, ratio to total
            // and ratio to parent, in the order Rows reads them.
            m_Grid.Columns.Add(new TreeGridColumn());
            for (int i = 0; i < 3; i++)
            {
                m_Grid.Columns.Add(new DataGridViewTextBoxColumn());
            }
            // Without this the grid's blank new-row placeholder would be enumerated by Rows as an
            // extra row.
            m_Grid.AllowUserToAddRows = false;
            m_Grid.CreateControl();
            m_Watcher.TreeGridView = m_Grid;
        }

        /// <summary>
        /// Name defaults to null while the other strings default to empty, matching how the tests
        /// leave ObjectName unset.
        /// </summary>
        static TraceEventArgs Event(TraceEventSubclass subclass, long duration = 0, string text = "", string name = null, string path = "")
        {
            return new TraceEventArgs { EventSubclass = subclass, Duration = duration, TextData = text, ObjectName = name, ObjectPath = path };
        }

        static void ExpandAll(TreeGridNode node)
        {
            node.Expand();
            foreach (TreeGridNode child in node.Nodes.m_List)
            {
                ExpandAll(child);
            }
        }

        // Every row as "label|duration|ratio to total|ratio to parent"
        List<string> Rows()
        {
            // Children of collapsed nodes have no grid rows, so every root is expanded recursively
            // before m_Grid.Rows is read.
            foreach (TreeGridNode node in m_Grid.Nodes.m_List.ToArray())
            {
                ExpandAll(node);
            }
            List<string> rows = new List<string>();
            foreach (DataGridViewRow row in m_Grid.Rows)
            {
                // string.Join renders null cell values as empty strings, which is why a root row
                // ends in "||".
                rows.Add(string.Join("|", row.Cells[0].Value, row.Cells[1].Value, row.Cells[2].Value, row.Cells[3].Value));
            }
            return rows;
        }

        static string Ratios(float total, float parent)
        {
            // The "p" format multiplies by 100 with two decimals, so 0.3 becomes 30.00 with the
            // culture's percent sign.
            return string.Format("{0:p}|{1:p}", total, parent);
        }

        [Fact]
        public void BuildsTimingTree()
        {
            // Events only produce rows once a watch query exists; the second test checks the
            // unwatched case.
            m_Watcher.AddWatchQuery("Query 1");
            m_Watcher.OnQueryBegin(Event(TraceEventSubclass.QueryCellsBegin));
            m_Watcher.OnPartitionQuery(Event(TraceEventSubclass.NonCacheData, 0, "Started reading data from the 'Sales 2024' partition.", "Sales 2024"));
            // The two identical partition reads are expected to merge into one "(2 times)" row.
            m_Watcher.OnPartitionQuery(Event(TraceEventSubclass.NonCacheData, 0, "Started reading data from the 'Sales 2024' partition.", "Sales 2024"));
            m_Watcher.OnPartitionQuery(Event(TraceEventSubclass.NonCacheData, 0, "Started reading data from the 'Agg 1' aggregation.", "Agg 1"));
            // Duration 30 against the query's total of 100 gives the 0.3 ratio to total expected
            // below.
            m_Watcher.OnQuerySubcubeExEnd(Event(TraceEventSubclass.SubcubeVerboseEnd, 30, "", null, "Sales DB.Sales.Internet Sales"));
            Server server = new Server();
            Database database = new Database { Name = "Sales DB" };
            Cube cube = new Cube { Name = "Sales" };
            cube.MeasureGroups.Add(new MeasureGroup { Name = "Internet Sales" });
            database.Cubes.Add(cube);
            server.Databases.Add(database);
            // The cache row expected below names the measure group 'Internet Sales', which this
            // server object supplies.
            m_Watcher.m_AMO = server;
            m_Watcher.OnQuerySubcubeExEnd(Event(TraceEventSubclass.CacheData, 0, "", null, "Server.Sales DB.Sales.Internet Sales"));
            m_Watcher.OnSerializeBegin(Event(TraceEventSubclass.MdxQuery));
            // Serialize takes 20 of 100, giving 0.2 against both the total and its parent.
            m_Watcher.OnSerializeEnd(Event(TraceEventSubclass.MdxQuery, 20));
            m_Watcher.OnQueryEnd(Event(TraceEventSubclass.MdxQuery, 100));
            Assert.Equal(new[] {
                "Query 1|100||",
                "Calculate axes|0|" + Ratios(0, 0),
                "SE query to Measure Group|30|" + Ratios(0.3f, 0),
                "Partition 'Sales 2024' (2 times)|0|" + Ratios(0, 0),
                "Aggregation 'Agg 1'|0|" + Ratios(0, 0),
                "Cache from Measure Group 'Internet Sales'|0|" + Ratios(0, 0),
                "Serialize results|20|" + Ratios(0.2f, 0.2f) }, Rows());
        }

        [Fact]
        public void IgnoresUnwatchedAndUnmatchedEvents()
        {
            m_Watcher.OnQueryBegin(Event(TraceEventSubclass.MdxQuery));
            m_Watcher.OnQueryEnd(Event(TraceEventSubclass.MdxQuery, 5));
            Assert.Empty(Rows());
            m_Watcher.AddWatchQuery("Query 2");
            m_Watcher.OnQueryBegin(Event(TraceEventSubclass.MdxQuery));
            // A serialize end with no matching begin must add no row, so only the query row
            // remains.
            m_Watcher.OnSerializeEnd(Event(TraceEventSubclass.MdxQuery, 20));
            m_Watcher.OnQueryEnd(Event(TraceEventSubclass.MdxQuery, 40));
            Assert.Equal(new[] { "Query 2|40||" }, Rows());
        }

        [Fact]
        public void SuppressesChildrenAfterHundred()
        {
            foreach (int count in new[] { 100, 101 })
            {
                TWNonEmpty parent = new TWNonEmpty(null);
                for (int i = 0; i < count; i++)
                {
                    parent.Add(new TWPartition(null) { PartitionName = "P" + i, Duration = i });
                }
                m_Grid.Rows.Clear();
                m_Grid.Nodes.m_List.Clear();
                parent.Visualize(m_Grid.Nodes.Add("root", "", "", ""));
                List<string> rows = Rows();
                // One row sits between the root and the first partition, so 100 children give 102
                // rows and 101 give 103, the last being the suppression row.
                Assert.Equal(102 + count - 100, rows.Count);
                // "Partition 'P99'|99|" is exactly 19 characters, so the ratio cells are ignored.
                Assert.Equal("Partition 'P99'|99|", rows[101].Substring(0, 19));
                // Only with 101 children does the last row become the suppression row, and its 100
                // equals the duration of the single hidden child, P100.
                Assert.Equal(count == 101, rows[rows.Count - 1].StartsWith("More nodes suppressed|100|"));
            }
        }
    }
}
