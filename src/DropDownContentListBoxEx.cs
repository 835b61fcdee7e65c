using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using torneTec.ConfigurationDesk.PropertyConfiguration.Controls;
using PropertyValue = VisualHint.SmartPropertyGrid.PropertyValue;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// Extends the listbox with support of drawing and skipping disabled elements
    /// </summary>
	internal class DropDownContentListBoxEx : ListBox, IDropDownContent
	{
		/// <summary>
		/// Creates a new DropDownContentListBoxEx.
		/// </summary>
		public DropDownContentListBoxEx()
		{
			// Off so the height set in InitializeContent is kept instead of being rounded to whole
			// items.
			this.IntegralHeight = false;
			this.DrawMode = DrawMode.OwnerDrawFixed;
			this.DrawItem += this.OnDrawItem;
			this.DisplayMember = "Name";
		}
		//------------------------------------------------------------------------------ 
		private void OnDrawItem(object sender, DrawItemEventArgs e)
		{
			int idx = e.Index;
			// Index -1 arrives when drawing focus on an empty list.
			if (idx == -1 || idx >= this.Items.Count)
			{
				return;
			}
			e.DrawBackground();
			if ((e.State & DrawItemState.Focus) != 0)
			{
				e.DrawFocusRectangle();
			}
			Color col = this.ForeColor;
			// With no enable states, selected rows use the highlight text color. With enable
			// states, disabled rows use the grid's disabled color, and enabled rows keep
			// ForeColor. enableStates needs an entry for every item index.
			if (enableStates == null)
			{
				if ((e.State & DrawItemState.Selected) != 0)
				{
					col = SystemColors.HighlightText;
				}
			}
			else if (enableStates[idx] == 0) // forbidden to select element
			{
				col = _ownerPropertyEnumerator.Property.ParentGrid.DisabledForeColor;
			}
			// DrawValue picks its image from ImageIndex, so it is pointed at this row for the call
			// and then restored.
			int oldImageIndex = _propValue.ImageIndex;
			_propValue.ImageIndex = idx;
			_propValue.DrawValue(e.Graphics, e.Bounds, col, _ownerPropertyEnumerator, Items[idx] as string);
			_propValue.ImageIndex = oldImageIndex;
		}

		//------------------------------------------------------------------------------ 
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			// A selection landing on a disabled item moves to the next enabled item in the
			// direction of travel. If there is none, the previous selection is restored. Assigning
			// SelectedIndex runs this method again.
			if (enableStates != null && SelectedIndex != -1)
			{
				int currentindex = SelectedIndex;

				if (enableStates[currentindex] == 0) // forbidden to select element
				{
					// Direction is judged against the last accepted index; for example, a move
					// from 2 to a disabled 3 searches 4 and beyond.
					if (currentindex > prevSelectedIndex) // the selection has been done down
					{
						currentindex = GetNextEnabledValueIndex(true, currentindex);
					}
					else // the selection has been done up
					{
						currentindex = GetNextEnabledValueIndex(false, currentindex);
					}
				}

				if (currentindex != -1)
				{
					SelectedIndex = currentindex;
					prevSelectedIndex = currentindex;
				}
				else
				{
					SelectedIndex = prevSelectedIndex;
				}
			}
			_propValue.ImageIndex = SelectedIndex;
		}

		//------------------------------------------------------------------------------ 
		private int GetNextEnabledValueIndex(bool forward, int currentIndex)
		{
			int nextIndex = currentIndex;
			if (!forward && nextIndex > 0)
			{
				nextIndex--;
				if (enableStates[nextIndex] == 0) // forbidden to select element
				{
					if (nextIndex != 0)
					{
						nextIndex = GetNextEnabledValueIndex(forward, nextIndex);
					}
					else
					{
						nextIndex = -1;
					}
				}
			}
			else if (nextIndex < (enableStates.Count - 1))
			{
				nextIndex++;
				if (enableStates[nextIndex] == 0) // forbidden to select element
				{
					if (nextIndex != (enableStates.Count - 1))
					{
						nextIndex = GetNextEnabledValueIndex(forward, nextIndex);
					}
					else
					{
						nextIndex = -1;
					}
				}
			}
			return nextIndex;
		}

		//------------------------------------------------------------------------------ 
		public int GetSelectedIndex()
		{
			return SelectedIndex;
		}

		//------------------------------------------------------------------------------ 
		public void InitializeContent(VisualHint.SmartPropertyGrid.PropertyEnumerator propEnum, object valueKey)
		{
			_ownerPropertyEnumerator = propEnum;

			// Tag must hold an IPropertyValue. Enable states exist only when its control is a
			// PropertyListboxCtrl.
			IPropertyValue val = _ownerPropertyEnumerator.Property.Tag as IPropertyValue;
			PropertyListboxCtrl listbox = val.PropertyControl as PropertyListboxCtrl;

			if (listbox != null)
			{
				enableStates = listbox.EnablesStates;
			}

			Graphics gr = this.CreateGraphics();
			int width = 0;
			// A null valueKey means the property's own value.
			_propValue = valueKey == null ? propEnum.Property.Value : (PropertyValue)propEnum.Property.GetValue(valueKey);
			object[] values = _propValue.GetDisplayedValues();
			foreach (object refval in values)
			{
				this.Items.Add(refval.ToString());
				Size extend = Win32Calls.GetTextExtent(gr, refval.ToString(), propEnum.Property.ParentGrid.Font);
				if (width < extend.Width)
				{
					width = extend.Width;
				}
			}

			Win32Calls.TEXTMETRIC tm = new Win32Calls.TEXTMETRIC();
			Win32Calls.GetTextMetrics(gr, propEnum.Property.ParentGrid.Font, ref tm);
			gr.Dispose();

			// Example: a font height of 15 and a vertical margin of 5 give 18 px items.
			this.ItemHeight = tm.tmHeight + propEnum.Property.ParentGrid.PropertyVerticalMargin - 2;
			// Shows every item up to 200 px, but never less than one item. For example, 20 items
			// of 18 px give 200, and an empty list gives 18.
			this.Height = Math.Max(ItemHeight, Math.Min(200, ItemHeight * values.Length));
			this.Width = width + 2 * VisualHint.SmartPropertyGrid.PropertyGrid.GlobalTextMargin;
			// Adds a square image column of item height plus a margin.
			if (_propValue.ImageList != null) this.Width += ItemHeight + VisualHint.SmartPropertyGrid.PropertyGrid.GlobalTextMargin;

			this.DrawMode = DrawMode.OwnerDrawFixed;
			this.SelectedItem = _propValue.DisplayString;

			// Set after the initial selection so that direction detection starts from it. It is -1
			// when the display string is not in the list.
			prevSelectedIndex = this.SelectedIndex;
		}
		//------------------------------------------------------------------------------ 
		public bool HasToBeClosedOnClick()
		{
			return true;
		}

		/// <summary>Overridden to remove the border of the drop-down</summary>
		/// <exclude/>
		protected override CreateParams CreateParams
			{
			[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
			get
			{
				CreateParams cp = base.CreateParams;
				// Removes the border and client-edge styles from the drop-down.
				cp.Style &= ~(Win32Calls.WS_BORDER); // for Windows 2000
				cp.ExStyle &= ~(Win32Calls.WS_EX_CLIENTEDGE); // for Windows 2000
				return cp;
			}
		}
		//------------------------------------------------------------------------------ 
		/// <summary>Gets the selected value</summary>
		public object GetValue()
		{
			// A disabled item left selected yields null.
			if (enableStates != null && SelectedIndex != -1 && enableStates[SelectedIndex] == 0) // forbidden to select element
			{
				return null;
			}
			return SelectedItem;
		}

		/// <summary>Callback for focus control</summary>
		protected override void OnGotFocus(EventArgs e)
		{
			// Focus events carry the window recorded from the last WM_SETFOCUS or WM_KILLFOCUS.
			base.OnGotFocus(new FocusEventArgs(_wmFocusMissingArg, false));
		}
		//------------------------------------------------------------------------------ 
		/// <summary>Callback for focus control</summary>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(new FocusEventArgs(_wmFocusMissingArg, false));
		}

		/// <summary>Callback for notifying messages focus control</summary>
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref Message m) {
			if (m.Msg == Win32Calls.WM_SETFOCUS) { // focus control must be passed to OnGotFocus(), be it an owner of a handle or not
				_wmFocusMissingArg = Control.FromHandle(m.WParam);
			} else if (m.Msg == Win32Calls.WM_KILLFOCUS) { // focus control must be passed to OnLostFocus(), be it an owner of a handle or not
				_wmFocusMissingArg = Control.FromHandle(m.WParam);
			}			
			base.WndProc(ref m);
		}
		private Control _wmFocusMissingArg = null;
		// Attributes ------------------------------------------------------------------ 
		private VisualHint.SmartPropertyGrid.PropertyEnumerator _ownerPropertyEnumerator;
		private PropertyValue _propValue;
		private IList<byte> enableStates;
		private int prevSelectedIndex;//stored selectedItems positions
	}
}
