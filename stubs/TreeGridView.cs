// Stand-in for the TreeGridView control (AdvancedDataGridView), which is not served.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AdvancedDataGridView
{
    // A node has a grid row only while all its ancestors are expanded.
    public class TreeGridView : DataGridView
    {
        TreeGridNodeCollection m_Nodes;

        public TreeGridView()
        {
            m_Nodes = new TreeGridNodeCollection(this, null);
        }

        public ImageList ImageList { get; set; }

        public TreeGridNodeCollection Nodes
        {
            get { return m_Nodes; }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            // Mono leaves ColumnHeader-sized columns out of the Fill sum, so they would overflow.
            foreach (DataGridViewColumn column in Columns)
                if (column.AutoSizeMode == DataGridViewAutoSizeColumnMode.ColumnHeader)
                    column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            base.OnHandleCreated(e);
        }

        public TreeGridNode GetNodeForRow(DataGridViewRow row)
        {
            return row == null ? null : row.Tag as TreeGridNode;
        }

        // The node shown in a cell of the tree column, else null.
        TreeGridNode TreeNodeAt(int columnIndex, int rowIndex)
        {
            bool tree = rowIndex >= 0 && columnIndex >= 0 && Columns[columnIndex] is TreeGridColumn;
            return tree ? GetNodeForRow(Rows[rowIndex]) : null;
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            TreeGridNode node = TreeNodeAt(e.ColumnIndex, e.RowIndex);
            if (node == null || e.Handled)
                return;
            Rectangle r = e.CellBounds;
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            using (Brush back = new SolidBrush(selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor))
            {
                e.Graphics.FillRectangle(back, r);
            }
            int x = r.X + node.Level * 16 + 2;
            int y = r.Y + (r.Height - 9) / 2;
            if (node.Nodes.m_List.Count > 0)
            {
                // +/- glyph
                e.Graphics.DrawRectangle(Pens.Gray, x, y, 8, 8);
                e.Graphics.DrawLine(Pens.Black, x + 2, y + 4, x + 6, y + 4);
                if (!node.m_Expanded)
                    e.Graphics.DrawLine(Pens.Black, x + 4, y + 2, x + 4, y + 6);
            }
            x += 12;
            Image image = ((TreeGridColumn)Columns[e.ColumnIndex]).DefaultNodeImage;
            if (ImageList != null && node.ImageIndex >= 0 && node.ImageIndex < ImageList.Images.Count)
                image = ImageList.Images[node.ImageIndex];
            if (image != null)
            {
                e.Graphics.DrawImage(image, x, r.Y + (r.Height - 16) / 2, 16, 16);
                x += 18;
            }
            Rectangle text = new Rectangle(x, r.Y, r.Right - x, r.Height);
            TextRenderer.DrawText(e.Graphics, Convert.ToString(e.FormattedValue), e.CellStyle.Font, text,
                selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            e.Handled = true;
        }

        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseDown(e);
            // A click left of the text (indent, glyph, image) toggles the node.
            TreeGridNode node = TreeNodeAt(e.ColumnIndex, e.RowIndex);
            if (node != null && e.Button == MouseButtons.Left && e.X < node.Level * 16 + 32)
                node.Toggle();
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
            if (TreeNodeAt(e.ColumnIndex, e.RowIndex) != null)
                TreeNodeAt(e.ColumnIndex, e.RowIndex).Toggle();
        }
    }

    public class TreeGridNodeCollection
    {
        TreeGridView m_Grid;
        TreeGridNode m_Owner;
        internal List<TreeGridNode> m_List = new List<TreeGridNode>();

        internal TreeGridNodeCollection(TreeGridView grid, TreeGridNode owner)
        {
            m_Grid = grid;
            m_Owner = owner;
        }

        public TreeGridNode Add(params object[] values)
        {
            TreeGridNode node = new TreeGridNode(m_Grid, m_Owner, values);
            m_List.Add(node);
            if (m_Owner == null)
                node.Show(m_Grid.Rows.Count);
            else if (m_Owner.m_Expanded)
            {
                // Rebuild the owner's visible rows, the new node's among them.
                m_Owner.Collapse();
                m_Owner.Expand();
            }
            m_Grid.Invalidate();
            return node;
        }
    }

    /// <summary>
    /// Here a node is a separate object that gets a row only while shown and is found back through
    /// Row.Tag, whereas in the library TreeGridNode is itself a DataGridViewRow.
    /// </summary>
    public class TreeGridNode
    {
        TreeGridView m_Grid;
        TreeGridNode m_Parent;
        object[] m_Values;
        TreeGridNodeCollection m_Nodes;
        DataGridViewRow m_Row;
        internal bool m_Expanded;

        internal TreeGridNode(TreeGridView grid, TreeGridNode parent, object[] values)
        {
            m_Grid = grid;
            m_Parent = parent;
            m_Values = values;
            m_Nodes = new TreeGridNodeCollection(grid, this);
            ImageIndex = -1;
        }

        public TreeGridNodeCollection Nodes
        {
            get { return m_Nodes; }
        }

        public object Tag { get; set; }

        public int ImageIndex { get; set; }

        public int Level
        {
            get { return m_Parent == null ? 0 : m_Parent.Level + 1; }
        }

        public void Expand()
        {
            if (m_Expanded)
                return;
            m_Expanded = true;
            if (m_Row != null)
            {
                int index = m_Row.Index + 1;
                foreach (TreeGridNode child in m_Nodes.m_List)
                    index = child.Show(index);
            }
            m_Grid.Invalidate();
        }

        public void Collapse()
        {
            m_Expanded = false;
            foreach (TreeGridNode child in m_Nodes.m_List)
                child.Hide();
            m_Grid.Invalidate();
        }

        internal void Toggle()
        {
            if (m_Expanded)
                Collapse();
            else
                Expand();
        }

        // Inserts this node's row (and its expanded descendants) at index; returns the index after them.
        internal int Show(int index)
        {
            m_Grid.Rows.Insert(index, m_Values);
            m_Row = m_Grid.Rows[index];
            m_Row.Tag = this;
            index++;
            if (m_Expanded)
                foreach (TreeGridNode child in m_Nodes.m_List)
                    index = child.Show(index);
            return index;
        }

        internal void Hide()
        {
            foreach (TreeGridNode child in m_Nodes.m_List)
                child.Hide();
            if (m_Row != null && m_Row.DataGridView != null)
                m_Grid.Rows.Remove(m_Row);
            m_Row = null;
        }
    }

    public class TreeGridColumn : DataGridViewTextBoxColumn
    {
        public TreeGridColumn()
        {
            CellTemplate = new TreeGridCell();
        }

        public Image DefaultNodeImage { get; set; }
    }

    public class TreeGridCell : DataGridViewTextBoxCell
    {
        // The whole tree cell is content, so a click anywhere on it raises CellContentClick.
        protected override Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
        {
            return new Rectangle(0, 0, OwningColumn.Width, DataGridView.Rows[rowIndex].Height);
        }
    }
}
