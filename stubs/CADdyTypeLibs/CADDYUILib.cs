// Stand-in for the host program's type library CADDYUILIB (no host here): messages go to standard
// output, and the main window's handle is the one the host program sets.
using System;

namespace CADDYUILib
{
    public interface ICADdyUIManager
    {
        void Warning(string text);
        void Information(string text);
        int MainWindowHandle { get; }
    }

    public class CADdyUIManagerClass : ICADdyUIManager
    {
        public void Warning(string text) { Console.WriteLine("warning: " + text); }
        public void Information(string text) { Console.WriteLine("information: " + text); }
        public int MainWindowHandle { get; set; }
    }
}
