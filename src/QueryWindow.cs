/*
 * Hosts an MDX query editor as a dockable document tab, with a hidden autocomplete list placed
 * over it. Editor key events first check the shortcuts F5, Ctrl+E (execute) and Ctrl+P (parse),
 * which call into the parent MainForm. Other key, key-press and mouse events go to an Intellisense
 * object created on Load, which is also wired to the autocomplete list. Text edits set Changed,
 * which adds an asterisk to the tab, and closing a changed window offers to save it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MDXStudio.QueryEditor;
using WeifenLuo.WinFormsUI.Docking;

namespace MDXStudio
{
    public class QueryWindow : DockContent
    {
        AutoCompleteList autoCompleteList;
        private IContainer components;
        private ImageList imageListIntellisense;
        /// <summary>
        /// Set from outside this class and passed to Intellisense on every key press.
        /// </summary>
        internal Connection m_Connection;
        bool m_fChanged;
        Intellisense m_Intellisense;
        MdxEditor mdxEditor;

        public QueryWindow()
        {
            InitializeComponent();
            m_fChanged = false;
        }

        void autoCompleteList_Click(object sender, EventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (QueryWindow));
            components = new Container();
            imageListIntellisense = new ImageList(components);
            autoCompleteList = new AutoCompleteList();
            mdxEditor = new MdxEditor(components);
            SuspendLayout();
            imageListIntellisense.ImageStream = (ImageListStreamer) componentResourceManager.GetObject("imageListIntellisense.ImageStream");
            imageListIntellisense.TransparentColor = Color.Transparent;
            imageListIntellisense.Images.SetKeyName(0, "DbDimension.ico");
            imageListIntellisense.Images.SetKeyName(1, "Hierarchy.ico");
            imageListIntellisense.Images.SetKeyName(2, "Level2.ico");
            imageListIntellisense.Images.SetKeyName(3, "Measure.ico");
            imageListIntellisense.Images.SetKeyName(4, "MeasureCalculated.ico");
            imageListIntellisense.Images.SetKeyName(5, "Member.ico");
            imageListIntellisense.Images.SetKeyName(6, "Cube.ico");
            imageListIntellisense.Images.SetKeyName(7, "Function.ico");
            imageListIntellisense.Images.SetKeyName(8, "Property.ico");
            imageListIntellisense.Images.SetKeyName(9, "Keyword.ico");
            autoCompleteList.BorderStyle = BorderStyle.FixedSingle;
            autoCompleteList.DrawMode = DrawMode.OwnerDrawFixed;
            autoCompleteList.Font = new Font("Tahoma", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            autoCompleteList.FormattingEnabled = true;
            autoCompleteList.ImageList = imageListIntellisense;
            autoCompleteList.ItemHeight = 18;
            autoCompleteList.Location = new Point(60, 45);
            autoCompleteList.Name = "autoCompleteList";
            autoCompleteList.Size = new Size(173, 182);
            autoCompleteList.Sorted = true;
            autoCompleteList.TabIndex = 6;
            autoCompleteList.UseTabStops = false;
            autoCompleteList.Visible = false;
            mdxEditor.AllowDrop = true;
            mdxEditor.Dock = DockStyle.Fill;
            mdxEditor.Font = new Font("Courier New", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            mdxEditor.Location = new Point(0, 0);
            mdxEditor.Name = "mdxEditor";
            mdxEditor.Size = new Size(723, 405);
            mdxEditor.TabIndex = 0;
            mdxEditor.Text = "";
            mdxEditor.WordWrap = false;
            mdxEditor.KeyDown += mdxEditor_KeyDown;
            mdxEditor.MouseDown += mdxEditor_MouseDown;
            mdxEditor.KeyPress += mdxEditor_KeyPress;
            mdxEditor.LostFocus += mdxEditor_LostFocus;
            mdxEditor.TextChanged += mdxEditor_TextChanged;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(723, 405);
            Controls.Add(autoCompleteList);
            Controls.Add(mdxEditor);
            DockAreas = DockAreas.Document;
            Icon = (Icon) componentResourceManager.GetObject("$this.Icon");
            Name = "QueryWindow";
            TabText = "Query";
            Text = "Query";
            Load += QueryWindow_Load;
            FormClosing += QueryWindow_FormClosing;
            ResumeLayout(false);
        }

        /// <summary>
        /// Relies on Load having created m_Intellisense, because any key other than the shortcuts
        /// is forwarded to it.
        /// </summary>
        void mdxEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                (ParentForm as MainForm).toolStripButtonExecute_Click(null, null);
                e.Handled = true;
            }
            else if (e.Control && e.KeyCode == Keys.E)
            {
                (ParentForm as MainForm).toolStripButtonExecute_Click(null, null);
                e.Handled = true;
            }
            else if (e.Control && e.KeyCode == Keys.P)
            {
                (ParentForm as MainForm).toolStripButtonParse_Click(null, null);
                e.Handled = true;
            }
            else
                m_Intellisense.ProcessKeyDownEvent(sender, e);
            // Re-raises the event on the window itself, so subscribers to the window's KeyDown see
            // editor keys and the Handled flag set above.
            OnKeyDown(e);
        }

        void mdxEditor_KeyPress(object sender, KeyPressEventArgs e)
        {
            m_Intellisense.ProcessKeyPressEvent(sender, e, m_Connection);
            OnKeyPress(e);
        }

        void mdxEditor_LostFocus(object sender, EventArgs e)
        {
        }

        void mdxEditor_MouseDown(object sender, MouseEventArgs e)
        {
            m_Intellisense.ProcessMouseDownEvent(sender, e);
        }

        void mdxEditor_TextChanged(object sender, EventArgs e)
        {
            Changed = true;
        }

        private void QueryWindow_FormClosing(object sender, EventArgs e)
        {
            // With no unsaved change, or an answer of No, nothing is saved and the close goes
            // ahead, since the prompt offers no cancel.
            if (m_fChanged && MessageBox.Show("Query changed - do you want to save it ?", "Save", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Tag holds the file path when one exists; without it, saving goes through the
                // main form's Save As handler.
                if ((Tag != null))
                    MDXEditor.SaveFile(Tag.ToString(), RichTextBoxStreamType.PlainText);
                else
                    (ParentForm as MainForm).saveAsToolStripMenuItem_Click(null, null);
            }
        }

        void QueryWindow_Load(object sender, EventArgs e)
        {
            m_Intellisense = new Intellisense();
            m_Intellisense.m_AutoCompleteList = autoCompleteList;
            // Click and DoubleClick both go to the same handler, so a single click on a suggestion
            // acts like a double-click.
            autoCompleteList.KeyDown += m_Intellisense.listBoxAutoComplete_KeyDown;
            autoCompleteList.Click += m_Intellisense.listBoxAutoComplete_DoubleClick;
            autoCompleteList.DoubleClick += m_Intellisense.listBoxAutoComplete_DoubleClick;
            autoCompleteList.SelectedIndexChanged += m_Intellisense.listBoxAutoComplete_SelectedIndexChanged;
        }

        /// <summary>
        /// TabText changes only when the flag actually flips, so a burst of TextChanged events is
        /// cheap: with Text "Query" the tab reads "Query*" until the flag is set back to false.
        /// </summary>
        internal bool Changed
        {
            get { return m_fChanged; }
            set
            {
                if (m_fChanged != value)
                {
                    m_fChanged = value;
                    if (m_fChanged)
                        TabText = string.Format("{0}*", Text);
                    else
                        TabText = Text;
                }
            }
        }

        internal MdxEditor MDXEditor
        {
            get { return mdxEditor; }
        }
    }
}
