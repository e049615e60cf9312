/*
 * Marks ranges of an editor's text with red zigzag underlines. AddWigglyLine stores a position and
 * length and records the text they apply to. A TextChanged that brings different text drops every
 * line. Paint, called after the editor paints, draws each line over the text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MDXStudio.QueryEditor
{
    public class WigglyLine
    {
        int m_Position;
        int m_Length;

        public WigglyLine(int pos, int len)
        {
            m_Position = pos;
            m_Length = len;
        }

        public int Position
        {
            get { return m_Position; }
        }

        public int Length
        {
            get { return m_Length; }
        }
    }

    // Keeps the wiggly lines of an editor and draws them as red zigzags under their text.
    public class WigglyLinesPainter
    {
        RichTextBox m_Editor;
        List<WigglyLine> m_Lines = new List<WigglyLine>();
        string m_Text;

        public WigglyLinesPainter(RichTextBox editor)
        {
            m_Editor = editor;
            m_Editor.TextChanged += Editor_TextChanged;
        }

        public void AddWigglyLine(WigglyLine line)
        {
            m_Lines.Add(line);
            // This copy of the text lets Editor_TextChanged tell a real edit from a change that
            // leaves the text as it was.
            m_Text = m_Editor.Text;
            m_Editor.Invalidate();
        }

        public void Clear()
        {
            m_Lines.Clear();
            m_Editor.Invalidate();
        }

        void Editor_TextChanged(object sender, EventArgs e)
        {
            // Colouring may raise TextChanged too: only a real edit drops the lines.
            if (m_Lines.Count > 0 && m_Editor.Text != m_Text)
                Clear();
        }

        internal void Paint()
        {
            int length = m_Editor.TextLength;
            if (m_Lines.Count == 0 || length == 0)
                return;
            // CreateGraphics draws straight onto the control outside any Paint event; the using
            // block disposes it.
            using (Graphics g = m_Editor.CreateGraphics())
            {
                foreach (WigglyLine line in m_Lines)
                {
                    // Both ends are clamped into the text. Example: with a length of 10, a line at
                    // 8 of length 5 gives first 8 and last min(13, 10) - 1 = 9.
                    int first = Math.Max(0, Math.Min(line.Position, length - 1));
                    int last = Math.Max(first, Math.Min(line.Position + line.Length, length) - 1);
                    Point start = m_Editor.GetPositionFromCharIndex(first);
                    Point end = m_Editor.GetPositionFromCharIndex(last);
                    int right = m_Editor.ClientSize.Width;
                    // Ends after the last character, or at the edge when the text spans lines.
                    if (end.Y == start.Y)
                        right = end.X + TextRenderer.MeasureText(m_Editor.Text.Substring(last, 1), m_Editor.Font, Size.Empty, TextFormatFlags.NoPadding).Width;
                    // The baseline is 2 pixels above the bottom of the first character's line.
                    int y = start.Y + m_Editor.Font.Height - 2;
                    List<Point> points = new List<Point>();
                    // Points every 2 pixels alternate between y and y - 2, and the line spans at
                    // least 4 pixels, so even a zero-width line shows one zigzag.
                    for (int x = start.X; x <= Math.Max(right, start.X + 4); x += 2)
                        points.Add(new Point(x, (x - start.X) % 4 == 0 ? y : y - 2));
                    g.DrawLines(Pens.Red, points.ToArray());
                }
            }
        }
    }
}
