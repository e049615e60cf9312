/*
 * Shows a cell set in a virtual-mode DataGridView whose cell values come from an externally
 * assigned VirtualGrid. The Clear button empties the grid and the DebugWatch, if one is set.
 * InitToobarMenus fills the "Show Cell Property" drop-down with one item for each cell property of
 * the bound cell set. Choosing an item makes the VirtualGrid display that property and redraw.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.AnalysisServices.AdomdClient;
using WeifenLuo.WinFormsUI.Docking;

namespace MDXStudio
{
    public class ResultsWindow : DockContent
    {
        private IContainer components;
        private DataGridView dataGridCellSet;
        internal DebugWatch DebugWatch;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButtonClear;
        private ToolStripContainer toolStripContainer1;
        private ToolStripDropDownButton toolStripDropDownButtonShowCellProp;
        /// <summary>
        /// Has to be assigned before the grid asks for values or the menus are built, because both
        /// use it without a null check.
        /// </summary>
        internal VirtualGrid VirtualGrid;

        public ResultsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exceptions thrown by VirtualGrid are discarded here, so that cell is left without a
        /// value.
        /// </summary>
        private void dataGridCellSet_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            try
            {
                VirtualGrid.CellValueNeeded(sender, e);
            }
            catch (Exception)
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (ResultsWindow));
            dataGridCellSet = new DataGridView();
            toolStrip1 = new ToolStrip();
            toolStripButtonClear = new ToolStripButton();
            toolStripContainer1 = new ToolStripContainer();
            toolStripDropDownButtonShowCellProp = new ToolStripDropDownButton();
            ((ISupportInitialize) (dataGridCellSet)).BeginInit();
            toolStrip1.SuspendLayout();
            toolStripContainer1.ContentPanel.SuspendLayout();
            toolStripContainer1.TopToolStripPanel.SuspendLayout();
            toolStripContainer1.SuspendLayout();
            SuspendLayout();
            dataGridCellSet.AllowUserToAddRows = false;
            dataGridCellSet.AllowUserToDeleteRows = false;
            dataGridCellSet.AllowUserToResizeColumns = false;
            dataGridCellSet.AllowUserToResizeRows = false;
            dataGridCellSet.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridCellSet.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            dataGridCellSet.BackgroundColor = SystemColors.Window;
            dataGridCellSet.ColumnHeadersBorderStyle =
                DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle.BackColor = SystemColors.Control;
            dataGridViewCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F,
                                                  FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridViewCellStyle.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle.WrapMode = DataGridViewTriState.True;
            dataGridCellSet.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle;
            dataGridCellSet.ColumnHeadersHeightSizeMode =
                DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridCellSet.ColumnHeadersVisible = false;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = SystemColors.Window;
            dataGridViewCellStyle2.Font = new Font("Microsoft Sans Serif", 8.25F,
                                                   FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            dataGridCellSet.DefaultCellStyle = dataGridViewCellStyle2;
            dataGridCellSet.Dock = DockStyle.Fill;
            dataGridCellSet.Location = new Point(0, 0);
            dataGridCellSet.Name = "dataGridCellSet";
            dataGridCellSet.ReadOnly = true;
            dataGridCellSet.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = SystemColors.Control;
            dataGridViewCellStyle3.Font = new Font("Microsoft Sans Serif", 8.25F,
                                                   FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridViewCellStyle3.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
            dataGridCellSet.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            dataGridCellSet.RowHeadersVisible = false;
            dataGridCellSet.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dataGridCellSet.Size = new Size(292, 248);
            dataGridCellSet.TabIndex = 2;
            dataGridCellSet.VirtualMode = true;
            dataGridCellSet.CellValueNeeded += dataGridCellSet_CellValueNeeded;
            toolStrip1.Dock = DockStyle.None;
            toolStrip1.Items.AddRange(new ToolStripItem[] {toolStripButtonClear, toolStripDropDownButtonShowCellProp});
            toolStrip1.Location = new Point(7, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new Size(220, 25);
            toolStrip1.TabIndex = 3;
            toolStrip1.Text = "toolStrip1";
            toolStripButtonClear.Image = (Image) componentResourceManager.GetObject("toolStripButtonClear.Image");
            toolStripButtonClear.ImageTransparentColor = Color.Magenta;
            toolStripButtonClear.Name = "toolStripButtonClear";
            toolStripButtonClear.Size = new Size(52, 22);
            toolStripButtonClear.Text = "Clear";
            toolStripButtonClear.TextDirection = ToolStripTextDirection.Horizontal;
            toolStripButtonClear.Click += toolStripButtonClear_Click;
            toolStripContainer1.ContentPanel.Controls.Add(dataGridCellSet);
            toolStripContainer1.ContentPanel.Size = new Size(292, 248);
            toolStripContainer1.Dock = DockStyle.Fill;
            toolStripContainer1.Location = new Point(0, 0);
            toolStripContainer1.Name = "toolStripContainer1";
            toolStripContainer1.Size = new Size(292, 273);
            toolStripContainer1.TabIndex = 4;
            toolStripContainer1.Text = "toolStripContainer1";
            toolStripContainer1.TopToolStripPanel.Controls.Add(toolStrip1);
            toolStripDropDownButtonShowCellProp.Image = (Image) componentResourceManager.GetObject("toolStripDropDownButtonShowCellProp.Image");
            toolStripDropDownButtonShowCellProp.ImageTransparentColor = Color.Magenta;
            toolStripDropDownButtonShowCellProp.Name = "toolStripDropDownButtonShowCellProp";
            toolStripDropDownButtonShowCellProp.Size = new Size(127, 22);
            toolStripDropDownButtonShowCellProp.Text = "Show Cell Property";
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(292, 273);
            Controls.Add(toolStripContainer1);
            HideOnClose = true;
            Name = "ResultsWindow";
            TabText = "ResultsWindow";
            Text = "ResultsWindow";
            ((ISupportInitialize) (dataGridCellSet)).EndInit();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            toolStripContainer1.ContentPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.PerformLayout();
            toolStripContainer1.ResumeLayout(false);
            toolStripContainer1.PerformLayout();
            ResumeLayout(false);
        }

        internal void InitToobarMenus()
        {
            int iPos = 0;
            try
            {
                // Clearing first keeps repeated calls from piling up duplicate items; when no cell
                // set is bound, the menu stays empty.
                toolStripDropDownButtonShowCellProp.DropDownItems.Clear();
                iPos = 1;
                VirtualGrid vg = VirtualGrid;
                iPos = 11;
                CellSet cs = vg.CellSetBinding;
                if (cs == null)
                    return;
                iPos = 12;
                OlapInfo oi = cs.OlapInfo;
                iPos = 13;
                CellInfo ci = oi.CellInfo;
                iPos = 14;
                OlapInfoPropertyCollection ciProperties = ci.CellProperties;
                iPos = 15;
                OlapInfoPropertyCollection.Enumerator enumerator = ciProperties.GetEnumerator();
                iPos = 2;
                while (enumerator.MoveNext())
                {
                    iPos = 3;
                    OlapInfoProperty oip = enumerator.Current;
                    iPos = 4;
                    ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(oip.Name);
                    iPos = 5;
                    toolStripMenuItem.Click += toolStripMenuShow_Click;
                    iPos = 6;
                    toolStripDropDownButtonShowCellProp.DropDownItems.Add(toolStripMenuItem);
                }
            }
            catch (Exception)
            {
                // The number shown is the last step reached: 12 means reading OlapInfo threw, and
                // 13 means reading CellInfo threw.
                MessageBox.Show(iPos.ToString(), "Error", MessageBoxButtons.OK);
            }
        }

        private void toolStripButtonClear_Click(object sender, EventArgs e)
        {
            dataGridCellSet.Rows.Clear();
            dataGridCellSet.Columns.Clear();
            if (DebugWatch != null)
                DebugWatch.Clear();
        }

        private void toolStripMenuShow_Click(object sender, EventArgs e)
        {
            // The item text is the property name added by InitToobarMenus, and it becomes the
            // property the grid shows.
            VirtualGrid.CellProperty = (sender as ToolStripMenuItem).Text;
            VirtualGrid.Redraw();
        }

        internal DataGridView DataGridView
        {
            get { return dataGridCellSet; }
        }
    }
}
