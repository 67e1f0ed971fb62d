/*
 * Tests the legend commands: placing a table of the used symbols with a preview that follows the
 * cursor, rebuilding it in place, and replacing or restoring an earlier legend. It also covers the
 * placement action's value events, the corner toggles, row grouping by summary mode, fitting
 * symbols into cells, deleting outline groups, the settings file and the dialog. Most tests type
 * lines into the host through TestHost, then read box coordinates, texts and counts of objects on
 * the board or in the frame's temporary set. The rest call Legend, UtilsSymbols, Utils2D,
 * ParaEvent and IniFile directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CADDYDATATYPESLib;
using CADDYFRAMELib;
using CADDYMODELLib;
using Xunit;

namespace CADdyAddIn.Tests
{
    public class LegendTests
    {
        /// <summary>
        /// Two Valve symbols, the second turned by 90, and one Gate_Valve from the same library.
        /// The legend therefore gets two rows, counted 2 and 1, whatever the turn.
        /// </summary>
        static readonly string[] ThreeSymbols =
        {
            "symbol lib/pumps.sym pumps/Valve 20 30",
            "symbol lib/pumps.sym pumps/Valve 50 30 90",
            "symbol lib/pumps.sym pumps/Gate_Valve 80 30",
        };

        [Fact]
        public void PlaceLegendPutsTheTableOfUsedSymbolsAtThePoint()
        {
            using (TestHost host = new TestHost())
            {
                host.Run(ThreeSymbols);
                // After the first point the preview follows move events, so its box can be read
                // from the temporary set.
                host.Run("Event2D.PlaceLegend", "val.point 0 0", "move 150 120");
                CADdyOp2DGroupClass preview = (CADdyOp2DGroupClass)host.Frame.Temporary.Keys.Single();
                // With the cursor at (150,120) the preview's top-left corner sits on the cursor:
                // the table is 90 wide (240 - 150) and 26 high (120 - 94).
                Assert.Equal("(150,94)-(240,120)", preview.Box2D.ToString());

                // The second point places the legend with its top-left corner at (200,100) and
                // ends the command as a single undo step.
                host.Run("val.point 200 100");

                CADdyOp2DGroupClass legend = host.OnBoard<CADdyOp2DGroupClass>().Single();
                Assert.Equal("Legende", legend.Name);
                Assert.Empty(host.Frame.Temporary);
                Assert.Null(host.Frame.RunningAction);
                Assert.Null(DlgPlaceLegend.TheDialog);
                Assert.Equal(1, host.Frame.UndoSteps);
                Assert.Equal("(200,100)-(290,100)", TestHost.Children<CADdyOp2DStraSegClass>(legend)[0].Describe());
                Assert.Equal(new[] { "Legende", "Valve", "2", "Gate Valve", "1" },
                    TestHost.Children<CADdyOp2DTextClass>(legend).Select(t => t.Text));
                // The name text starts 2 in from the left edge at x 202, centred on the first row
                // at y 86.
                Assert.Equal("\"Valve\" at (202,86) left/middle angle 0 height 3.5",
                    TestHost.Children<CADdyOp2DTextClass>(legend)[1].Describe());
                // Both symbols are 6.4-wide cells centred at x 275, at y 86 and y 78. This fits a
                // 10-high header below the top at 100 and rows 8 high: 10 + 8 + 8 gives the 26
                // height.
                Assert.Equal(new[] { "(271.8,82.8)-(278.2,89.2)", "(271.8,74.8)-(278.2,81.2)" },
                    TestHost.Children<CADdyOp2DSymbolClass>(legend).Select(s => s.Box2D.ToString()));
                // The legend's symbols are children of the group, so the board itself still holds
                // only the three drawn ones.
                Assert.Equal(3, host.OnBoard<CADdyOp2DSymbolClass>().Count);
                Assert.Contains("groupName=Legende", File.ReadAllText(ParaEvent.IniFileName));
            }
        }

        [Fact]
        public void UpdateLegendRebuildsItWhereItStandsWithItsTurn()
        {
            using (TestHost host = new TestHost())
            {
                host.Run(ThreeSymbols);
                // The scroll during placement turns the legend, and the top line's 15 degree angle
                // read after the update shows that turn.
                host.Run("Event2D.PlaceLegend", "val.point 0 0", ".view.scroll_left", "val.point 200 100");
                // A Check_Valve added after placement gives a third row. UpdateLegend rebuilds the
                // group from the same start point and turn, as a second undo step.
                host.Run("symbol lib/pumps.sym pumps/Check_Valve 10 10", "Event2D.UpdateLegend");

                CADdyOp2DGroupClass legend = host.OnBoard<CADdyOp2DGroupClass>().Single();
                CADdyOp2DStraSegClass top = TestHost.Children<CADdyOp2DStraSegClass>(legend)[0];
                Assert.Equal("200,100", top.PositionStart.ToString());
                Assert.Equal(15.0, top.PositionEnd.Difference(top.PositionStart).Angle.Grad, 6);
                Assert.Equal(3, TestHost.Children<CADdyOp2DSymbolClass>(legend).Count);
                Assert.Equal(2, host.Frame.UndoSteps);
            }
        }

        [Fact]
        public void PlacingAgainHidesTheOldLegendRestoresItOnCancelAndReplacesItOnPlacement()
        {
            using (TestHost host = new TestHost())
            {
                host.Run(ThreeSymbols);
                host.Run("Event2D.PlaceLegend", "val.point 0 0", "val.point 200 100");
                CADdyOp2DGroupClass old = host.OnBoard<CADdyOp2DGroupClass>().Single();

                // Starting placement again takes the old legend off the board. Finish and break
                // then bring back that same object with its old box, while a new placement deletes
                // it and puts a new 90 by 26 table at (50,50).
                host.Run("Event2D.PlaceLegend", "val.point 0 0");
                Assert.Empty(host.OnBoard<CADdyOp2DGroupClass>());
                host.Run("val.val finish", "val.break");
                Assert.Same(old, host.OnBoard<CADdyOp2DGroupClass>().Single());
                Assert.Equal("(200,74)-(290,100)", old.Box2D.ToString());

                host.Run("Event2D.PlaceLegend", "val.point 0 0", "val.point 50 50");
                CADdyOp2DGroupClass legend = host.OnBoard<CADdyOp2DGroupClass>().Single();
                Assert.True(old.Deleted);
                Assert.Equal("(50,24)-(140,50)", legend.Box2D.ToString());
            }
        }

        [Fact]
        public void ValueEventsKeepOldValuesForBadInputAndAnswerZeroWhenNothingChanged()
        {
            using (TestHost host = new TestHost())
            {
                host.Run("Event2D.PlaceLegend");
                ActPlaceLegend action = (ActPlaceLegend)host.Frame.RunningAction;
                Legend legend = action.Legend;

                // The value that does not parse leaves factor at 2.5. After the textStyle value
                // the legend's TextStyle is still empty.
                host.Run("val.val factor 2.5", "val.val factor abc", "val.val widthName 55", "val.val textStyle Standardstil");
                Assert.Equal(2.5, legend.Factor);
                Assert.Equal(55, legend.CellWidth[0]);
                Assert.Equal("", legend.TextStyle);

                // ActionValue answers 1 only when the value changed the legend. Turning on an
                // already used column, BY_COLOUR (which leaves FULL_PATH in place) and an unknown
                // name all answer 0.
                Assert.Equal(0, action.ActionValue(new CADdyEventClass { Name = "useColumnName", Value = "true", HasValue = 1 }));
                Assert.Equal(1, action.ActionValue(new CADdyEventClass { Name = "useColumnName", Value = "false", HasValue = 1 }));
                Assert.False(legend.UseColumn[0]);
                Assert.Equal(0, action.ActionValue(new CADdyEventClass { Name = "summaryMode", Value = "BY_COLOUR", HasValue = 1 }));
                Assert.Equal(Legend.LegendSummaryMode.FULL_PATH, legend.SummaryMode);
                Assert.Equal(1, action.ActionValue(new CADdyEventClass { Name = "summaryMode", Value = "NAME_ONLY", HasValue = 1 }));
                Assert.Equal(0, action.ActionValue(new CADdyEventClass { Name = "unknown", Value = "1", HasValue = 1 }));
            }
        }

        [Fact]
        public void CornerTogglesPutTheOtherCornerOnTheCursor()
        {
            using (TestHost host = new TestHost())
            {
                host.Run(ThreeSymbols);
                host.Run("Event2D.PlaceLegend", ".view.scroll_left", ".op.mani.hotkey_toggle");
                // With the cursor at (100,100) the box first has its top-right corner there (10 =
                // 100 - 90). After toggle_y that corner becomes bottom-right (126 = 100 + 26), and
                // after another toggle it becomes bottom-left.
                host.Run("val.point 0 0", ".op.mani.hotkey_toggle", "move 100 100");
                CADdyOp2DGroupClass preview = (CADdyOp2DGroupClass)host.Frame.Temporary.Keys.Single();
                Assert.Equal("(10,74)-(100,100)", preview.Box2D.ToString());

                host.Run(".op.mani.hotkey_toggle_y", "move 100 100");
                Assert.Equal("(10,100)-(100,126)", preview.Box2D.ToString());

                host.Run(".op.mani.hotkey_toggle", "move 100 100");
                Assert.Equal("(100,100)-(190,126)", preview.Box2D.ToString());
            }
        }

        [Fact]
        public void SummaryModesDecideWhichSymbolsShareARow()
        {
            using (TestHost host = new TestHost())
            {
                // Two libraries hold a.sym, lib also holds b.sym, and two paths are used. Full
                // path keeps 4 rows, and ignoring the library path joins lib/a.sym with
                // other/a.sym (2,1,1). Ignoring the library joins all three pumps/Valve (3,1), and
                // name only joins all four.
                host.Run("symbol lib/a.sym pumps/Valve 0 0", "symbol other/a.sym pumps/Valve 0 0",
                    "symbol lib/b.sym pumps/Valve 0 0", "symbol lib/a.sym valves/Valve 0 0");
                Legend legend = new Legend();
                Assert.Equal(4, legend.CollectSymbols().Count);
                legend.SetSummaryMode("IGNORE_LIBRARY_PATH");
                Assert.Equal(new[] { 2, 1, 1 }, legend.CollectSymbols().Select(i => i.Count));
                legend.SetSummaryMode("IGNORE_LIBRARY");
                Assert.Equal(new[] { 3, 1 }, legend.CollectSymbols().Select(i => i.Count));
                legend.SetSummaryMode("NAME_ONLY");
                Assert.Equal(4, legend.CollectSymbols().Single().Count);
            }
        }

        [Fact]
        public void FitInBoxShrinksLargeSymbolsEnlargesTinyOnesAndKeepsTheRest()
        {
            using (TestHost host = new TestHost())
            {
                host.Run("symbol lib/a.sym A 0 0");
                CADdyOp2DSymbolClass symbol = host.OnBoard<CADdyOp2DSymbolClass>().Single();
                CADdy2DBox box = CADdy.DataTypesManager.Create2DBox(0, 100, 0, 100);

                // Read as scales of the 10-wide symbol: 20 would make it 200, over 0.8 of the 100
                // box, so it is cut to 80. 0.1 would make it 1, under 0.1 of the box, so it grows
                // to 10. 3 makes it 30, which stays. Each result is centred in the box.
                UtilsSymbols.FitInBox(symbol, box, 0, 20, 20, true, 0.1, 0.8);
                Assert.Equal("(10,10)-(90,90)", symbol.Box2D.ToString());
                UtilsSymbols.FitInBox(symbol, box, 0, 0.1, 0.1, true, 0.1, 0.8);
                Assert.Equal("(45,45)-(55,55)", symbol.Box2D.ToString());
                UtilsSymbols.FitInBox(symbol, box, 0, 3, 3, true, 0.1, 0.8);
                Assert.Equal("(35,35)-(65,65)", symbol.Box2D.ToString());
            }
        }

        [Fact]
        public void DeletingAnOutlineGroupDeletesItsSegmentsToo()
        {
            using (TestHost host = new TestHost())
            {
                CADdyOp2DGroupClass box = (CADdyOp2DGroupClass)Utils2D.CreateBox(new Position2D(0, 0),
                    new Position2D(10, 0), new Position2D(10, 10), new Position2D(0, 10));
                List<CADdyOp2DStraSegClass> lines = TestHost.Children<CADdyOp2DStraSegClass>(box);

                // Deleting the outline group must also mark its four segments as deleted.
                Utils2D.DeleteSubtree(box);
                Assert.True(box.Deleted);
                Assert.Equal(4, lines.Count(l => l.Deleted));
            }
        }

        [Fact]
        public void SettingsAreWrittenAndReadBackThroughTheSettingsFile()
        {
            using (TestHost host = new TestHost())
            {
                ParaEvent e = ParaEvent.Current();
                e._caption = "Übersicht";
                e._cellWidth[1] = 12.5;
                e._useColumn[2] = false;
                e._summaryMode = Legend.LegendSummaryMode.NAME_ONLY;
                ParaEvent.Write();
                // A value that does not parse and a removed key both fall back to the defaults,
                // margin 2 and header height 10.
                IniFile.SetIniFileString(ParaEvent.IniFileName, "ParaEvent", "margin", "wide");
                IniFile.SetIniFileString(ParaEvent.IniFileName, "ParaEvent", "headerHeight", null);

                ParaEvent.Read();
                e = ParaEvent.Current();
                Assert.Equal("Übersicht", e._caption);
                Assert.Equal(12.5, e._cellWidth[1]);
                Assert.False(e._useColumn[2]);
                Assert.Equal(Legend.LegendSummaryMode.NAME_ONLY, e._summaryMode);
                Assert.Equal(2.0, e._margin);
                Assert.Equal(10.0, e._headerHeight);
                // Reading back does not write the removed key again, and the file holds only the
                // ParaEvent section.
                Assert.Equal(new[] { "ParaEvent" }, IniFile.GetCategories(ParaEvent.IniFileName));
                Assert.DoesNotContain("headerHeight", IniFile.GetKeys(ParaEvent.IniFileName, "ParaEvent"));

                Legend legend = new Legend();
                legend.SetSummaryMode("IGNORE_LIBRARY");
                // WriteSettings carries the legend's summary mode into the current ParaEvent.
                legend.WriteSettings();
                Assert.Equal(Legend.LegendSummaryMode.IGNORE_LIBRARY, ParaEvent.Current()._summaryMode);
            }
        }

        [Fact]
        public void DialogOkStartsThePlacementAndCancelEndsTheCommand()
        {
            using (TestHost host = new TestHost())
            {
                host.Run(ThreeSymbols);
                // With null passed and no command running, no dialog is left open.
                DlgPlaceLegend.ShowDialog(null);
                Assert.Null(DlgPlaceLegend.TheDialog);
                host.Run("Event2D.PlaceLegend");
                Assert.True(DlgPlaceLegend.IsOpen());
                Assert.Same(host.Host.MainWindow, DlgPlaceLegend.TheDialog.Owner);
                // The grid shows one row for each legend row, two for the three symbols.
                Assert.Equal(2, Find<DataGridView>("gridSymbols").Rows.Count);
                DlgPlaceLegend.SelectTab("tabPageSettings");
                Application.DoEvents();
                Find<TextBox>("textFactor").Focus();
                Find<TextBox>("textFactor").Text = "2.5";
                // One click on a checkbox: the field is left and the box ticked before any message.
                Find<CheckBox>("checkName").Focus();
                Find<CheckBox>("checkName").Checked = false;
                Application.DoEvents();
                Legend legend = ((ActPlaceLegend)host.Frame.RunningAction).Legend;
                Assert.Equal(2.5, legend.Factor);
                Assert.False(legend.UseColumn[0]);

                // OK closes the dialog and moves the action into placement with one preview
                // object.
                Click("buttonOK");
                Assert.Null(DlgPlaceLegend.TheDialog);
                Assert.Single(host.Frame.Temporary);
                Assert.Equal(ActPlaceLegend.State.PLACE_LEGEND, ((ActPlaceLegend)host.Frame.RunningAction)._state);

                // Break during placement returns to the dialog. Cancel there ends the command and
                // leaves neither a preview nor a legend.
                host.Run("val.break");
                Assert.True(DlgPlaceLegend.IsOpen());
                Click("buttonCancel");
                Assert.Null(host.Frame.RunningAction);
                Assert.Null(DlgPlaceLegend.TheDialog);
                Assert.Empty(host.Frame.Temporary);
                Assert.Empty(host.OnBoard<CADdyOp2DGroupClass>());
            }
        }

        /// <summary>
        /// Searches the open dialog's whole control tree, and fails when no dialog is open or no
        /// control has that name.
        /// </summary>
        static T Find<T>(string name) where T : Control
        {
            return (T)DlgPlaceLegend.TheDialog.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// DoEvents lets the messages queued by the click be handled before the test goes on.
        /// </summary>
        static void Click(string button)
        {
            Find<Button>(button).PerformClick();
            Application.DoEvents();
        }
    }
}
