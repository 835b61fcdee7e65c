// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>A row value was changed through the grid.</summary>
    public class PropertyChangedEventArgs : EventArgs
    {
        public PropertyChangedEventArgs(PropertyEnumerator propEnum)
            : this(propEnum, null)
        {
        }

        /// <param name="propEnum">The changed row.</param>
        /// <param name="valueKey">The key of the changed additional value, or null for the main value.</param>
        public PropertyChangedEventArgs(PropertyEnumerator propEnum, object valueKey)
        {
            PropertyEnum = propEnum;
            ValueKey = valueKey;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }

        internal object ValueKey { get; private set; }
    }

    /// <summary>The button of a row's editor was clicked.</summary>
    public class PropertyButtonClickedEventArgs : EventArgs
    {
        public PropertyButtonClickedEventArgs(PropertyEnumerator propEnum)
        {
            PropertyEnum = propEnum;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }
    }

    /// <summary>A row was expanded or collapsed.</summary>
    public class PropertyExpandedEventArgs : EventArgs
    {
        internal PropertyExpandedEventArgs(PropertyEnumerator propEnum, bool expanded)
        {
            PropertyEnum = propEnum;
            Expanded = expanded;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }

        public bool Expanded { get; private set; }
    }

    /// <summary>The link of a hyperlink row was clicked.</summary>
    public class PropertyHyperLinkClickedEventArgs : EventArgs
    {
        internal PropertyHyperLinkClickedEventArgs(PropertyEnumerator propEnum)
        {
            PropertyEnum = propEnum;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }
    }

    /// <summary>The selected row changed.</summary>
    public class PropertySelectedEventArgs : EventArgs
    {
        internal PropertySelectedEventArgs(PropertyEnumerator propEnum)
        {
            PropertyEnum = propEnum;
        }

        internal PropertyEnumerator PropertyEnum { get; private set; }
    }

    /// <summary>
    /// An up/down button of a row's editor was pressed. <see cref="Value"/> starts as the shown
    /// text; a handler may replace it with the stepped text, which the grid then applies.
    /// </summary>
    public class PropertyUpDownEventArgs : EventArgs
    {
        public enum UpDownButtons
        {
            UbUp,
            UbDown
        }

        internal PropertyUpDownEventArgs(PropertyEnumerator propEnum, string value, UpDownButtons buttonPressed)
        {
            PropertyEnum = propEnum;
            Value = value;
            OriginalValue = value;
            ButtonPressed = buttonPressed;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }

        public string Value { get; set; }

        public UpDownButtons ButtonPressed { get; private set; }

        /// <summary>The text the event started with, to tell whether a handler replaced it.</summary>
        internal string OriginalValue { get; private set; }
    }

    /// <summary>An in-place editor is shown or hidden.</summary>
    public class InPlaceCtrlVisibleEventArgs : EventArgs
    {
        internal InPlaceCtrlVisibleEventArgs(PropertyEnumerator propEnum, Control inPlaceCtrl)
        {
            PropertyEnum = propEnum;
            InPlaceCtrl = inPlaceCtrl;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }

        public Control InPlaceCtrl { get; private set; }
    }

    /// <summary>
    /// Focus arguments of the in-place editors: the control that gains or loses the focus, and
    /// whether the focus moves because a key (Escape, Tab...) asked to leave the editor.
    /// </summary>
    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(Control focusControl, bool leaveKey)
        {
            FocusControl = focusControl;
            LeaveKey = leaveKey;
        }

        public Control FocusControl { get; private set; }

        public bool LeaveKey { get; private set; }
    }
}
