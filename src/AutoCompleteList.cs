/*
 * A list box that paints each entry itself, drawing an optional icon from ImageList followed by
 * the entry's text; entries are AutoCompleteListItem objects carrying text, an image index and a
 * tag.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MDXStudio
{
	public class AutoCompleteList : ListBox
	{
		private ImageList m_ImageList;

		public AutoCompleteList() : base()
		{
			// Owner drawing is what routes painting through OnDrawItem below.
			base.DrawMode = DrawMode.OwnerDrawFixed;
		}

		public ImageList ImageList
		{
			get { return m_ImageList; }
			set { m_ImageList = value; }
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			e.DrawFocusRectangle();

			// item bounds
			Rectangle r = e.Bounds;

			if (m_ImageList != null)
			{
				Size imgSize = m_ImageList.ImageSize;
				if (this.Items.Count > 0)
				{
					// Every item must be an AutoCompleteListItem, or this cast throws.
					AutoCompleteListItem ACItem = (AutoCompleteListItem)this.Items[e.Index];
					if (ACItem.ImageIndex != -1)
					{
						m_ImageList.Draw(e.Graphics, r.Left, r.Top, ACItem.ImageIndex);
						Brush textBrush = new SolidBrush(e.ForeColor);

						// Text starts one image width to the right so it clears the icon.
						e.Graphics.DrawString(ACItem.Text, e.Font, textBrush, r.Left + imgSize.Width, r.Top);
						textBrush.Dispose();
					}
					else
					{
						Brush textBrush = new SolidBrush(e.ForeColor);
						e.Graphics.DrawString(ACItem.Text, e.Font, textBrush, r.Left, r.Top);
						textBrush.Dispose();
					}
				}
			}

			base.OnDrawItem(e);
		}
	}

	public class AutoCompleteListItem
	{
		private int m_ImageIndex;
		private object m_Tag;
		private string m_Text;

		/// <summary>
		/// The constructors chain down to the three-argument one; the defaults are empty text,
		/// image index -1 for no icon, and a null tag.
		/// </summary>
		public AutoCompleteListItem() : this("")
		{
		}

		public AutoCompleteListItem(string text) : this(text, -1)
		{
		}

		public AutoCompleteListItem(string text, int index) : this(text, index, null)
		{
		}

		public AutoCompleteListItem(string text, int index, object tag)
		{
			m_Text = text;
			m_ImageIndex = index;
			m_Tag = tag;
		}

		public int ImageIndex
		{
			get { return m_ImageIndex; }
			set { m_ImageIndex = value; }
		}

		public object Tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		public string Text
		{
			get { return m_Text; }
			set { m_Text = value; }
		}

		/// <summary>
		/// The list box uses ToString when it needs an item's text, so this returns Text.
		/// </summary>
		public override string ToString()
		{
			return m_Text;
		}
	}
}
