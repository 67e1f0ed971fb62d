/*
 * Tests the area check commands by typing lines into the host through TestHost and checking the
 * printed messages, the frame's selection, its highlighted objects and its running action. Each
 * test opens its own TestHost, which deletes the settings file and redirects console output. Run
 * returns only what the lines just given printed, so each assertion sees one step at a time.
 */
using System.Linq;
using CADDYMODELLib;
using Xunit;

namespace CADdyAddIn.Tests
{
    public class CheckAreaTests
    {
        /// <summary>
        /// The placement area spans 0 to 100 and the exclusion area 40 to 60 on both axes. a.sym
        /// placed at (x,y) covers x to x+10, as the listing in StartTests shows. So PartlyOutside
        /// (95 to 105) crosses the right edge, InExclusion (45 to 55) lies in the exclusion, and
        /// Inside lies clear of both.
        /// </summary>
        static readonly string[] AreasAndSymbols =
        {
            "rect Aufstellfläche 0 0 100 100",
            "rect Ausschlussfläche 40 40 60 60",
            "symbol lib/a.sym Inside 10 10",
            "symbol lib/a.sym PartlyOutside 95 10",
            "symbol lib/a.sym InExclusion 45 45",
        };

        /// <summary>
        /// Cast throws if the selection holds anything but symbols, and the names come in the order
        /// of the selection list.
        /// </summary>
        static string[] SelectedNames(TestHost host)
        {
            return host.Frame.Selection.Items.Cast<CADdyOp2DSymbolClass>().Select(s => s.Name).ToArray();
        }

        [Fact]
        public void CheckAllReportsAndSelectsTheOffendingSymbols()
        {
            using (TestHost host = new TestHost())
            {
                host.Run(AreasAndSymbols);
                string output = host.Run("Event2D.CheckAreaAll");
                Assert.Contains("warning: Diese Symbole verletzen", output);
                Assert.Equal(new[] { "PartlyOutside", "InExclusion" }, SelectedNames(host));
                Assert.Null(host.Frame.RunningAction);
                // The check must leave this flag off once it has finished.
                Assert.False(PlaceSymbolsArea.UseArea);

                // These lines add a second area from 200 to 300 whose one symbol covers 210 to
                // 220, so the next check reports nothing and the earlier selection must be gone.
                host.Run("select", "board 1", "rect Aufstellfläche 200 0 300 100", "symbol lib/a.sym Inside 210 10");
                output = host.Run("Event2D.CheckAreaAll");
                Assert.Contains("information: Keine Symbole gefunden", output);
                Assert.Empty(host.Frame.Selection.Items);
            }
        }

        [Fact]
        public void CheckOfASelectionAnswersTheSelectionEvent()
        {
            using (TestHost host = new TestHost())
            {
                host.Run(AreasAndSymbols);
                string output = host.Run("Event2D.CheckArea");
                Assert.Contains("prompt: Bitte selektieren Sie die zu prüfenden Symbole.", output);
                // Two objects stay highlighted while the command waits for a selection.
                Assert.Equal(2, host.Frame.Highlighted.Count);

                // While the command runs, each selection is checked on its own, and of these items
                // only PartlyOutside is reported.
                output = host.Run("select 1 12 13");
                Assert.Contains("warning: Diese Symbole verletzen", output);
                Assert.Equal(new[] { "PartlyOutside" }, SelectedNames(host));

                // A selection without offending symbols gives the information message, and
                // val.break then ends the command and clears the highlighting.
                output = host.Run("select 12", "val.break");
                Assert.Contains("information: Keine Symbole gefunden", output);
                Assert.Null(host.Frame.RunningAction);
                Assert.Empty(host.Frame.Highlighted);
            }
        }

        [Fact]
        public void WithoutAreasTheUserIsSentToDefineThem()
        {
            using (TestHost host = new TestHost())
            {
                host.Run("symbol lib/a.sym A 0 0");
                string output = host.Run("Event2D.CheckAreaAll");
                Assert.Contains("warning: Bitte definieren Sie zuerst die Aufstell- und Ausschlussflächen.", output);
                // The host prints this for the ExcludeArea command the add-in passes the user on
                // to, so the line shows that hand-off took place.
                Assert.Contains("unknown command: Event2D.ExcludeArea", output);
                Assert.Null(host.Frame.RunningAction);
                Assert.Empty(host.Frame.Selection.Items);
            }
        }
    }
}
