/*
 * A WinForms text box that records a key combination instead of typed text. A key pressed with at
 * least one modifier is stored and shown as "Ctrl + Alt + Shift + Key". A saved string in that
 * form can be parsed back. getUser32KeyModifier turns the stored modifiers into the flags
 * RegisterHotKey takes.
 */
using System;
using System.Windows.Forms;

namespace sellario
{
    public class HotkeyControl : TextBox
    {
        private Keys hotkey = Keys.None;
        private Keys modifiers = Keys.None;

        public Keys Hotkey
        {
            get { return hotkey; }
        }

        public HotkeyControl()
        {
            // Turns off the box's built-in shortcuts, so combinations such as Ctrl+C reach
            // OnKeyDown and can be recorded.
            ShortcutsEnabled = false;
        }

        public static HotkeyControl createHotkey(string text)
        {
            HotkeyControl control = new HotkeyControl();
            control.convertHotKeyStringToVal(text);
            control.Text = text;
            return control;
        }

        public void convertHotKeyStringToVal(string text)
        {
            hotkey = Keys.None;
            modifiers = Keys.None;
            // Reverses the text built in OnKeyDown. "Ctrl + Alt + F5" splits on '+', and each part
            // is trimmed; Control and Alt are set and "F5" becomes the key. Parts that match
            // nothing are skipped, and the last parsable key name wins.
            foreach (string part in text.Split('+'))
            {
                string name = part.Trim();
                Keys key;
                if (name == "Ctrl")
                {
                    modifiers |= Keys.Control;
                }
                else if (name == "Alt")
                {
                    modifiers |= Keys.Alt;
                }
                else if (name == "Shift")
                {
                    modifiers |= Keys.Shift;
                }
                else if (Enum.TryParse(name, true, out key))
                {
                    hotkey = key;
                }
            }
        }

        /// <summary>
        /// OnKeyDown only stores Control, Alt and Shift, so those are the only modifiers mapped
        /// here.
        /// </summary>
        public HotKey.KeyModifiers getUser32KeyModifier()
        {
            HotKey.KeyModifiers result = HotKey.KeyModifiers.None;
            if ((modifiers & Keys.Control) != 0)
            {
                result |= HotKey.KeyModifiers.Control;
            }
            if ((modifiers & Keys.Alt) != 0)
            {
                result |= HotKey.KeyModifiers.Alt;
            }
            if ((modifiers & Keys.Shift) != 0)
            {
                result |= HotKey.KeyModifiers.Shift;
            }
            return result;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning false for any combination with a modifier keeps it from being handled as a
            // command key, so it arrives as a KeyDown.
            if ((keyData & Keys.Modifiers) != Keys.None)
            {
                return false;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Stops the key from being typed into the box; Text changes only through the
            // assignment below.
            e.SuppressKeyPress = true;
            Keys key = e.KeyCode;
            // Requires a modifier together with a non-modifier key. Pressing Ctrl and then F5
            // records Control+F5, while Ctrl alone or a bare F5 leaves the stored combination
            // unchanged.
            if (e.Modifiers == Keys.None || key == Keys.ControlKey || key == Keys.ShiftKey || key == Keys.Menu
                || key == Keys.LWin || key == Keys.RWin)
            {
                return;
            }
            hotkey = key;
            modifiers = e.Modifiers;
            string text = "";
            if ((modifiers & Keys.Control) != 0)
            {
                text += "Ctrl + ";
            }
            if ((modifiers & Keys.Alt) != 0)
            {
                text += "Alt + ";
            }
            if ((modifiers & Keys.Shift) != 0)
            {
                text += "Shift + ";
            }
            Text = text + hotkey.ToString();
        }
    }
}
