using System.ComponentModel;
using System.Windows.Forms;

namespace MDXStudio.QueryEditor
{
    // The query text box; its Tag holds the WigglyLinesPainter that marks errors.
    public class MdxEditor : RichTextBox
    {
        const int WM_PAINT = 0x000F;

        public MdxEditor(IContainer container)
        {
            container.Add(this);
            // Tab reaches KeyDown, so it can commit a completion.
            AcceptsTab = true;
            Tag = new WigglyLinesPainter(this);
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // Neither Windows nor Mono raises Paint for a RichTextBox, so the lines are drawn
            // over the text once it has painted.
            if (m.Msg == WM_PAINT && Tag is WigglyLinesPainter)
                ((WigglyLinesPainter) Tag).Paint();
        }
    }
}
