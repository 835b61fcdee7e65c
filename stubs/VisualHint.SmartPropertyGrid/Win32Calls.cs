// Part of a small stand-in for the VisualHint.SmartPropertyGrid property grid control,
// written from this project's callers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>
    /// The few Win32 text and message helpers the callers use, done in managed code only (Mono has
    /// no user32/gdi32): text goes through TextRenderer and the font, and messages are handed to
    /// the managed control behind the handle.
    /// </summary>
    public static class Win32Calls
    {
        public const int DT_LEFT = 0x0000;
        public const int DT_CENTER = 0x0001;
        public const int DT_VCENTER = 0x0004;
        public const int DT_WORDBREAK = 0x0010;
        public const int DT_SINGLELINE = 0x0020;
        public const int DT_CALCRECT = 0x0400;
        public const int DT_NOPREFIX = 0x0800;

        public const int WS_BORDER = 0x00800000;
        public const int WS_EX_CLIENTEDGE = 0x00000200;

        public const int WM_SETFOCUS = 0x0007;
        public const int WM_KILLFOCUS = 0x0008;
        public const int WM_CHAR = 0x0102;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
        public const int EM_GETMARGINS = 0x00D4;

        /// <summary>Left and right inner margin, in pixels, reported for text boxes.</summary>
        private const int TextBoxMargin = 1;

        /// <summary>Only the text height is used by the callers.</summary>
        public struct TEXTMETRIC
        {
            public int tmHeight;
        }

        public static Size GetTextExtent(Graphics graphics, string text, Font font)
        {
            return TextRenderer.MeasureText(graphics, text ?? string.Empty, font, Size.Empty,
                TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | TextFormatFlags.SingleLine);
        }

        /// <summary>
        /// Draws the text in the rectangle. With DT_CALCRECT nothing is drawn: the rectangle's height
        /// is set to the height of the (word-wrapped) text, and without DT_WORDBREAK its width too.
        /// </summary>
        public static void DrawText(Graphics graphics, string text, ref Rectangle rect, Font font, Color color, int format)
        {
            TextFormatFlags flags = ToTextFormatFlags(format);
            if ((format & DT_CALCRECT) != 0)
            {
                Size proposed = (format & DT_WORDBREAK) != 0 ? new Size(Math.Max(rect.Width, 1), int.MaxValue) : Size.Empty;
                Size size = TextRenderer.MeasureText(graphics, text ?? string.Empty, font, proposed, flags);
                rect.Height = size.Height;
                if ((format & DT_WORDBREAK) == 0)
                {
                    rect.Width = size.Width;
                }
            }
            else
            {
                TextRenderer.DrawText(graphics, text ?? string.Empty, font, rect, color, flags);
            }
        }

        public static void GetTextMetrics(Graphics graphics, Font font, ref TEXTMETRIC textMetric)
        {
            textMetric.tmHeight = (int)Math.Ceiling(font.GetHeight(graphics));
        }

        /// <summary>
        /// Hands the message to the managed control behind the handle: EM_GETMARGINS returns the
        /// text box margins (low word left, high word right), WM_CHAR and the left button messages
        /// go through the control's message handling (a text box types a character, other controls
        /// raise KeyPress; a press or release is handled as one from the mouse), WM_SETFOCUS
        /// focuses the control and WM_KILLFOCUS gives the focus to its parent.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
            {
                return 0;
            }

            switch (msg)
            {
                case EM_GETMARGINS:
                    return control is TextBoxBase ? (TextBoxMargin | (TextBoxMargin << 16)) : 0;
                case WM_CHAR:
                case WM_LBUTTONDOWN:
                case WM_LBUTTONUP:
                    Message message = Message.Create(hWnd, msg, new IntPtr(wParam), new IntPtr(lParam));
                    control.WindowTarget.OnMessage(ref message);
                    return message.Result.ToInt32();
                case WM_SETFOCUS:
                    control.Focus();
                    return 0;
                case WM_KILLFOCUS:
                    if (control.ContainsFocus && control.Parent != null)
                    {
                        control.Parent.Focus();
                    }
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>Like <see cref="SendMessage"/>, but handled later on the control's thread.</summary>
        public static bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null || !control.IsHandleCreated)
            {
                return false;
            }
            control.BeginInvoke(new Action(() => SendMessage(hWnd, msg, wParam, lParam)));
            return true;
        }

        public static int LoWord(int value)
        {
            return value & 0xFFFF;
        }

        public static int HiWord(int value)
        {
            return (value >> 16) & 0xFFFF;
        }

        /// <summary>The DT_ alignment and wrapping bits have the same values as TextFormatFlags.</summary>
        private static TextFormatFlags ToTextFormatFlags(int format)
        {
            const int Supported = DT_CENTER | DT_VCENTER | DT_WORDBREAK | DT_SINGLELINE | DT_NOPREFIX;
            return (TextFormatFlags)(format & Supported);
        }
    }
}
