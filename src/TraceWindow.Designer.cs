namespace MDXStudio
{
    partial class TraceWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TraceWindow));
            this.treeGridViewTrace = new AdvancedDataGridView.TreeGridView();
            this.TreeGridColumnEvent = new AdvancedDataGridView.TreeGridColumn();
            this.TreeGridColumnDuration = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TreeGridColumnRatioToTotal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TreeGridColumnRatioToParent = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.imageListTraceEvents = new System.Windows.Forms.ImageList(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.textBoxFreeText = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.treeGridViewTrace)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeGridViewTrace
            // 
            this.treeGridViewTrace.AllowUserToAddRows = false;
            this.treeGridViewTrace.AllowUserToDeleteRows = false;
            this.treeGridViewTrace.AllowUserToOrderColumns = true;
            this.treeGridViewTrace.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.treeGridViewTrace.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.treeGridViewTrace.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.treeGridViewTrace.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.treeGridViewTrace.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TreeGridColumnEvent,
            this.TreeGridColumnDuration,
            this.TreeGridColumnRatioToTotal,
            this.TreeGridColumnRatioToParent});
            this.treeGridViewTrace.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeGridViewTrace.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.treeGridViewTrace.ImageList = this.imageListTraceEvents;
            this.treeGridViewTrace.Location = new System.Drawing.Point(0, 0);
            this.treeGridViewTrace.Name = "treeGridViewTrace";
            this.treeGridViewTrace.RowHeadersVisible = false;
            this.treeGridViewTrace.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.treeGridViewTrace.Size = new System.Drawing.Size(418, 258);
            this.treeGridViewTrace.TabIndex = 1;
            this.treeGridViewTrace.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.treeGridViewTrace_CellContentClick);
            // 
            // TreeGridColumnEvent
            // 
            this.TreeGridColumnEvent.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.TreeGridColumnEvent.DefaultNodeImage = null;
            this.TreeGridColumnEvent.HeaderText = "Event";
            this.TreeGridColumnEvent.Name = "TreeGridColumnEvent";
            this.TreeGridColumnEvent.ReadOnly = true;
            this.TreeGridColumnEvent.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // TreeGridColumnDuration
            // 
            this.TreeGridColumnDuration.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.TreeGridColumnDuration.FillWeight = 30F;
            this.TreeGridColumnDuration.HeaderText = "Duration";
            this.TreeGridColumnDuration.Name = "TreeGridColumnDuration";
            this.TreeGridColumnDuration.ReadOnly = true;
            this.TreeGridColumnDuration.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.TreeGridColumnDuration.Width = 54;
            // 
            // TreeGridColumnRatioToTotal
            // 
            this.TreeGridColumnRatioToTotal.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.TreeGridColumnRatioToTotal.FillWeight = 30F;
            this.TreeGridColumnRatioToTotal.HeaderText = "Ratio to Total";
            this.TreeGridColumnRatioToTotal.Name = "TreeGridColumnRatioToTotal";
            this.TreeGridColumnRatioToTotal.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.TreeGridColumnRatioToTotal.Width = 78;
            // 
            // TreeGridColumnRatioToParent
            // 
            this.TreeGridColumnRatioToParent.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.TreeGridColumnRatioToParent.FillWeight = 30F;
            this.TreeGridColumnRatioToParent.HeaderText = "Ratio to Parent";
            this.TreeGridColumnRatioToParent.Name = "TreeGridColumnRatioToParent";
            this.TreeGridColumnRatioToParent.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.TreeGridColumnRatioToParent.Width = 86;
            // 
            // imageListTraceEvents
            // 
            this.imageListTraceEvents.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTraceEvents.ImageStream")));
            this.imageListTraceEvents.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListTraceEvents.Images.SetKeyName(0, "Run.ico");
            this.imageListTraceEvents.Images.SetKeyName(1, "MDXQuery.ico");
            this.imageListTraceEvents.Images.SetKeyName(2, "Partition.ico");
            this.imageListTraceEvents.Images.SetKeyName(3, "Cube.ico");
            this.imageListTraceEvents.Images.SetKeyName(4, "NamedSet.ico");
            this.imageListTraceEvents.Images.SetKeyName(5, "Script.ico");
            this.imageListTraceEvents.Images.SetKeyName(6, "Cache.ico");
            this.imageListTraceEvents.Images.SetKeyName(7, "Aggregate.ico");
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeGridViewTrace);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.textBoxFreeText);
            this.splitContainer1.Size = new System.Drawing.Size(418, 386);
            this.splitContainer1.SplitterDistance = 258;
            this.splitContainer1.TabIndex = 2;
            // 
            // textBoxFreeText
            // 
            this.textBoxFreeText.AcceptsReturn = true;
            this.textBoxFreeText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxFreeText.Font = new System.Drawing.Font("Lucida Console", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxFreeText.Location = new System.Drawing.Point(0, 0);
            this.textBoxFreeText.Multiline = true;
            this.textBoxFreeText.Name = "textBoxFreeText";
            this.textBoxFreeText.ReadOnly = true;
            this.textBoxFreeText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxFreeText.Size = new System.Drawing.Size(418, 124);
            this.textBoxFreeText.TabIndex = 1;
            // 
            // TraceWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(418, 386);
            this.Controls.Add(this.splitContainer1);
            this.HideOnClose = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TraceWindow";
            this.TabText = "Trace";
            this.Text = "Trace";
            ((System.ComponentModel.ISupportInitialize)(this.treeGridViewTrace)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ImageList imageListTraceEvents;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TextBox textBoxFreeText;
        private System.Windows.Forms.DataGridViewTextBoxColumn TreeGridColumnDuration;
        private AdvancedDataGridView.TreeGridColumn TreeGridColumnEvent;
        private System.Windows.Forms.DataGridViewTextBoxColumn TreeGridColumnRatioToParent;
        private System.Windows.Forms.DataGridViewTextBoxColumn TreeGridColumnRatioToTotal;
        private AdvancedDataGridView.TreeGridView treeGridViewTrace;
    }
}
