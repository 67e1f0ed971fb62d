using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CADDYMODELLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CADdyAddIn.Tests
{
    /// <summary>
    /// Starts the add-in in the host stand-in as its start command does, with a fresh settings
    /// file, and collects what the host and the add-in print.
    /// </summary>
    sealed class TestHost : IDisposable
    {
        readonly StringWriter _output = new StringWriter();
        readonly TextWriter _console = Console.Out;
        internal readonly CADdyHost.Host Host;

        internal TestHost()
        {
            File.Delete(ParaEvent.IniFileName);
            Console.SetOut(_output);
            Host = new CADdyHost.Host(typeof(AddIn).Assembly.Location);
        }

        internal CADDYFRAMELib.CADdyFrameManagerClass Frame
        {
            get { return Host.CADdy.Frame; }
        }

        /// <summary>Runs the lines, lets the UI thread catch up, and answers what they printed.</summary>
        internal string Run(params string[] lines)
        {
            int start = _output.GetStringBuilder().Length;
            foreach (string line in lines)
            {
                Host.Execute(line);
                Application.DoEvents();
            }
            return _output.ToString().Substring(start);
        }

        /// <summary>The objects of the target sketchboard of that class.</summary>
        internal List<T> OnBoard<T>()
        {
            return Frame.Sketchboard.Children.OfType<T>().ToList();
        }

        internal static List<T> Children<T>(CADdyOpObjectClass parent)
        {
            return parent.Children.OfType<T>().ToList();
        }

        public void Dispose()
        {
            Host.Stop();
            Application.DoEvents();
            Console.SetOut(_console);
        }
    }
}
