using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using MDXStudio.Utils;
using Microsoft.AnalysisServices;

namespace MDXStudio.Tracing
{
	#region Class TracerSettingDialog

	/// <summary>
	/// Summary description for TracerSettingDialog.
	/// </summary>
	internal class TracerSettingDialog : Form
	{
		#region Private field

		private System.ComponentModel.IContainer components = null;
		private Button mBtnCancel;
		private Button mBtnOk;
		private Button mBtnPropAdd;
		private Button mBtnPropDown;
		private Button mBtnPropRemove;
		private Button mBtnPropUp;
		private Label mLblPropAvailable;
		private Label mLblPropSelected;
		private ListBox mListPropAvailable;
		private ListBox mListPropSelected;
		private CheckedListBox mLstEvents;
		private TracerSetting mSetting;
		private TabControl mTabCtrl;
		private TabPage mTabPageEvents;
		private SplitContainer splitContainer1;
		private TabPage tabPage2;

		#endregion

		#region Construtor

		/// <summary>
		/// Initializes a new instance of the <see cref="TracerSettingDialog" /> class.
		/// </summary>
		/// <param name="pSetting">The p setting.</param>
		private TracerSettingDialog(TracerSetting pSetting)
		{
			InitializeComponent();
			mSetting = pSetting;
			InitTabEvent();

			// The items must already be filled by InitTabEvent, and mSetting assigned, before the
			// check marks are copied from the setting.
			Setting2TabEvent();
			Setting2TabProp();
		}

		#endregion

		#region Public static method

		/// <summary>
		/// Starts the dialog.
		/// </summary>
		/// <param name="pOwner">The p owner.</param>
		/// <param name="pSetting">The p setting.</param>
		/// <returns></returns>
		public static bool StartDialog(IWin32Window pOwner, TracerSetting pSetting)
		{
			TracerSettingDialog dlg = new TracerSettingDialog(pSetting);
			var eventTypes = new List<TraceEventClass>(pSetting.EventTypeList);
			var properties = new List<string>(pSetting.PropertyList);
			try
			{
				// The setting is edited in place while the user works; unless OK closed the
				// dialog, the copies taken before put it back as it was.
				if (dlg.ShowDialog(pOwner) == DialogResult.OK)
				{
					return true;
				}
				pSetting.EventTypeList = eventTypes;
				pSetting.PropertyList = properties;
				return false;
			}
			finally
			{
				dlg.Close();
			}
		}

		#endregion

		#region Private method

		/// <summary>
		/// Adds the prop.
		/// </summary>
		private void AddProp()
		{
			// The index and the selected names are read first, because Setting2TabProp clears and
			// refills the list, which drops the selection.
			int ind = mListPropAvailable.SelectedIndex;
			IList lst = mListPropAvailable.SelectedItems;
			if (lst.Count > 0)
			{
				var newItem = new List<string>();
				for (int i = 0; i < lst.Count; i++)
					newItem.Add((string) lst[i]);

				// New fields go to the end of the ordered list, in the available list's sorted
				// order.
				mSetting.PropertyList.AddRange(newItem);
				Setting2TabProp();
				int cnt = mListPropAvailable.Items.Count;
				if (cnt > 0)
				{
					// SelectedIndex is the lowest selected row, and every moved row is at or above
					// it, so ind is never beyond cnt. It equals cnt only when the moved rows were
					// last. For example, with 5 rows and rows 3–4 moved, 3 rows remain and ind
					// steps back from 3 to 2.
					if (ind == cnt)
						ind--;
					mListPropAvailable.SelectedIndex = ind;
				}
			}
		}

		/// <summary>
		/// Checks the setting.
		/// </summary>
		private bool CheckSetting()
		{
			// Fields are checked before events, so if both are empty only the fields message is
			// shown.
			if (mSetting.PropertyList.Count == 0)
			{
				MessageBox.Show(this, @"The selected property list could'n be empty", @"Error", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return false;
			}
			if (mSetting.EventTypeList.Count == 0)
			{
				MessageBox.Show(this, @"The selected event list could'n be empty", @"Error", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Removes the prop.
		/// </summary>
		private void RemoveProp()
		{
			int ind = mListPropSelected.SelectedIndex;
			IList lst = mListPropSelected.SelectedItems;

			if (lst.Count > 0)
			{
				var newItem = new List<string>();
				for (int i = 0; i < lst.Count; i++)
					newItem.Add((string) lst[i]);

				UIUtil.RemoveList(mSetting.PropertyList, newItem);

				Setting2TabProp();
				int cnt = mListPropSelected.Items.Count;
				if (cnt > 0)
				{
					// Same stepping back as in AddProp, applied to the selected list.
					if (ind == cnt)
						ind--;
					mListPropSelected.SelectedIndex = ind;
				}
			}
		}

		/// <summary>
		/// Handles the ItemCheck event of the mLstEvents control.
		/// </summary>
		private void mLstEvents_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			int ind = e.Index;
			// ItemCheck fires before the box changes state, so the new state comes from
			// e.NewValue. The Contains test keeps EventTypeList free of duplicates, and it makes
			// the handler a no-op when Setting2TabEvent checks boxes to match a list that already
			// agrees.
			TraceEventClass item = (TraceEventClass) mLstEvents.Items[ind];
			if (mSetting.EventTypeList.Contains(item))
			{
				if (e.NewValue == CheckState.Unchecked)
				{
					mSetting.EventTypeList.Remove(item);
				}
			}
			else if (e.NewValue == CheckState.Checked)
				mSetting.EventTypeList.Add(item);
		}

		/// <summary>
		/// Setting2s the tab event.
		/// </summary>
		private void Setting2TabEvent()
		{
			List<TraceEventClass> lstEvets = mSetting.EventTypeList;

			for (int i = 0; i < mLstEvents.Items.Count; i++)
			{
				TraceEventClass item = (TraceEventClass) mLstEvents.Items[i];
				// SetItemChecked raises ItemCheck. Because the box is set to match the list's own
				// contents, the handler adds or removes nothing.
				mLstEvents.SetItemChecked(i, lstEvets.Contains(item));
			}
		}

		/// <summary>
		/// Setting2s the tab prop.
		/// </summary>
		private void Setting2TabProp()
		{
			// This copies the list so that removing the chosen names doesn't alter the list
			// GetFullSetting returns.
			List<string> fullItem = new List<string>(TracerSetting.GetFullSetting().PropertyList);
			List<string> lstProp = mSetting.PropertyList;

			// x is false only when no fields exist at all, which disables the whole tab.
			bool x = fullItem.Count > 0;
			mLblPropAvailable.Enabled = x;
			mLblPropSelected.Enabled = x;
			mListPropAvailable.Enabled = x;
			mListPropSelected.Enabled = x;

			UIUtil.RemoveList(fullItem, lstProp);

			mListPropAvailable.BeginUpdate();
			mListPropSelected.BeginUpdate();

			mListPropSelected.Items.Clear();
			for (int i = 0; i < lstProp.Count; i++)
				mListPropSelected.Items.Add(lstProp[i]);

			mListPropAvailable.Items.Clear();
			// Sorting is switched off while filling and back on afterwards, so the list is sorted
			// once. The selected list stays unsorted to keep the user's order.
			mListPropAvailable.Sorted = false;
			for (int i = 0; i < fullItem.Count; i++)
				mListPropAvailable.Items.Add(fullItem[i]);
			mListPropAvailable.Sorted = true;

			mListPropAvailable.EndUpdate();
			mListPropSelected.EndUpdate();

			// After the rebuild nothing is selected, so these usually end up disabled until a
			// caller sets SelectedIndex and SelectedIndexChanged enables them again.
			mBtnPropAdd.Enabled = x && mListPropAvailable.SelectedItems.Count > 0;
			mBtnPropRemove.Enabled = x && mListPropSelected.SelectedItems.Count > 0;
			mBtnPropUp.Enabled = x && mListPropSelected.SelectedItems.Count == 1;
			mBtnPropDown.Enabled = x && mListPropSelected.SelectedItems.Count == 1;
		}

		#endregion

		#region Event handler

		/// <summary>
		/// Handles the Click event of the MBtnCancel control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void mBtnCancel_Click(object sender, EventArgs e)
		{
			Hide();
			// Setting DialogResult on a modal form ends ShowDialog.
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Handles the Click event of the MBtnOk control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void mBtnOk_Click(object sender, EventArgs e)
		{
			// On failure the dialog stays open and keeps the user's edits.
			if (CheckSetting())
			{
				Hide();
				DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// Handles the Click event of the mBtnPropAdd control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void mBtnPropAdd_Click(object sender, EventArgs e)
		{
			try
			{
				AddProp();
			}
			catch (Exception ex)
			{
				UIUtil.MessageError(this, ex);
			}
		}

		/// <summary>
		/// Handles the Click event of the mBtnPropDown control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void mBtnPropDown_Click(object sender, EventArgs e)
		{
			try
			{
				int ind = mListPropSelected.SelectedIndex;
				// ind must be below Count-1 so that ind+1 exists.
				if (ind >= 0 && ind < (mListPropSelected.Items.Count - 1))
				{
					// Reversing a range of two swaps the item with the next one. For example,
					// [A,B,C] with ind=1 becomes [A,C,B], and the selection follows to index 2.
					mSetting.PropertyList.Reverse(ind, 2);
					Setting2TabProp();
					mListPropSelected.SelectedIndex = ind + 1;
				}
			}
			catch (Exception ex)
			{
				UIUtil.MessageError(this, ex);
			}
		}

		/// <summary>
		/// Handles the Click event of the mBtnPropRemove control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void mBtnPropRemove_Click(object sender, EventArgs e)
		{
			try
			{
				RemoveProp();
			}
			catch (Exception ex)
			{
				UIUtil.MessageError(this, ex);
			}
		}

		/// <summary>
		/// Handles the Click event of the mBtnPropUp control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void mBtnPropUp_Click(object sender, EventArgs e)
		{
			try
			{
				int ind = mListPropSelected.SelectedIndex;
				if (ind > 0 && ind < mListPropSelected.Items.Count)
				{
					// This swaps the item with the one above it. ind>0 guarantees ind-1 exists.
					mSetting.PropertyList.Reverse(ind - 1, 2);
					Setting2TabProp();
					mListPropSelected.SelectedIndex = ind - 1;
				}
			}
			catch (Exception ex)
			{
				UIUtil.MessageError(this, ex);
			}
		}

		/// <summary>
		/// Handles the DoubleClick event of the mListPropAvailable control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void mListPropAvailable_DoubleClick(object sender, EventArgs e)
		{
			try
			{
				AddProp();
			}
			catch (Exception ex)
			{
				UIUtil.MessageError(this, ex);
			}
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the mListPropAvailable control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void mListPropAvailable_SelectedIndexChanged(object sender, EventArgs e)
		{
			mBtnPropAdd.Enabled = mListPropAvailable.SelectedItems.Count > 0;
		}

		/// <summary>
		/// Handles the DoubleClick event of the mListPropSelected control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void mListPropSelected_DoubleClick(object sender, EventArgs e)
		{
			try
			{
				RemoveProp();
			}
			catch (Exception ex)
			{
				UIUtil.MessageError(this, ex);
			}
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the mListPropSelected control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void mListPropSelected_SelectedIndexChanged(object sender, EventArgs e)
		{
			int selCnt = mListPropSelected.SelectedItems.Count;
			mBtnPropRemove.Enabled = selCnt > 0;
			// Moving needs exactly one selected row, because a move swaps a single pair.
			mBtnPropUp.Enabled = (selCnt == 1);
			mBtnPropDown.Enabled = (selCnt == 1);
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the mLstEvents control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void mLstEvents_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Handles the Click event of the mLstEvents control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void mLstEvents_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Initializes the tab event.
		/// </summary>
		private void InitTabEvent()
		{
			// Every known event type is listed here. Which ones are checked comes from mSetting
			// afterwards.
			List<TraceEventClass> lst = TracerSetting.GetFullSetting().EventTypeList;
			mLstEvents.Items.Clear();
			foreach (TraceEventClass eventClass in lst)
			{
				mLstEvents.Items.Add(eventClass);
			}
		}

		#endregion

		#region IDispose

		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mTabCtrl = new System.Windows.Forms.TabControl();
			this.mTabPageEvents = new System.Windows.Forms.TabPage();
			this.mLstEvents = new System.Windows.Forms.CheckedListBox();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.mLblPropAvailable = new System.Windows.Forms.Label();
			this.mListPropAvailable = new System.Windows.Forms.ListBox();
			this.mBtnPropRemove = new System.Windows.Forms.Button();
			this.mBtnPropAdd = new System.Windows.Forms.Button();
			this.mLblPropSelected = new System.Windows.Forms.Label();
			this.mListPropSelected = new System.Windows.Forms.ListBox();
			this.mBtnPropUp = new System.Windows.Forms.Button();
			this.mBtnPropDown = new System.Windows.Forms.Button();
			this.mBtnOk = new System.Windows.Forms.Button();
			this.mBtnCancel = new System.Windows.Forms.Button();
			this.mTabCtrl.SuspendLayout();
			this.mTabPageEvents.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mTabCtrl
			// 
			this.mTabCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mTabCtrl.Controls.Add(this.mTabPageEvents);
			this.mTabCtrl.Controls.Add(this.tabPage2);
			this.mTabCtrl.Location = new System.Drawing.Point(9, 10);
			this.mTabCtrl.Margin = new System.Windows.Forms.Padding(2);
			this.mTabCtrl.Name = "mTabCtrl";
			this.mTabCtrl.SelectedIndex = 0;
			this.mTabCtrl.Size = new System.Drawing.Size(536, 503);
			this.mTabCtrl.TabIndex = 0;
			// 
			// mTabPageEvents
			// 
			this.mTabPageEvents.Controls.Add(this.mLstEvents);
			this.mTabPageEvents.Location = new System.Drawing.Point(4, 22);
			this.mTabPageEvents.Margin = new System.Windows.Forms.Padding(2);
			this.mTabPageEvents.Name = "mTabPageEvents";
			this.mTabPageEvents.Padding = new System.Windows.Forms.Padding(2);
			this.mTabPageEvents.Size = new System.Drawing.Size(528, 477);
			this.mTabPageEvents.TabIndex = 0;
			this.mTabPageEvents.Text = "Events";
			this.mTabPageEvents.UseVisualStyleBackColor = true;
			// 
			// mLstEvents
			// 
			this.mLstEvents.CheckOnClick = true;
			this.mLstEvents.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mLstEvents.FormattingEnabled = true;
			this.mLstEvents.Location = new System.Drawing.Point(2, 2);
			this.mLstEvents.Margin = new System.Windows.Forms.Padding(2);
			this.mLstEvents.Name = "mLstEvents";
			this.mLstEvents.Size = new System.Drawing.Size(524, 469);
			this.mLstEvents.TabIndex = 0;
			this.mLstEvents.SelectedIndexChanged += new System.EventHandler(this.mLstEvents_SelectedIndexChanged);
			this.mLstEvents.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.mLstEvents_ItemCheck);
			this.mLstEvents.Click += new System.EventHandler(this.mLstEvents_Click);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.splitContainer1);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Margin = new System.Windows.Forms.Padding(2);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(2);
			this.tabPage2.Size = new System.Drawing.Size(528, 477);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Fields";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(2, 2);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.mLblPropAvailable);
			this.splitContainer1.Panel1.Controls.Add(this.mListPropAvailable);
			this.splitContainer1.Panel1.Controls.Add(this.mBtnPropRemove);
			this.splitContainer1.Panel1.Controls.Add(this.mBtnPropAdd);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.mLblPropSelected);
			this.splitContainer1.Panel2.Controls.Add(this.mListPropSelected);
			this.splitContainer1.Panel2.Controls.Add(this.mBtnPropUp);
			this.splitContainer1.Panel2.Controls.Add(this.mBtnPropDown);
			this.splitContainer1.Size = new System.Drawing.Size(524, 473);
			this.splitContainer1.SplitterDistance = 262;
			this.splitContainer1.TabIndex = 0;
			// 
			// mLblPropAvailable
			// 
			this.mLblPropAvailable.AutoSize = true;
			this.mLblPropAvailable.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.mLblPropAvailable.Location = new System.Drawing.Point(3, 6);
			this.mLblPropAvailable.Name = "mLblPropAvailable";
			this.mLblPropAvailable.Size = new System.Drawing.Size(99, 13);
			this.mLblPropAvailable.TabIndex = 22;
			this.mLblPropAvailable.Text = "Available attributes:";
			this.mLblPropAvailable.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mListPropAvailable
			// 
			this.mListPropAvailable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mListPropAvailable.Location = new System.Drawing.Point(3, 26);
			this.mListPropAvailable.Name = "mListPropAvailable";
			this.mListPropAvailable.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.mListPropAvailable.Size = new System.Drawing.Size(222, 446);
			this.mListPropAvailable.Sorted = true;
			this.mListPropAvailable.TabIndex = 19;
			this.mListPropAvailable.SelectedIndexChanged += new System.EventHandler(this.mListPropAvailable_SelectedIndexChanged);
			this.mListPropAvailable.DoubleClick += new System.EventHandler(this.mListPropAvailable_DoubleClick);
			// 
			// mBtnPropRemove
			// 
			this.mBtnPropRemove.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.mBtnPropRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mBtnPropRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(1)));
			this.mBtnPropRemove.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.mBtnPropRemove.Location = new System.Drawing.Point(231, 250);
			this.mBtnPropRemove.Name = "mBtnPropRemove";
			this.mBtnPropRemove.Size = new System.Drawing.Size(28, 28);
			this.mBtnPropRemove.TabIndex = 21;
			this.mBtnPropRemove.Text = "<<";
			this.mBtnPropRemove.Click += new System.EventHandler(this.mBtnPropRemove_Click);
			// 
			// mBtnPropAdd
			// 
			this.mBtnPropAdd.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.mBtnPropAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mBtnPropAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(1)));
			this.mBtnPropAdd.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.mBtnPropAdd.Location = new System.Drawing.Point(231, 216);
			this.mBtnPropAdd.Name = "mBtnPropAdd";
			this.mBtnPropAdd.Size = new System.Drawing.Size(28, 28);
			this.mBtnPropAdd.TabIndex = 20;
			this.mBtnPropAdd.Text = ">>";
			this.mBtnPropAdd.Click += new System.EventHandler(this.mBtnPropAdd_Click);
			// 
			// mLblPropSelected
			// 
			this.mLblPropSelected.AutoSize = true;
			this.mLblPropSelected.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.mLblPropSelected.Location = new System.Drawing.Point(3, 6);
			this.mLblPropSelected.Name = "mLblPropSelected";
			this.mLblPropSelected.Size = new System.Drawing.Size(98, 13);
			this.mLblPropSelected.TabIndex = 23;
			this.mLblPropSelected.Text = "Selected attributes:";
			this.mLblPropSelected.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mListPropSelected
			// 
			this.mListPropSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mListPropSelected.Location = new System.Drawing.Point(3, 26);
			this.mListPropSelected.Name = "mListPropSelected";
			this.mListPropSelected.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.mListPropSelected.Size = new System.Drawing.Size(218, 446);
			this.mListPropSelected.TabIndex = 22;
			this.mListPropSelected.SelectedIndexChanged += new System.EventHandler(this.mListPropSelected_SelectedIndexChanged);
			this.mListPropSelected.DoubleClick += new System.EventHandler(this.mListPropSelected_DoubleClick);
			// 
			// mBtnPropUp
			// 
			this.mBtnPropUp.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.mBtnPropUp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mBtnPropUp.Font = new System.Drawing.Font("Wingdings", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(1)));
			this.mBtnPropUp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.mBtnPropUp.Location = new System.Drawing.Point(227, 216);
			this.mBtnPropUp.Name = "mBtnPropUp";
			this.mBtnPropUp.Size = new System.Drawing.Size(28, 28);
			this.mBtnPropUp.TabIndex = 20;
			this.mBtnPropUp.Text = "é";
			this.mBtnPropUp.Click += new System.EventHandler(this.mBtnPropUp_Click);
			// 
			// mBtnPropDown
			// 
			this.mBtnPropDown.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.mBtnPropDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mBtnPropDown.Font = new System.Drawing.Font("Wingdings", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(1)));
			this.mBtnPropDown.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.mBtnPropDown.Location = new System.Drawing.Point(227, 250);
			this.mBtnPropDown.Name = "mBtnPropDown";
			this.mBtnPropDown.Size = new System.Drawing.Size(28, 28);
			this.mBtnPropDown.TabIndex = 21;
			this.mBtnPropDown.Text = "ê";
			this.mBtnPropDown.Click += new System.EventHandler(this.mBtnPropDown_Click);
			// 
			// mBtnOk
			// 
			this.mBtnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mBtnOk.Location = new System.Drawing.Point(428, 528);
			this.mBtnOk.Margin = new System.Windows.Forms.Padding(2);
			this.mBtnOk.Name = "mBtnOk";
			this.mBtnOk.Size = new System.Drawing.Size(56, 19);
			this.mBtnOk.TabIndex = 1;
			this.mBtnOk.Text = "OK";
			this.mBtnOk.UseVisualStyleBackColor = true;
			this.mBtnOk.Click += new System.EventHandler(this.mBtnOk_Click);
			// 
			// mBtnCancel
			// 
			this.mBtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mBtnCancel.Location = new System.Drawing.Point(489, 528);
			this.mBtnCancel.Margin = new System.Windows.Forms.Padding(2);
			this.mBtnCancel.Name = "mBtnCancel";
			this.mBtnCancel.Size = new System.Drawing.Size(56, 19);
			this.mBtnCancel.TabIndex = 2;
			this.mBtnCancel.Text = "Cancel";
			this.mBtnCancel.UseVisualStyleBackColor = true;
			this.mBtnCancel.Click += new System.EventHandler(this.mBtnCancel_Click);
			// 
			// TracerSettingDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(554, 557);
			this.Controls.Add(this.mBtnCancel);
			this.Controls.Add(this.mBtnOk);
			this.Controls.Add(this.mTabCtrl);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TracerSettingDialog";
			this.Text = "TracerSettingDialog";
			this.mTabCtrl.ResumeLayout(false);
			this.mTabPageEvents.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}

	#endregion
}
