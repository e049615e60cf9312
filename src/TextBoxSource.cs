using System.Windows.Forms;
using System.Drawing;
using MDXParser;
using MDXStudio.QueryEditor;

namespace MDXStudio
{
    /// <summary>
    /// A text string represented by a textbox.
    /// </summary>
    /// <remarks>
    /// <para>
    /// See <see cref="MdxEditor"/> for information about controls used for
    /// editing MDX statements.
    /// </para>
    /// </remarks>
    internal class TextBoxSource : Source
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tb">Underlying text box.</param>
        /// <param name="l">Location of start of this string.
        /// Allows this textbox to be embedded in larger textbox.</param>
        internal TextBoxSource(MdxEditor tb, Locator l)
        {
            m_TextBox = tb;
            this.StartLocation = l;
        }

        public override Source Clone()
        {
            return new TextBoxSource(this.m_TextBox, this.StartLocation);
        }

        /// <summary>
        /// Assumes the editor's Tag holds a WigglyLinesPainter; any other Tag makes the cast give
        /// null.
        /// </summary>
        public override void DrawWigglyLine(int pos, int len)
        {
            (m_TextBox.Tag as WigglyLinesPainter).AddWigglyLine(new WigglyLine(pos, len));
        }
        /// <summary>
        /// Offsets are relative to this source, so the start location is added to reach the editor
        /// position. This moves the editor's selection.
        /// </summary>
        public override void SetColor(int pos, int len, Color color)
        {
            m_TextBox.SelectionStart = StartLocation.Position + pos;
            m_TextBox.SelectionLength = len;
            m_TextBox.SelectionColor = color;
        }
        protected MdxEditor m_TextBox;
        /// <summary>
        /// The underlying text box.
        /// </summary>
        internal MdxEditor TextBox { get { return m_TextBox; } }
    }

    /// <summary>
    /// Represents an editor buffer held by an MdxEditor.
    /// </summary>
    internal class DelayedTextBoxSource : TextBoxSource
    {
        /// <summary>
        /// Overrides colouring with a no-op, so parsing this buffer leaves the editor's selection
        /// and colours untouched.
        /// </summary>
        internal DelayedTextBoxSource(MdxEditor tb, Locator l) : base (tb, l) { }
        /// <summary>
        /// Cloning keeps the delayed type so copies also skip colouring.
        /// </summary>
        public override Source Clone()
        {
            return new DelayedTextBoxSource(this.m_TextBox, this.StartLocation);
        }
        public override void SetColor(int pos, int len, Color color)
        {
        }
    }

   

}
