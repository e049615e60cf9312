/*
 * Drives a completion popup for an MDX editor, fed by the editor's KeyPress, KeyDown and MouseDown
 * handlers. Typing '.' or '[', or pressing Ctrl+Space, fills the list with the fixed function and
 * keyword names and, when a cube is current, that cube's dimensions, hierarchies, levels and
 * measures read from the server's schema rowsets, then places it by the caret. While the list is
 * open, typed letters select the first item matching the typed text, Up and Down move the
 * selection, Enter, Tab or a double-click insert the item, and Escape, another character or a
 * click close it. Each handler stores its sender in m_Editor, so the helpers act on whichever
 * editor raised the last event. m_AutoCompleteList must be set before any event arrives.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.AnalysisServices.AdomdClient;

namespace MDXStudio.QueryEditor
{
    // Shows the completion list at the editor's caret and puts the chosen item in place of the word typed.
    internal class Intellisense
    {
        /// <summary>
        /// ShowList splits these names on single spaces and adds functions before keywords, ahead
        /// of any cube items. SelectWord takes the first match, so typing "C" selects "Children"
        /// rather than the keyword "CASE".
        /// </summary>
        const string Functions = "Aggregate Ancestor Ascendants Avg BottomCount Children ClosingPeriod CoalesceEmpty Count CrossJoin CurrentMember Descendants Distinct Except Filter Generate Head Hierarchize IIf Intersect IsEmpty Item Lag Lead Max Members Min Name NonEmpty Order ParallelPeriod Parent PeriodsToDate Rank Sum Tail TopCount Union UniqueName YTD";
        const string Keywords = "AND AS CASE CELL COLUMNS DIMENSION ELSE EMPTY END FROM MEMBER NON NOT ON OR PROPERTIES ROWS SCOPE SELECT SET THEN WHEN WHERE WITH";
        /// <summary>
        /// Parallel to Columns: ShowList reads Rowsets[i], takes Columns[i] from each row, and uses
        /// i as the item's icon.
        /// </summary>
        static readonly string[] Rowsets = { "MDSCHEMA_DIMENSIONS", "MDSCHEMA_HIERARCHIES", "MDSCHEMA_LEVELS", "MDSCHEMA_MEASURES" };
        // Their index is the icon index of the kind.
        static readonly string[] Columns = { "DIMENSION_UNIQUE_NAME", "HIERARCHY_UNIQUE_NAME", "LEVEL_UNIQUE_NAME", "MEASURE_UNIQUE_NAME" };

        /// <summary>
        /// Public and never assigned here, so the owner must set it before the first event.
        /// </summary>
        public AutoCompleteList m_AutoCompleteList;
        MdxEditor m_Editor;
        /// <summary>
        /// Holds "server|catalog|cube" for the items now in m_CubeItems. It is null before the
        /// first load and after a failed read, so the next call reads the rowsets again.
        /// </summary>
        string m_CubeKey;
        /// <summary>
        /// GetCubeItems returns this list itself. ShowList copies it with AddRange, so later
        /// refills do not affect a list already shown.
        /// </summary>
        List<AutoCompleteListItem> m_CubeItems = new List<AutoCompleteListItem>();

        public void ProcessKeyPressEvent(object sender, KeyPressEventArgs e, Connection connection)
        {
            m_Editor = (MdxEditor) sender;
            // The character is inserted by hand and the event marked handled, so it is already in
            // the text when SelectWord runs inside ShowList.
            if (e.KeyChar == '.' || e.KeyChar == '[')
            {
                m_Editor.SelectedText = e.KeyChar.ToString();
                e.Handled = true;
                // The caller supplies the connection; a null one gives only functions and
                // keywords.
                ShowList(connection);
            }
            else if (m_AutoCompleteList.Visible)
            {
                // The key is not in the text yet, so it is added to the word.
                if (char.IsLetterOrDigit(e.KeyChar) || e.KeyChar == '_')
                    SelectWord(e.KeyChar.ToString());
                else
                    Hide();
            }
        }

        public void ProcessKeyDownEvent(object sender, KeyEventArgs e)
        {
            m_Editor = (MdxEditor) sender;
            // The connection comes from the parent QueryWindow. Any other parent gives null, and
            // the list holds only functions and keywords. SuppressKeyPress keeps the space out of
            // the text.
            if (e.Control && e.KeyCode == Keys.Space)
            {
                QueryWindow window = m_Editor.Parent as QueryWindow;
                ShowList(window == null ? null : window.m_Connection);
                e.SuppressKeyPress = true;
            }
            else if (m_AutoCompleteList.Visible && (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down))
            {
                // The new index is dropped when out of range, so Up on the first item or Down on
                // the last does nothing. With nothing selected (-1), Down selects item 0. The key
                // is suppressed either way so the editor's caret stays put.
                int index = m_AutoCompleteList.SelectedIndex + (e.KeyCode == Keys.Down ? 1 : -1);
                if (index >= 0 && index < m_AutoCompleteList.Items.Count)
                    m_AutoCompleteList.SelectedIndex = index;
                e.SuppressKeyPress = true;
            }
            else if (m_AutoCompleteList.Visible)
                ProcessListKey(e);
        }

        /// <summary>
        /// Any click in the editor closes the list without inserting anything.
        /// </summary>
        public void ProcessMouseDownEvent(object sender, MouseEventArgs e)
        {
            m_Editor = (MdxEditor) sender;
            if (m_AutoCompleteList.Visible)
                Hide();
        }

        /// <summary>
        /// Used when the list itself has focus; the keys are handled the same way as in the editor.
        /// </summary>
        public void listBoxAutoComplete_KeyDown(object sender, KeyEventArgs e)
        {
            ProcessListKey(e);
        }

        public void listBoxAutoComplete_DoubleClick(object sender, EventArgs e)
        {
            Commit();
        }

        public void listBoxAutoComplete_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Nothing to do until an item is chosen.
        }

        /// <summary>
        /// Only Enter, Tab and Escape are suppressed. Any other key returns before the last line
        /// and reaches the editor as usual.
        /// </summary>
        void ProcessListKey(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Tab)
                Commit();
            else if (e.KeyCode == Keys.Escape)
                Hide();
            else
                return;
            e.SuppressKeyPress = true;
        }

        void ShowList(Connection connection)
        {
            List<AutoCompleteListItem> items = new List<AutoCompleteListItem>();
            foreach (string name in Functions.Split(' '))
                items.Add(new AutoCompleteListItem(name, 7));
            foreach (string name in Keywords.Split(' '))
                items.Add(new AutoCompleteListItem(name, 9));
            // Cube items need an open metadata connection and a current cube; otherwise the list
            // holds the fixed names only.
            if (connection != null && connection.MetadataConnection != null && !string.IsNullOrEmpty(connection.CurrentCube))
                items.AddRange(GetCubeItems(connection));
            // BeginUpdate holds repainting while the list is cleared and refilled.
            m_AutoCompleteList.BeginUpdate();
            m_AutoCompleteList.Items.Clear();
            m_AutoCompleteList.Items.AddRange(items.ToArray());
            m_AutoCompleteList.EndUpdate();

            // Below the caret, or above it when the list would not fit in the window.
            Control parent = m_AutoCompleteList.Parent;
            // The caret point is converted from the editor's coordinates to screen coordinates,
            // then to those of the list's parent, because the list may sit in a different control
            // than the editor.
            Point caret = parent.PointToClient(m_Editor.PointToScreen(m_Editor.GetPositionFromCharIndex(m_Editor.SelectionStart)));
            int lineHeight = m_Editor.Font.Height;
            // Example: caret Y 300, line height 15, list height 120, parent height 400. Then y is
            // 315; 315 + 120 = 435 exceeds 400, so y becomes max(0, 300 - 120) = 180, above the
            // caret.
            int y = caret.Y + lineHeight;
            if (y + m_AutoCompleteList.Height > parent.ClientSize.Height)
                y = Math.Max(0, caret.Y - m_AutoCompleteList.Height);
            // Keeps the list's right edge inside the parent; if the parent is narrower than the
            // list, x is 0.
            int x = Math.Max(0, Math.Min(caret.X, parent.ClientSize.Width - m_AutoCompleteList.Width));
            m_AutoCompleteList.Location = new Point(x, y);
            m_AutoCompleteList.Visible = true;
            m_AutoCompleteList.BringToFront();
            // Selects the item matching the text already before the caret, such as the '[' just
            // typed.
            SelectWord("");
            // Focus returns to the editor so typing goes on there; while the list is visible, the
            // editor's KeyDown handles the list keys.
            m_Editor.Focus();
        }

        List<AutoCompleteListItem> GetCubeItems(Connection connection)
        {
            // A change of server, catalog or cube changes the key, and the items are read again.
            string key = connection.ServerName + "|" + connection.CurrentCatalog + "|" + connection.CurrentCube;
            if (key != m_CubeKey)
            {
                m_CubeItems.Clear();
                AdomdRestrictionCollection restrictions = new AdomdRestrictionCollection();
                restrictions.Add("CATALOG_NAME", connection.CurrentCatalog);
                restrictions.Add("CUBE_NAME", connection.CurrentCube);
                // The key is cleared first and set only after all four rowsets are read, so a
                // failure partway leaves no key.
                m_CubeKey = null;
                try
                {
                    for (int i = 0; i < Rowsets.Length; i++)
                    {
                        // The restrictions limit each rowset to the current catalog and cube. Each
                        // row adds its unique name under icon index i.
                        DataTable table = connection.MetadataConnection.GetSchemaDataSet(Rowsets[i], restrictions).Tables[0];
                        foreach (DataRow row in table.Rows)
                            m_CubeItems.Add(new AutoCompleteListItem(row[Columns[i]].ToString(), i));
                    }
                    m_CubeKey = key;
                }
                catch (Exception)
                {
                    // The list opens without the cube's items; they are read again the next time.
                    m_CubeItems.Clear();
                }
            }
            return m_CubeItems;
        }

        // Start of the whole name typed (e.g. "[Measures].[Sa") and of its last part ("Sa").
        int NameStart(int caret)
        {
            // Searches backward from the character before the caret; +1 gives the position after
            // the delimiter, or 0 when none is found. Example: in "SELECT [Measures].[Sa" with the
            // caret at 21, the space at 6 gives 7.
            return m_Editor.Text.LastIndexOfAny(" \t\r\n(),{}".ToCharArray(), Math.Max(caret - 1, 0)) + 1;
        }

        int WordStart(int caret)
        {
            // Position after the last '.' or '[' before the caret, but never before NameStart. In
            // the same example, the '[' at 18 gives 19, so the word is "Sa".
            return Math.Max(NameStart(caret), m_Editor.Text.LastIndexOfAny(".[".ToCharArray(), Math.Max(caret - 1, 0)) + 1);
        }

        void SelectWord(string typed)
        {
            string text = m_Editor.Text;
            int caret = m_Editor.SelectionStart;
            string name = text.Substring(NameStart(caret), caret - NameStart(caret)) + typed;
            string word = text.Substring(WordStart(caret), caret - WordStart(caret)) + typed;
            // The whole name is tried first, then its last part, then that part with a leading
            // '[', since cube unique names start with one. Right after "SELECT [" with a cube
            // loaded, the name "[" picks the first cube item; with no cube, nothing starts with
            // "[", and the empty word picks "Aggregate". If no prefix matches, the selection is
            // left unchanged.
            foreach (string prefix in new string[] { name, word, "[" + word })
            {
                for (int i = 0; i < m_AutoCompleteList.Items.Count; i++)
                {
                    if (m_AutoCompleteList.Items[i].ToString().StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        m_AutoCompleteList.SelectedIndex = i;
                        // Scrolls the match to the top of the visible list.
                        m_AutoCompleteList.TopIndex = i;
                        return;
                    }
                }
            }
        }

        void Commit()
        {
            // The item is read before Hide; a list with no selection inserts nothing.
            AutoCompleteListItem item = m_AutoCompleteList.SelectedItem as AutoCompleteListItem;
            Hide();
            if (item == null)
                return;
            string text = m_Editor.Text;
            int caret = m_Editor.SelectionStart;
            int start = NameStart(caret);
            // A full name replaces the name typed, anything else only its last part.
            if (!item.Text.StartsWith(text.Substring(start, caret - start), StringComparison.OrdinalIgnoreCase))
            {
                // Example: with "[Date].Ch" typed and "Children" chosen, the name does not prefix
                // the item, so only "Ch" after the '.' is replaced, giving "[Date].Children".
                start = WordStart(caret);
                // A bracketed item takes in a '[' just before the word, so the text does not end
                // up with two opening brackets.
                if (item.Text.StartsWith("[") && start > 0 && text[start - 1] == '[')
                    start--;
            }
            // Selects the typed part and overwrites it with the item's text.
            m_Editor.Select(start, caret - start);
            m_Editor.SelectedText = item.Text;
        }

        void Hide()
        {
            m_AutoCompleteList.Visible = false;
            // Mono scrolls the editor by copying pixels, the list's among them: repaint it all.
            m_Editor.Invalidate();
            m_Editor.Focus();
        }
    }
}
