using System;
using System.Windows.Forms;

namespace CADdyAddIn
{
    /// <summary>
    /// The host's main window, as the owner of the add-in's dialogs; the handle comes from the
    /// host's UI manager.
    /// </summary>
    internal class CADdyMainWindow : IWin32Window
    {
        public IntPtr Handle
        {
            get { return new IntPtr(CADdy.UIManager.MainWindowHandle); }
        }
    }
}
