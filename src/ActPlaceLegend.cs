/*
 * Runs an interactive command that builds legend geometry from a settings dialog and lets the user
 * drag, rotate and drop it onto the 2D sketchboard. The constructor opens the dialog in PREPARE.
 * The first point event hides the existing legend groups, creates a preview group and switches to
 * PLACE_LEGEND. Cursor moves, rotation keys and corner toggles all go through UpdateTransform,
 * which moves the preview from the last applied transform to the new one. Dialog value events
 * change the legend settings and, while placing, rebuild the preview. A second point commits the
 * group, deletes the old groups, saves settings and sends a break, and ActionDestroy cleans up
 * whatever is left.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using CADDYDATATYPESLib;
using CADDYFRAMELib;
using CADDYMODELLib;

namespace CADdyAddIn
{
    internal class ActPlaceLegend : ActionBase
    {
        /// <summary>
        /// Drives the point handler: PREPARE waits for the first point to build the preview,
        /// PLACE_LEGEND drops it on the next point, and FINISHED makes further points return 0.
        /// </summary>
        internal enum State
        {
            PREPARE,
            PLACE_LEGEND,
            FINISHED
        }

        internal State _state;
 
        private Legend _legend;
        internal Legend Legend
        {
            get { return _legend; }
            set { _legend = value; }
        }

        ICADdyPointDefFilter _pointDefFilter = null;
		/// <summary>
		/// Preview geometry, owned and deleted by this action until ActionPoint2D hands it to the
		/// sketchboard and clears the field.
		/// </summary>
		ICADdyOp2DGroup _group = null;
        ICADdyParent _sketchboard = null;
        /// <summary>
        /// Transform currently applied to _group, kept so the next update can undo it before
        /// applying the new one.
        /// </summary>
        CADdy2DTransform _t0 = null;
        /// <summary>
        /// Reference corner of the legend in its own coordinates; _v is the cursor position it is
        /// pinned to, _a the rotation, and _t1 holds the newly composed transform.
        /// </summary>
        CADdy2DVector _r = null;
        CADdy2DVector _v = null;
        CADdyAngleRel _a = null;
        CADdy2DTransform _t1= null;

        /// <summary>
        /// Only registers the prompt and caption texts; it creates no legend, so _legend stays null
        /// and ActionValue returns 0 at once.
        /// </summary>
        public ActPlaceLegend()
            : base(0, 0)
        {
            MessagePoolBase.ThePool.AddMessage("ActPlaceLegend.Prompt.placeLegend",
                "Bitte platzieren Sie die Legende.");

            MessagePoolBase.ThePool.AddMessage("ActPlaceLegend.Const.CaptionLegend",
                "Legende");
            MessagePoolBase.ThePool.AddMessage("ActPlaceLegend.Const.GroupLegend",
                "Legende");
        }

        public ActPlaceLegend(int cmd, int data, bool all)
            : base(cmd, data)
        {
            _legend = new Legend();
            _state = State.PREPARE;
            DlgPlaceLegend.ShowDialog(this);
        }

        /// <summary>
        /// Runs after a commit as well as on cancel. It deletes a preview only if one is still held
        /// (after a commit _group is null), then restores the groups hidden in PREPARE.
        /// </summary>
        public override int ActionDestroy()
        {
            DlgPlaceLegend.CloseDialog();

            ((ICADdyPrompt)CADdy.FrameManager.Prompt).Reset();
            RemovePointDefFilter();
            DeleteTemporaryLegend();
            if (_legend != null)
                _legend.RestoreExistingGroups();

            return base.ActionDestroy();
        }

        public override int ActionBreak(ICADdyBreakEvent sICADdyBreakEvent)
        {
            // A break while placing with the dialog closed reopens the dialog and is consumed; in
            // any other state it returns 0 and the break is left unhandled.
            if ((_state != State.PLACE_LEGEND) || DlgPlaceLegend.IsOpen())
                return 0;

            DlgPlaceLegend.ShowDialog(this);
            DlgPlaceLegend.UpdateDialog("updateGrid");
            return 1;
        }

        public override int ActionPoint2D(ICADdyPoint2DEvent sICADdyPoint2DEvent)
        {
            Console.WriteLine("ActionPoint2D: ({0},{1})", sICADdyPoint2DEvent.XPosition, sICADdyPoint2DEvent.YPosition);

            switch (_state)
            {
                case State.PREPARE:
                    // The first point only sets up the preview; its coordinates are not used, and
                    // the preview follows the cursor on later dynamic events.
                    _legend.RemoveExistingGroups();
                    AddTemporaryLegend();
                    InitTransform();
                    ((ICADdyPrompt)CADdy.FrameManager.Prompt).Push(
                        MessagePoolBase.ThePool.GetMessage("ActPlaceLegend.Prompt.placeLegend"));
                    SetPointDefFilter();
                    _state = State.PLACE_LEGEND;
                    return 1;

                case State.PLACE_LEGEND:
                    double x = sICADdyPoint2DEvent.XPosition;
                    double y = sICADdyPoint2DEvent.YPosition;
                    // Applies the final position before leaving dynamic mode, so the committed
                    // group matches the click point.
                    UpdateTransform(_r.X, _r.Y, x, y, _a.Grad);
                    RemoveTemporaryGrafic(true);
                    _sketchboard.Add((ICADdyChild)_group);
                    // Clearing the field hands the group to the sketchboard, so
                    // DeleteTemporaryLegend in ActionDestroy leaves the placed legend alone.
                    _group = null;
                    _legend.DeleteExistingGroups();
                    CADdy.UndoRedoManager.SwitchState();
                    _legend.WriteSettings();
                    ParaEvent.Write();
                    _state = State.FINISHED;
                    // The state is already FINISHED, so ActionBreak returns 0 for this break
                    // instead of reopening the dialog.
                    CADdy.FrameManager.SendCommand(".val.break");
                    break;
                default:
                    return 0;
            }
            return 1;
        }

        public override int ActionDynamic2D(ICADdyDynamic2DEvent sICADdyDynamic2DEvent)
        {
            Console.WriteLine("ActionDynamic2D: ({0},{1})", sICADdyDynamic2DEvent.XPosition, sICADdyDynamic2DEvent.YPosition);

            double x = sICADdyDynamic2DEvent.XPosition;
            double y = sICADdyDynamic2DEvent.YPosition;
            // Each cursor move pins the current reference corner to the cursor at the current
            // angle.
            UpdateTransform(_r.X, _r.Y, x, y, _a.Grad);
            return 0;
        }

        public override int ActionValue(ICADdyValueEvent sICADdyValueEvent)
        {
            Console.WriteLine("ActionValue: ({0} {1})", sICADdyValueEvent.Name, sICADdyValueEvent.HasValue != 0 ? sICADdyValueEvent.Value : "-");

            bool handled = false;
            string updCom = "";
            String name = sICADdyValueEvent.Name;
            String value = sICADdyValueEvent.Value;
            bool isvalued = sICADdyValueEvent.HasValue != 0;
            bool old;

            if (_legend == null) return 0;

            // finish only marks the state; it returns 0 and neither updates the dialog nor touches
            // the preview.
            if (name.Equals("finish"))
            {
                _state = State.FINISHED;
                return 0;
            }
            else if (handled = name.Equals("caption"))
            {
                // handled is assigned in each branch condition, so a numeric or text setting
                // counts as handled even when the event carries no value.
                if (isvalued) _legend.Caption = value;
            }
            else if (handled = name.Equals("groupName"))
            {
                if (isvalued) _legend.GroupName = value;
            }
            else if (handled = name.Equals("factor"))
            {
                if (isvalued) _legend.Factor = UtilsDlg.ParseDouble(value, _legend.Factor);
            }
            else if (handled = name.Equals("widthName"))
            {
                if (isvalued) _legend.CellWidth[0] = UtilsDlg.ParseDouble(value, _legend.CellWidth[0]);
            }
            else if (handled = name.Equals("widthCount"))
            {
                if (isvalued) _legend.CellWidth[1] = UtilsDlg.ParseDouble(value, _legend.CellWidth[1]);
            }
            else if (handled = name.Equals("widthSymbol"))
            {
                if (isvalued) _legend.CellWidth[2] = UtilsDlg.ParseDouble(value, _legend.CellWidth[2]);
            }
            else if (handled = name.Equals("headerHeight"))
            {
                if (isvalued) _legend.HeaderHeight = UtilsDlg.ParseDouble(value, _legend.HeaderHeight);
            }
            else if (handled = name.Equals("cellHeight"))
            {
                if (isvalued) _legend.CellHeight = UtilsDlg.ParseDouble(value, _legend.CellHeight);
            }
            else if (handled = name.Equals("margin"))
            {
                if (isvalued) _legend.Margin = UtilsDlg.ParseDouble(value, _legend.Margin);
            }
            else if (handled = name.Equals("textStyle"))
            {
                if (isvalued) _legend.TextStyle = UtilsText.InternalTextStyleName(value);
            }
            else if (handled = name.Equals("allInDrawing"))
            {
                // For flags, handled is overwritten with whether the value changed, so resending
                // the same state causes no rebuild; a missing value or anything but "true" clears
                // the flag.
                old = _legend.AllInDrawing;
                _legend.AllInDrawing = isvalued && value.Equals("true");
                handled = _legend.AllInDrawing != old;
                // Only allInDrawing, showFullName and summaryMode send updateGrid to the dialog;
                // the other settings send an empty command.
                if (handled) updCom = "updateGrid";
            }
            else if (handled = name.Equals("showFullName"))
            {
                old = _legend.ShowFullName;
                _legend.ShowFullName = isvalued && value.Equals("true");
                handled = _legend.ShowFullName != old;
                if (handled) updCom = "updateGrid";
            }
            else if (handled = name.Equals("summaryMode"))
            {
                if (isvalued)
                {
                    // summaryMode counts as handled only when SetSummaryMode returns true; without
                    // a value it stays handled from the branch condition.
                    handled = _legend.SetSummaryMode(value);
                    if (handled) updCom = "updateGrid";
                }
            }
            else if (handled = name.Equals("useColumnName"))
            {
                old = _legend.UseColumn[0];
                _legend.UseColumn[0] = isvalued && value.Equals("true");
                handled = _legend.UseColumn[0] != old;
            }
            else if (handled = name.Equals("useColumnCount"))
            {
                old = _legend.UseColumn[1];
                _legend.UseColumn[1] = isvalued && value.Equals("true");
                handled = _legend.UseColumn[1] != old;
            }
            else if (handled = name.Equals("useColumnSymbol"))
            {
                old = _legend.UseColumn[2];
                _legend.UseColumn[2] = isvalued && value.Equals("true");
                handled = _legend.UseColumn[2] != old;
            }
            // Unknown names and unchanged flags return 0 before the dialog is updated or the
            // preview rebuilt.
            if (!handled) return 0;

            DlgPlaceLegend.UpdateDialog(updCom);

            if (_state == State.PLACE_LEGEND)
            {
                // The new group is created untransformed, so _t0 is reset to identity before the
                // corner is reread into _r and the group is put back at the last cursor position
                // and angle.
                DeleteTemporaryLegend();
                AddTemporaryLegend();
                _t0.Identity();
                _legend.GetCorner(_r);
                UpdateTransform(_r.X, _r.Y, _v.X, _v.Y, _a.Grad);
            }
            return 1;
        }

        public override int ActionCommand(ICADdyCommandEvent sICADdyCommandEvent)
        {
            Console.WriteLine("ActionCommand: ({0})", sICADdyCommandEvent.CommandString);

            if (sICADdyCommandEvent.Command.FullName.Equals(".sys.wnd.statusDlg"))
            {
                if (DlgPlaceLegend.IsOpen())
                    DlgPlaceLegend.EnforceFocus();
                else
                {
                    DlgPlaceLegend.ShowDialog(this);
                    DlgPlaceLegend.UpdateDialog("updateGrid");
                }
                return 1;
            }
            // Turning and corner keys act on the preview, which exists only while placing.
            if (_state != State.PLACE_LEGEND)
                return 0;
            // scroll_right subtracts the configured step from the angle and scroll_left adds it;
            // the fast variants use 90 degrees. For example, Grad 0 with a step of 15 becomes -15
            // after scroll_right.
            if (sICADdyCommandEvent.Command.FullName.Equals(".view.scroll_right"))
            {
                ParaEvent para = ParaEvent.Current();
                _a.Grad -= para._deltaRotate;
                UpdateTransform(_r.X, _r.Y, _v.X, _v.Y, _a.Grad);
                return 1;
            }
            if (sICADdyCommandEvent.Command.FullName.Equals(".view.scroll_left"))
            {
                ParaEvent para = ParaEvent.Current();
                _a.Grad += para._deltaRotate;
                UpdateTransform(_r.X, _r.Y, _v.X, _v.Y, _a.Grad);
                return 1;
            }
            if (sICADdyCommandEvent.Command.FullName.Equals(".view.scroll_fast_right"))
            {
                _a.Grad -= 90.0;
                UpdateTransform(_r.X, _r.Y, _v.X, _v.Y, _a.Grad);
                return 1;
            }
            if (sICADdyCommandEvent.Command.FullName.Equals(".view.scroll_fast_left"))
            {
                _a.Grad += 90.0;
                UpdateTransform(_r.X, _r.Y, _v.X, _v.Y, _a.Grad);
                return 1;
            }
            if (sICADdyCommandEvent.Command.FullName.Equals(".op.mani.hotkey_toggle"))
            {
                ToggleCornerX();
                return 1;
            }
            if (sICADdyCommandEvent.Command.FullName.Equals(".op.mani.hotkey_toggle_y"))
            {
                ToggleCornerY();
                return 1;
            }
            return 0;
        }

        private void ToggleCornerX()
        {
            // ToggleCornerX returns the X of the new reference corner; passing it as refX keeps
            // the cursor where it is and shifts the legend so that corner sits under it.
            double a = _legend.ToggleCornerX();
            UpdateTransform(a, _r.Y, _v.X, _v.Y, _a.Grad);
        }

        private void ToggleCornerY()
        {
            double a = _legend.ToggleCornerY();
            UpdateTransform(_r.X, a, _v.X, _v.Y, _a.Grad);
        }

        private void SetPointDefFilter()
        {
            _pointDefFilter = CADdy.FrameManager.UsePointDefFilter(
                tagFLTPOINTDEFFLAG.FLTPOINTDEF_NORMAL);
        }

        private void RemovePointDefFilter()
        {
            if (_pointDefFilter != null)
            {
                _pointDefFilter = null;
                // Forcing a collection and waiting for finalizers releases the runtime wrapper of
                // the filter now rather than at some later collection.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Must run before any UpdateTransform, since every caller reads _r, _v and _a and the
        /// method writes into _t0 and _t1.
        /// </summary>
        private void InitTransform()
        {
            _r = CADdy.DataTypesManager.Create2DVector(0.0, 0.0);
            _v = CADdy.DataTypesManager.Create2DVector(0.0, 0.0);
            _a = CADdy.DataTypesManager.CreateAngleRel(0.0);
            _t0 = CADdy.DataTypesManager.Create2DTransform();
            _t1 = CADdy.DataTypesManager.Create2DTransform();
       }

        /// <summary>
        /// Composes _t1 from a shift that takes the reference corner to the origin, the rotation by
        /// grad and a shift to (x, y), so the corner lands on the cursor. Because the group already
        /// carries _t0, it is modified by the inverse of _t0 followed by _t1, and _t1 is then
        /// stored in _t0. With grad 0, r (10, 0) and cursor (100, 50), _t1 is a move by (90, 50). A
        /// later cursor at (110, 50) then gives a net move of (10, 0).
        /// </summary>
        private void UpdateTransform(double refX, double refY, double x, double y, double grad)
        {
            _r.SetCoord(refX, refY);
            _v.SetCoord(x, y);
            _a.Grad = grad;
            _t1.Identity();
            _t1.AppTranslation(_r);
            _t1.Invert();
            _t1.AppRotation(_a);
            _t1.AppTranslation(_v);
            _t0.Invert();
            _t0.AppTransformation(_t1);
            Utils2D.ModifySubtree((ICADdyParent)_group, _t0);
            _t0.Assign(_t1);
        }

        private void AddTemporaryGrafic()
        {
            // The sketchboard is captured here and reused by RemoveTemporaryGrafic and the final
            // Add, so all of them use the same target.
            _sketchboard = (ICADdyParent)CADdy.TargetManager.TargetOp2DSketchboard;
            CADdy.GraficRefreshManager.AddTemporaryGrafic(_sketchboard, (ICADdyObject)_group);
            CADdy.GraficRefreshManager.InitDynamicMode((ICADdyParent)_group);
        }

        private void RemoveTemporaryGrafic(bool exitDynamic)
        {
            ICADdyObject o = (ICADdyObject)_group;
            // Committing exits dynamic mode; discarding a preview aborts it instead.
            if (exitDynamic)
                CADdy.GraficRefreshManager.ExitDynamicMode();
            else
                CADdy.GraficRefreshManager.AbortDynamicMode();
            CADdy.GraficRefreshManager.RemoveTemporaryGrafic(_sketchboard, o);
        }

        private void AddTemporaryLegend()
        {
            // CreateGeometry builds a fresh group in legend coordinates, so _t0 must be identity
            // or newly created before the group is transformed.
            _group = _legend.CreateGeometry();
            AddTemporaryGrafic();
        }

        private void DeleteTemporaryLegend()
        {
            if (_group != null)
            {
                RemoveTemporaryGrafic(false);
                ICADdyObject o = (ICADdyObject)_group;
                o.Delete();
                _group = null;
            }
        }
    }
}
