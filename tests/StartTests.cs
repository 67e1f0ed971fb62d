/*
 * Starts the host program as its own process under mono, loading the add-in, and types three
 * command lines into its standard input. The test then checks that the host exits with code 0
 * within 30 seconds, and that its output holds the area warning and a listing of the draft and its
 * one symbol.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CADdyAddIn.Tests
{
    public class StartTests
    {
        [Fact]
        public void HostProgramLoadsTheAddInRunsTypedCommandsAndStopsAtTheEndOfInput()
        {
            string dir = Path.GetDirectoryName(typeof(AddIn).Assembly.Location);
            ProcessStartInfo start = new ProcessStartInfo("mono", "CADdyHost.exe CADdyAddIn.dll")
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (Process host = Process.Start(start))
            {
                host.StandardInput.WriteLine("symbol lib/a.sym A 0 0");
                host.StandardInput.WriteLine("Event2D.CheckAreaAll");
                host.StandardInput.WriteLine("list");
                // Closing input is the end of input that lets the host stop. Reading all output
                // before waiting keeps a full output pipe from blocking it.
                host.StandardInput.Close();
                string output = host.StandardOutput.ReadToEnd();
                Assert.True(host.WaitForExit(30000));
                Assert.Equal(0, host.ExitCode);
                Assert.Contains("warning: Bitte definieren Sie zuerst", output);
                Assert.Contains("1 XOpSkB2Draft scale 1 target", output);
                Assert.Contains("2   XOpSymbol lib/a.sym A (0,0)-(10,10)", output);
            }
        }
    }
}
