/*
 * Shows an ADOMD cell set in a DataGridView in virtual mode. Redraw clears the grid and sizes it
 * from the first two axes. The grid then calls CellValueNeeded, which must be wired to its event,
 * for each visible cell. That handler maps the grid position to a blank corner, a member caption
 * or a cell value.
 */
using System.Windows.Forms;
using Microsoft.AnalysisServices.AdomdClient;

namespace MDXStudio
{
    /// <summary>
    /// Shows a cell set in a DataGridView in virtual mode: a header row per hierarchy on axis 0, a
    /// header column per hierarchy on axis 1, then one cell per pair of positions.
    /// </summary>
    class VirtualGrid
    {
        DataGridView m_Grid;
        int m_HeaderColumns;
        int m_HeaderRows;
        internal CellSet CellSetBinding;
        internal string CellProperty = "FORMATTED_VALUE";

        public VirtualGrid(DataGridView grid)
        {
            m_Grid = grid;
        }

        public void DrawCellSetInGrid(CellSet cellSet, MessageLog messageLog, bool fAppend)
        {
            CellSetBinding = cellSet;
            Redraw();
        }

        public void Redraw()
        {
            m_Grid.Rows.Clear();
            m_Grid.Columns.Clear();
            if (CellSetBinding == null)
                return;
            Axis columns = GetAxis(0);
            Axis rows = GetAxis(1);
            m_HeaderRows = CountHierarchies(columns);
            m_HeaderColumns = CountHierarchies(rows);
            // With no column axis, one data column is shown. Example: one hierarchy on columns and
            // two on rows, with 3 column positions, gives 2 + 3 = 5 columns.
            m_Grid.ColumnCount = m_HeaderColumns + (columns == null ? 1 : columns.Positions.Count);
            m_Grid.RowCount = m_HeaderRows + (rows == null ? 1 : rows.Positions.Count);
        }

        public void CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            // Example: with 2 header columns and 1 header row, grid cell (4, 0) maps to column 2
            // and row -1, giving member 0 of column position 2.
            int column = e.ColumnIndex - m_HeaderColumns;
            int row = e.RowIndex - m_HeaderRows;
            if (row < 0 && column < 0)
                e.Value = "";
            else if (row < 0)
                e.Value = GetAxis(0).Positions[column].Members[e.RowIndex].Caption;
            else if (column < 0)
                e.Value = GetAxis(1).Positions[row].Members[e.ColumnIndex].Caption;
            else
            {
                Cell cell;
                // A cell set with only one axis is indexed by ordinal alone.
                if (GetAxis(1) != null)
                    cell = CellSetBinding.Cells[column, row];
                else
                    cell = CellSetBinding.Cells[column];
                // CellProperty selects which cell property is shown; the default is the formatted
                // value.
                e.Value = cell.CellProperties[CellProperty].Value;
            }
        }

        Axis GetAxis(int index)
        {
            // Gives null for an axis the cell set does not have.
            return CellSetBinding.Axes.Count > index ? CellSetBinding.Axes[index] : null;
        }

        static int CountHierarchies(Axis axis)
        {
            // The number of hierarchies is read from the first position's members; an empty axis
            // counts as 0.
            return axis == null || axis.Positions.Count == 0 ? 0 : axis.Positions[0].Members.Count;
        }
    }
}
