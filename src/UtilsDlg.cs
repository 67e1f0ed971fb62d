using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace CADdyAddIn
{
    /// <summary>
    /// Helpers for the add-in's dialogs: number text through CADdy.CultureInfoENUS, the field
    /// events that go to the host as "val.val" commands, and the window's place in the settings
    /// file.
    /// </summary>
    class UtilsDlg
    {
        internal enum InputType { SIMPLE, DOUBLE, LENGTH }

        /// <summary>
        /// Reads a number written with "." as decimal separator; text that is not one gives
        /// fallback.
        /// </summary>
        internal static double ParseDouble(string text, double fallback)
        {
            double value;
            if (double.TryParse(text, NumberStyles.Float, CADdy.CultureInfoENUS, out value))
                return value;
            return fallback;
        }

        internal static string FormatInteger(int value)
        {
            return value.ToString(CADdy.CultureInfoENUS);
        }

        internal static string FormatDouble(double value)
        {
            return value.ToString(CADdy.CultureInfoENUS);
        }

        internal static string FormatLength(double value)
        {
            return value.ToString("0.00", CADdy.CultureInfoENUS);
        }

        /// <summary>
        /// Enter moves the focus to the next control in tab order (the previous one when forward is
        /// false) and is consumed; any other key is left to the caller.
        /// </summary>
        internal static bool HandleTabOrder(Form form, object sender, KeyPressEventArgs e, bool forward)
        {
            if (e.KeyChar != (char)Keys.Return)
                return false;
            form.SelectNextControl((Control)sender, forward, true, true, true);
            e.Handled = true;
            return true;
        }

        /// <summary>
        /// With key arguments, a DOUBLE or LENGTH field refuses a character that can't be part of a
        /// number. With null arguments the field was left, and its text goes to the host as
        /// "val.val &lt;name&gt; &lt;text&gt;".
        /// </summary>
        internal static void SendValueEvent(object sender, KeyPressEventArgs e, string name, InputType type)
        {
            if (e != null)
            {
                if (type != InputType.SIMPLE && !char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar)
                    && "+-.eE".IndexOf(e.KeyChar) < 0)
                    e.Handled = true;
                return;
            }
            CADdy.FrameManager.SendCommand("val.val " + name + " " + ((Control)sender).Text);
        }

        /// <summary>
        /// Puts the window where SaveAuxWindow left it; without a stored place it stays where it
        /// is.
        /// </summary>
        internal static void LoadAuxWindow(string key, Form form)
        {
            int left, top, width, height;
            FormWindowState state;
            string file = ParaEvent.IniFileName;
            if (!int.TryParse(IniFile.GetIniFileString(file, key, "Left", ""), out left)
                || !int.TryParse(IniFile.GetIniFileString(file, key, "Top", ""), out top)
                || !int.TryParse(IniFile.GetIniFileString(file, key, "Width", ""), out width)
                || !int.TryParse(IniFile.GetIniFileString(file, key, "Height", ""), out height))
                return;
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = new Rectangle(left, top, width, height);
            if (Enum.TryParse(IniFile.GetIniFileString(file, key, "WindowState", ""), out state))
                form.WindowState = state;
        }

        /// <summary>
        /// Stores the window's normal bounds and its state under section key.
        /// </summary>
        internal static void SaveAuxWindow(string key, Form form)
        {
            string file = ParaEvent.IniFileName;
            Rectangle bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            IniFile.SetIniFileString(file, key, "Left", FormatInteger(bounds.Left));
            IniFile.SetIniFileString(file, key, "Top", FormatInteger(bounds.Top));
            IniFile.SetIniFileString(file, key, "Width", FormatInteger(bounds.Width));
            IniFile.SetIniFileString(file, key, "Height", FormatInteger(bounds.Height));
            IniFile.SetIniFileString(file, key, "WindowState", form.WindowState.ToString());
        }

        /// <summary>
        /// Stores the window when m is a minimize, maximize or restore system command; any other
        /// message is left alone.
        /// </summary>
        internal static void SaveAuxWindowOnMiniMaximize(ref Message m, string key, Form form)
        {
            const int WM_SYSCOMMAND = 0x0112;
            const long SC_MINIMIZE = 0xF020, SC_MAXIMIZE = 0xF030, SC_RESTORE = 0xF120;
            if (m.Msg != WM_SYSCOMMAND)
                return;
            long command = m.WParam.ToInt64() & 0xFFF0;
            if (command == SC_MINIMIZE || command == SC_MAXIMIZE || command == SC_RESTORE)
                SaveAuxWindow(key, form);
        }

        /// <summary>
        /// Has the host redraw once.
        /// </summary>
        internal static void Invalidate()
        {
            CADdy.GraficRefreshManager.StartGraficRefresh();
            CADdy.GraficRefreshManager.StopGraficRefresh();
        }
    }
}
