/*
 * Both public methods funnel into Write, which colours and appends the message to the RichTextBox
 * given at construction, then scrolls so the newest line stays visible.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MDXStudio
{
    /// <summary>
    /// Appends one line per message to the Messages window; errors are shown in red.
    /// </summary>
    class MessageLog
    {
        RichTextBox m_TextBox;

        public MessageLog(RichTextBox textBox)
        {
            m_TextBox = textBox;
        }

        public void WriteMessage(string message)
        {
            Write(message, SystemColors.WindowText);
        }

        public void WriteErrorMessage(string message)
        {
            Write(message, Color.Red);
        }

        void Write(string message, Color color)
        {
            // An empty selection at the end makes the colour set next apply to the appended text
            // while earlier lines keep their own colours.
            m_TextBox.SelectionStart = m_TextBox.TextLength;
            m_TextBox.SelectionLength = 0;
            m_TextBox.SelectionColor = color;
            m_TextBox.AppendText(message + "\n");
            m_TextBox.ScrollToCaret();
        }
    }
}
