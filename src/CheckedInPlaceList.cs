/*
 * An in-place list editor for a grid property that steps through the displayed values with arrow
 * keys, the mouse wheel, double-click and typed characters. Entries can be disabled: EnableStates
 * reads a byte per value from the PropertyListboxCtrl attached to the IPropertyValue in the
 * property's Tag. Zero means disabled, and a null list means all values are enabled. Stepping goes
 * through ProcessArrowKeyEx, which does nothing when ReadOnly, and then SetNextValue. SetNextValue
 * updates ActualText and ImageIndex, then commits through ValidateTextInternal when RealtimeChange
 * is set, or only repaints otherwise.
 */
using System.Collections.Generic;
using VisualHint.SmartPropertyGrid;
using System.Windows.Forms;
using System;
using System.Security.Permissions;
using System.Globalization;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    internal class CheckedInPlaceList : PropInPlaceList
    {

        public CheckedInPlaceList(bool editable)
            : base(editable)
        {
        }

        /// <summary>
        /// Space only repaints. Up and Down step through the values, with Down going forward to the
        /// next index. F4 calls OnF4.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space)
            {
                Invalidate(false);
            }
            else if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {	
			    // Matches only when Alt is the sole modifier. OnF4 runs first, and the step below
			    // still happens afterwards.
			    if (ModifierKeys == Keys.Alt && e.KeyCode == Keys.Down)
			    {
				    OnF4();
			    }
			    ProcessArrowKeyEx(e.KeyCode);
			    Invalidate();
			    
            }
            else if (e.KeyCode == Keys.F4)
		    {
			    OnF4();
		    }
        }

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
	    protected override bool ProcessKeyPreview(ref Message m)
	    {
		    // Arrow keys are handled here so the grid does not move the selection to another row.
		    if (m.Msg == NativeMethods.WM_KEYDOWN)
		    {
			    // For WM_KEYDOWN the WParam holds the virtual key code; casting it through long
			    // avoids overflow on 64-bit pointers.
			    Keys key = (Keys) ((int) ((long) m.WParam));
			    if (key == Keys.Down || key == Keys.Up)
			    {
                    ProcessArrowKeyEx(key);
                    // Returning true consumes the message, so the grid never sees the arrow key.
                    return true;
			    }
		    }
		    return base.ProcessKeyPreview(ref m);
	    }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Integer division gives one step per 120-unit wheel notch. For example, a delta of
            // 240 gives two steps up, while -360 gives three steps down. A delta under 120 in size
            // gives no step, but the control still repaints and the event is still marked handled.
            int delta = e.Delta / 120;
            if (delta > 0)
            {
                for (int i = 0; i < delta; i++)
                {
                    this.ProcessArrowKeyEx(Keys.Up);
                }
            }
            else
            {
                for (int i = 0; i < -delta; i++)
                {
                    this.ProcessArrowKeyEx(Keys.Down);
                }
            }
            Invalidate();
            (e as HandledMouseEventArgs).Handled = true;
        }

        /// <summary>
        /// Finds the first display value equal to the current display string, then searches the
        /// others for one whose first letter matches the typed key, starting right after the
        /// current value and wrapping around. For example, with values Apple, Banana and Avocado
        /// and Apple current, typing 'a' skips Banana and picks Avocado; typing 'a' again wraps
        /// back to Apple. If the current string is not in the list, the key does nothing. A match
        /// is committed at once, whatever RealtimeChange is set to.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            string[] displayedValues = OwnerPropertyEnumerator.Property.Value.GetDisplayedValues();

            string strChar = new string(new char[] { e.KeyChar });
            IList<byte> enableStates = EnableStates;

            // Get the current index
            for (int i = 0; i < displayedValues.Length; i++)
            {
                if (OwnerPropertyEnumerator.Property.Value.DisplayString.Equals(displayedValues[i]))
                {
                    for (int j = 0; j < displayedValues.Length; j++)
                    {
                        // With n values, j runs from 0 to n-1, so the last candidate checked is
                        // the current value itself, at index i.
                        int index = (i + j + 1) % displayedValues.Length; // Restart at the first if necessary.
                        string value = displayedValues[index];
                        // Case-insensitive match on the first character; an empty display value
                        // never matches.
                        if (string.Compare(value, 0, strChar, 0, 1, true, CultureInfo.InvariantCulture) == 0)
                        {
                            // EnableStates and the display values share indexes, so the states
                            // list needs at least as many entries as there are values.
                            if (enableStates != null && enableStates[index] == 0)
                            {
                                // A disabled match is skipped and the search goes on with the next
                                // value.
                                continue;
                            }
                            else
                            {
                                Text = value;
                                ValidateTextInternal();
                                return;
                            }
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Finds the display value equal to ActualText and moves from it. With enable states, it
        /// moves to the nearest enabled neighbour. Without them, a value with HasMultipleValues
        /// jumps to the last entry when going backward or to the first when going forward.
        /// Otherwise it moves one step without wrapping, so going forward from the last of three
        /// values changes nothing.
        /// </summary>
        private void SetNextValue(bool forward)
        {
            object[] displayValues = OwnerPropertyEnumerator.Property.Value.GetDisplayedValues();
            IList<byte> enableStates = EnableStates;
            bool changed = false;

            for (int i = 0; i < displayValues.Length; i++)
            {
                // Find the currrent value in the list
                if (this.ActualText.Equals(displayValues[i]))
                {
                    if (enableStates != null)
                    {
                        int index = GetNextEnabledValueIndex(forward, i, enableStates);
                        if (index != -1)
                        {
                            this.ActualText = displayValues[index].ToString();
                            OwnerPropertyEnumerator.Property.Value.ImageIndex = index;
                            changed = true;
                        }
                    }
                    else if (OwnerPropertyEnumerator.Property.Value.HasMultipleValues)
                    {
                        if (!forward)
                        {
                            this.ActualText = displayValues[displayValues.Length - 1].ToString();
                            OwnerPropertyEnumerator.Property.Value.ImageIndex = displayValues.Length - 1;
                        }
                        else
                        {
                            ActualText = displayValues[0].ToString();
                            OwnerPropertyEnumerator.Property.Value.ImageIndex = 0;
                        }
                        // This branch repositions and commits or repaints on its own, and leaves
                        // changed false.
                        RepositionChildren();
                        if (RealtimeChange)
                        {
                            ValidateTextInternal();
                        }
                        else
                        {
                            this.Invalidate();
                        }
                    }
                    else if (!forward && i > 0)
                    {
                        this.ActualText = displayValues[i - 1].ToString();
                        OwnerPropertyEnumerator.Property.Value.ImageIndex = i - 1;
                        changed = true;
                    }
                    else if (forward && i < displayValues.Length - 1)
                    {
                        this.ActualText = displayValues[i + 1].ToString();
                        OwnerPropertyEnumerator.Property.Value.ImageIndex = i + 1;
                        changed = true;
                    }
                }

                // The first change is committed or repainted, and the scan ends.
                if (changed)
                {
                    if (RealtimeChange)
                    {
                        ValidateTextInternal();
                    }
                    else
                    {
                        this.Invalidate();
                    }
                    break;
                }
            }
        }

        protected virtual void ProcessArrowKeyEx(Keys key)
        {
            if (ReadOnly)
            {
                return;
            }
            SetNextValue(key == Keys.Down);
        }

        /// <summary>
        /// Moves one index in the given direction and recurses while it lands on a disabled entry.
        /// For example, states {1,0,0,1} going forward from 0 return 3, while {1,0,0} return -1
        /// because the end is reached on a disabled entry. If currentIndex is already at that end,
        /// it is returned unchanged. SetNextValue then re-selects the same value and still counts
        /// it as a change.
        /// </summary>
        private int GetNextEnabledValueIndex(bool forward, int currentIndex, IList<byte> enableStates)
        {
            int nextEnabledValueIndex = currentIndex;
            if (!forward && nextEnabledValueIndex > 0)
            {
                nextEnabledValueIndex--;
                if (enableStates[nextEnabledValueIndex] == 0)
                {
                    if (nextEnabledValueIndex != 0)
                    {
                        nextEnabledValueIndex = GetNextEnabledValueIndex(
                            forward, nextEnabledValueIndex, enableStates);
                    }
                    else
                    {
                        nextEnabledValueIndex = -1;
                    }
                }
            }
            else if (forward && nextEnabledValueIndex < enableStates.Count - 1)
            {
                nextEnabledValueIndex++;
                if (enableStates[nextEnabledValueIndex] == 0)
                {
                    if (nextEnabledValueIndex != enableStates.Count - 1)
                    {
                        nextEnabledValueIndex = GetNextEnabledValueIndex(
                            forward, nextEnabledValueIndex, enableStates);
                    }
                    else
                    {
                        nextEnabledValueIndex = -1;
                    }
                }
            }
            return nextEnabledValueIndex;
        }

        /// <summary>
        /// Returns null unless the Tag is an IPropertyValue whose PropertyControl is a
        /// PropertyListboxCtrl.
        /// </summary>
        private IList<byte> EnableStates
        {
            get
            {
                Adapter.IPropertyValue propValue 
                    = OwnerPropertyEnumerator.Property.Tag as Adapter.IPropertyValue;
                IList<byte> enableStates = null;
                if (propValue != null)
                {
                    if (propValue.PropertyControl != null)
                    {
                        Controls.PropertyListboxCtrl listbox
                            = propValue.PropertyControl as Controls.PropertyListboxCtrl;
                        if (listbox != null)
                        {
                            enableStates = listbox.EnablesStates;
                        }
                    }
                }
                return enableStates;
            }
        }

        /// <summary>
        /// A double-click makes one step in the given direction. The force flag is not used, and
        /// the result is always false.
        /// </summary>
        public override bool ScrollValueOnDoubleClick(bool forward, bool force)
        {
            SetNextValue(forward);
            return false;
        }
    }
}
