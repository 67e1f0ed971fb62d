/*
 * Builds a legend table listing the symbols in a CADdy 2D drawing, with optional name, count and
 * symbol-preview columns, and keeps existing legend groups in step with it. A Legend copies its
 * settings from ParaEvent.Current(), gathers symbols through SymbolCollector, computes column and
 * row boundaries in CalcVertices, and draws lines, texts and symbol copies into one group named
 * after _groupName. LegendFinder locates earlier legends by that group name, so they can be
 * detached and later reattached or deleted, or replaced in place by UpdateLegend. All sizes are
 * scaled by the current sketchboard's Scale, and the table is drawn from the origin with rows
 * going towards negative Y.
 */
using CADDYMODELLib;
using CADDYDATATYPESLib;
using System.Collections.Generic;
using System;

namespace CADdyAddIn
{
    internal partial class Legend
    {
        /// <summary>
        /// Rebuilds the first legend found under the configured group name in the same place and
        /// orientation, deleting the old one and inserting the new group into the old one's parent,
        /// as a single undo step.
        /// </summary>
        internal static void UpdateLegend()
        {
            // ParaEvent.Read runs before ParaEvent.Current is queried here and again in the Legend
            // constructor, so both see the same state.
            ParaEvent.Read();
            ParaEvent e = ParaEvent.Current();
            ICADdyOpObjectList oldList = LegendFinder.CollectLegends(e._groupName);
            if (oldList.Count > 0)
            {
                foreach (ICADdyObject o in oldList)
                {

                    ICADdyParent parent = (ICADdyParent)o;
                    ICADdyChild child = parent.First;

                    ICADdyObject childObj = (ICADdyObject)child;
                    // CreateGeometry adds the top border line as the group's first child, so
                    // anything else there means the group cannot be placed again and the whole
                    // update stops.
                    if (!childObj.ClassInfo.Name.Equals("XOpStraSeg2"))
                        return;

                    // The top border runs from the table's origin along +X, so its start point and
                    // direction give the old legend's translation and rotation.
                    ICADdyOp2DStraSeg line = (ICADdyOp2DStraSeg)childObj;
                    CADdy2DPosition r1 = line.PositionStart;
                    CADdy2DPosition r2 = line.PositionEnd;
                    CADdy2DVector dr = ((ICADdy2DPosition)r2).Difference(r1);
                    CADdy2DTransform tfm = CADdy.DataTypesManager.Create2DTransform();
                    tfm.AppRotation(dr.Angle.ConvertToAngleRel());
                    tfm.AppTranslation(r1.ConvertTo2DVector());

                    // The parent must be fetched before Delete, because the new group is inserted
                    // into it afterwards.
                    child = (ICADdyChild)o;
                    parent = child.Parent;
                    o.Delete();

                    Legend L = new Legend();
                    L.CollectSymbols();
                    child = (ICADdyChild)L.CreateGeometry();
                    // CreateGeometry builds the table at the origin with no rotation; the
                    // transform moves it onto the old legend's position and angle.
                    Utils2D.ModifySubtree((ICADdyParent)child, tfm);
                    parent.Add(child);
                    CADdy.UndoRedoManager.SwitchState();
                    // Only the first matching legend is replaced.
                    break;
                }
            }
        }

        // As there will be only one instance of 'Legend' this could be a class with static members.
        // But preparing for future expansion.
        private string _caption;
        /// <summary>
        /// Rows of the table, one SymbolInfo per distinct key, refilled by CollectSymbols; its
        /// Count sets the number of rows in CalcVertices.
        /// </summary>
        private LinkedList<SymbolInfo> _symbolInfos;
        private string _groupName;
        private bool _allInDrawing;
        private bool _showFullName;
        /// <summary>
        /// Decides how symbols are merged into one row; createKey turns each mode into a dictionary
        /// key.
        /// </summary>
        internal enum LegendSummaryMode { FULL_PATH, IGNORE_LIBRARY_PATH, IGNORE_LIBRARY, NAME_ONLY };
        private LegendSummaryMode _summaryMode;
        private string _textStyle;
        private double _factor;
        /// <summary>
        /// Three entries: 0 is the name column, 1 the count column, 2 the symbol column, in
        /// left-to-right order.
        /// </summary>
        private bool[] _useColumn;
        /// <summary>
        /// Widths of the three columns before scaling by the sketchboard scale; a column switched
        /// off in _useColumn takes no width.
        /// </summary>
        private double[] _cellWidth;
        private double _cellHeight;
        private double _headerHeight;
        private double _margin;
        /// <summary>
        /// Four X boundaries of the columns, filled by CalcVertices; _offsetX[3] is the right edge.
        /// </summary>
        private double[] _offsetX;
        /// <summary>
        /// Y boundaries going downward: 0 is the top, 1 the bottom of the header, then one per
        /// symbol row.
        /// </summary>
        private double[] _offsetY;
        /// <summary>
        /// Select which corner GetCorner reports; both start at left-top and the Toggle methods
        /// flip them.
        /// </summary>
        private bool _left;
        private bool _bottom;
        /// <summary>
        /// Legends detached by RemoveExistingGroups, held until RestoreExistingGroups or
        /// DeleteExistingGroups.
        /// </summary>
        private ICADdyOpObjectList _oldLegends;
        /// <summary>
        /// Remembers each detached legend's parent so RestoreExistingGroups can put it back where
        /// it was.
        /// </summary>
        private Dictionary<ICADdyObject, ICADdyParent> _mapParents;

        /// <summary>
        /// The arrays must exist before ReadSettings writes their elements, and _symbolInfos must
        /// exist before CalcVertices reads its Count, so this order is required.
        /// </summary>
        internal Legend()
        {
            _left = true;
            _bottom = false;
            _useColumn = new bool[3];
            _cellWidth = new double[3];
            ReadSettings();
            _symbolInfos = new LinkedList<SymbolInfo>();
            CalcVertices();
            _oldLegends = null;
            _mapParents = new Dictionary<ICADdyObject, ICADdyParent>();
        }

        /// <summary>
        /// Unknown strings leave the mode unchanged; the result is true only when the mode actually
        /// changed, e.g. FULL_PATH then "NAME_ONLY" gives true, and the same string twice gives
        /// false.
        /// </summary>
        internal bool SetSummaryMode(string value)
        {
            LegendSummaryMode prev = _summaryMode;
            if (value.Equals("FULL_PATH")) _summaryMode = LegendSummaryMode.FULL_PATH;
            else if (value.Equals("IGNORE_LIBRARY_PATH")) _summaryMode = LegendSummaryMode.IGNORE_LIBRARY_PATH;
            else if (value.Equals("IGNORE_LIBRARY")) _summaryMode = LegendSummaryMode.IGNORE_LIBRARY;
            else if (value.Equals("NAME_ONLY")) _summaryMode = LegendSummaryMode.NAME_ONLY;
            return (_summaryMode != prev);
        }

        /// <summary>
        /// Detaches every legend with the current group name from its parent without deleting it,
        /// recording the parent for each. Dictionary.Add throws for a key already present, so a
        /// second call needs a Restore or Delete in between.
        /// </summary>
        internal void RemoveExistingGroups()
        {
            _oldLegends = LegendFinder.CollectLegends(_groupName);
            foreach (ICADdyObject obj in _oldLegends)
            {
                ICADdyChild child = (ICADdyChild)obj;
                ICADdyParent parent = child.Parent;
                parent.Remove(child);
                _mapParents.Add(obj, parent);
            }
        }

        /// <summary>
        /// Reattaches the detached legends to their recorded parents and resets the tracking state;
        /// does nothing if nothing was detached.
        /// </summary>
        internal void RestoreExistingGroups()
        {
            if (_oldLegends == null) return;
            foreach (ICADdyObject obj in _oldLegends)
            {
                ICADdyChild child = (ICADdyChild)obj;
                ICADdyParent parent = _mapParents[obj];
                parent.Add(child);
            }
            _oldLegends.Clear();
            _oldLegends = null;
            _mapParents.Clear();
        }

        /// <summary>
        /// Deletes the legends held in _oldLegends, so it expects RemoveExistingGroups to have run
        /// first, then resets the tracking state.
        /// </summary>
        internal void DeleteExistingGroups()
        {
            ICADdyOpObjectList oldList = LegendFinder.CollectLegends(_groupName);
            foreach (ICADdyObject obj in _oldLegends)
            {
                obj.Delete();
            }
            _oldLegends.Clear();
            _oldLegends = null;
            _mapParents.Clear();
        }

        internal string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        internal string GroupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }
        internal bool AllInDrawing
        {
            get { return _allInDrawing; }
            set { _allInDrawing = value; }
        }
        internal bool ShowFullName
        {
            get { return _showFullName; }
            set { _showFullName = value; }
        }
        internal LegendSummaryMode SummaryMode
        {
            get { return _summaryMode; }
            set { _summaryMode = value; }
        }
        internal string TextStyle
        {
            get { return _textStyle; }
            set { _textStyle = value; }
        }
        internal double HeaderHeight
        {
            get { return _headerHeight; }
            set { _headerHeight = value; }
        }
        internal double CellHeight
        {
            get { return _cellHeight; }
            set { _cellHeight = value; }
        }
        internal double Factor
        {
            get { return _factor; }
            set { _factor = value; }
        }
        internal double Margin
        {
            get { return _margin; }
            set { _margin = value; }
        }
        public bool[] UseColumn
        {
            get { return _useColumn; }
            set { _useColumn = value; }
        }
        public double[] CellWidth
        {
            get { return _cellWidth; }
            set { _cellWidth = value; }
        }
        /// <summary>
        /// Arrays are copied element by element, so this instance keeps its own arrays and edits
        /// reach ParaEvent only through WriteSettings.
        /// </summary>
        private void ReadSettings()
        {
            ParaEvent e = ParaEvent.Current();
            _caption = e._caption;
            _groupName = e._groupName;
            _allInDrawing = e._allInDrawing;
            _showFullName = e._showFullName;
            _summaryMode = e._summaryMode;
            _textStyle = e._textStyle;
            _factor = e._factor;
            _useColumn[0] = e._useColumn[0];
            _useColumn[1] = e._useColumn[1];
            _useColumn[2] = e._useColumn[2];
            _cellWidth[0] = e._cellWidth[0];
            _cellWidth[1] = e._cellWidth[1];
            _cellWidth[2] = e._cellWidth[2];
            _cellHeight = e._cellHeight;
            _headerHeight = e._headerHeight;
            _margin = e._margin;
        }

        /// <summary>
        /// Mirror of ReadSettings, storing the instance's values back into the shared
        /// ParaEvent.Current() state.
        /// </summary>
        internal void WriteSettings()
        {
            ParaEvent e = ParaEvent.Current();
            e._caption = _caption;
            e._groupName = _groupName;
            e._allInDrawing = _allInDrawing;
            e._showFullName = _showFullName;
            e._summaryMode = _summaryMode;
            e._textStyle = _textStyle;
            e._factor = _factor;
            e._useColumn[0] = _useColumn[0];
            e._useColumn[1] = _useColumn[1];
            e._useColumn[2] = _useColumn[2];
            e._cellWidth[0] = _cellWidth[0];
            e._cellWidth[1] = _cellWidth[1];
            e._cellWidth[2] = _cellWidth[2];
            e._cellHeight = _cellHeight;
            e._headerHeight = _headerHeight;
            e._margin = _margin;
        }

        /// <summary>
        /// Scans the whole draft when _allInDrawing is set, otherwise only the current sketchboard;
        /// the result replaces the previous rows and is returned as the same list object.
        /// </summary>
        internal LinkedList<SymbolInfo> CollectSymbols()
        {
            _symbolInfos.Clear();
            ICADdyParent parent = null;
            if (_allInDrawing) parent = (ICADdyParent)CADdy.TargetManager.TargetOp2DDraft;
            else parent = (ICADdyParent)CADdy.TargetManager.TargetOp2DSketchboard;
            if (parent != null)
            {
                // Symbols inside groups named _groupName, i.e. existing legends, are not counted
                // by the collector.
                Dictionary<string, SymbolInfo> map = SymbolCollector.CollectSymbols(parent, _groupName, _summaryMode);


                foreach (string key in map.Keys)
                {
                    SymbolInfo info = map[key];
                    _symbolInfos.AddLast(info);

                }
            }
            return _symbolInfos;
        }
        /// <summary>
        /// One table row: a representative symbol, how many symbols shared its key, and the scale
        /// of the sketchboard where the first was found.
        /// </summary>
        public class SymbolInfo
        {
            private int _count;
            private string _path;
            private string _name;
            // DONT USE _symbol, use GetSymbol() instead
            private ICADdyOp2DSymbol _symbol;
            private double _scaleSkB;

            public SymbolInfo(ICADdyOp2DSymbol symbol, double scaleSkB)
            {
                // Creation counts the first occurrence; ScanChildren calls Increment for each
                // further symbol with the same key.
                _count = 1;
                // Splits at the last "/": "/a/b_c" gives path "/a/" and name "b_c".
                _path = ExtractSymbolPath(symbol.Name);
                _name = ExtractSymbolName(symbol.Name);
                _symbol = symbol;
                _scaleSkB = scaleSkB;
            }
            public string Path
            {
                get { return _path; }
            }
            public string Name
            {
                get { return _name; }
            }
            public string FullName
            {
                get { return _path + _name; }
            }
            public string PrettyPath
            {
                get { return Pretty(_path); }
            }
            public string PrettyName
            {
                get { return Pretty(_name); }
            }
            public string PrettyFullName
            {
                get { return Pretty(_path + _name); }
            }
            public int Count
            {
                get { return _count; }
            }
            /// <summary>
            /// File path of the library the symbol comes from, not the "/" path inside the symbol
            /// name.
            /// </summary>
            public string Library
            {
                get { return _symbol.Path; }
            }
            public double ScaleSkB
            {
                get { return _scaleSkB; }
            }
            internal ICADdyOp2DSymbol GetSymbol()
            {
                return _symbol;
            }
            internal void Increment()
            {
                _count++;
            }
            /// <summary>
            /// Drops one leading "/" and turns underscores into spaces, so "/a/b_c" becomes "a/b
            /// c".
            /// </summary>
            private string Pretty(string name)
            {
                string tmp = name.StartsWith("/") ? name.Substring(1) : name;
                return tmp.Replace("_", " ");
            }
        }

        /// <summary>
        /// Draws the table into a new group named _groupName: border lines, caption, then one row
        /// per collected symbol with the enabled columns. The group is returned unattached; the
        /// caller must add it to a parent.
        /// </summary>
        internal ICADdyOp2DGroup CreateGeometry()
        {
            ICADdyOp2DSketchboard skb = (ICADdyOp2DSketchboard)CADdy.TargetManager.TargetOp2DSketchboard;
            // Widths, heights and margins are multiplied by this scale so the table keeps its size
            // when the sketchboard is scaled.
            double cszFactorSkb = skb.Scale;

            // The caption uses factor 1.0, while row texts use _factor.
            CADDYMODELLib.CADdyOpTextStyle txtStyleBaseSave = UtilsText.CreateOpTextStyle(_textStyle, 1.0);
            CADDYMODELLib.CADdyOpTextStyle txtStyle = UtilsText.CreateOpTextStyle(_textStyle, _factor);
            CADDYMODELLib.CADdyOpFont fontSymbolName = UtilsText.GetOpFont(_textStyle);

            // Recomputed here so the boundaries match the current symbol count and column
            // settings.
            CalcVertices();

            CADdy2DPosition start = CADdy.DataTypesManager.Create2DPosition(0, 0);
            CADdy2DPosition stop = CADdy.DataTypesManager.Create2DPosition(0, 0);
            // X range is the symbol column; the Y range is set before and moved within the row
            // loop.
            CADdy2DBox box = CADdy.DataTypesManager.Create2DBox(_offsetX[2], _offsetX[3], 0.0, 0.0);

            ICADdyOp2DGroup group = CADdy.Factory2D.CreateOp2DGroup(_groupName);
            ICADdyParent parent = (ICADdyParent)group;
            ICADdyOp2DStraSeg line = null;

            start.X = 0; stop.X = _offsetX[_offsetX.Length - 1];
            for (int i = 0; i < _offsetY.Length; i++)
            {
                // Only the top, header-bottom and bottom edges are drawn; rows have no separators.
                // With no symbols, _offsetY has two entries and just two lines are drawn.
                if (i == 0 || i == 1 || i == _offsetY.Length - 1)
                {

                    start.Y = _offsetY[i]; stop.Y = _offsetY[i];
                    line = Utils2D.CreateLine(start, stop);
                    parent.Add((ICADdyChild)line);
                }
            }

            #region Verticals
            int lastRow = _offsetY.Length - 1;

            start.X = 0.0; start.Y = _offsetY[lastRow];
            stop.X = 0.0; stop.Y = _offsetY[0];
            line = Utils2D.CreateLine(start, stop);
            parent.Add((ICADdyChild)line);

            // Inner column dividers run from the bottom up to the header only, so the caption
            // spans the full width.
            if (_symbolInfos.Count > 0)
            {
                stop.Y = _offsetY[1];
                for (int j = 1; j < 3; j++)
                {
                    start.X = _offsetX[j]; stop.X = _offsetX[j];
                    line = Utils2D.CreateLine(start, stop);
                    parent.Add((ICADdyChild)line);
                }
            }
            #endregion

            double xRight = _offsetX[3];

            #region Right side
            // start.Y still holds the bottom from the left edge, so this line spans the full
            // height.
            start.X = xRight; stop.X = xRight;
            stop.Y = _offsetY[0];
            line = Utils2D.CreateLine(start, stop);
            parent.Add((ICADdyChild)line);
            #endregion

            #region Caption
            ICADdyOp2DText txtCaption = UtilsText.CreateText(_caption, txtStyleBaseSave, fontSymbolName);
            ICADdyChild child = (ICADdyChild)txtCaption;
            parent.Add(child);

            // Caption sits at the left margin, vertically centred in the header.
            start.X = _margin * cszFactorSkb;
            start.Y = 0.5 * (_offsetY[0] + _offsetY[1]);

            UtilsText.PlaceText(txtCaption, start, tagTEXTJUSTIFICATION.JUST_CENTERLEFT, tagTEXTBASE.BASE_MID);
            #endregion

            ICADdyAngleRel ar0 = CADdy.DataTypesManager.CreateAngleRel(0.0);

            // Cursor and box start one cell above the first row, because each loop pass first
            // steps down. Example with header 10, cell 5, scale 1: start.Y -7.5 becomes -12.5, the
            // middle of row -10..-15, and the box becomes -15..-10.
            start.Y = _offsetY[1] + 0.5 * _cellHeight * cszFactorSkb;
            box.dLowY = _offsetY[1];
            box.dHighY = _offsetY[1] + _cellHeight * cszFactorSkb;

            foreach (SymbolInfo info in _symbolInfos)
            {
                start.Y -= _cellHeight * cszFactorSkb;
                box.dLowY -= _cellHeight * cszFactorSkb;
                box.dHighY -= _cellHeight * cszFactorSkb;
                if (_useColumn[0])
                {
                    string name = _showFullName ? info.PrettyFullName : info.PrettyName;

                    txtCaption = UtilsText.CreateText(name, txtStyle, fontSymbolName);
                    child = (ICADdyChild)txtCaption;
                    parent.Add(child);

                    start.X = _margin * cszFactorSkb;

                    UtilsText.PlaceText(txtCaption, start, tagTEXTJUSTIFICATION.JUST_CENTERLEFT, tagTEXTBASE.BASE_MID);
                }
                if (_useColumn[1])
                {
                    // The count is centred between the count column's boundaries _offsetX[1] and
                    // _offsetX[2].
                    txtCaption = UtilsText.CreateText(UtilsDlg.FormatInteger(info.Count), txtStyle, fontSymbolName);
                    child = (ICADdyChild)txtCaption;
                    parent.Add(child);

                    start.X = 0.5 * (_offsetX[1] + _offsetX[2]);

                    UtilsText.PlaceText(txtCaption, start, tagTEXTJUSTIFICATION.JUST_CENTERMID, tagTEXTBASE.BASE_MID);
                }
                if (_useColumn[2])
                {
                    ICADdyOp2DSymbol symbol = info.GetSymbol();
                    double scaleSkB = info.ScaleSkB;
                    ICADdyObject tmp = (ICADdyObject)symbol;
                    // A copy is drawn so the original symbol stays where it is in the drawing.
                    symbol = (ICADdyOp2DSymbol)tmp.Copy();
                    child = (ICADdyChild)symbol;
                    parent.Add(child);

                    double offSymX, offSymY, rad, scaleSymX, scaleSymY;
                    UtilsSymbols.getTransform(symbol, out offSymX, out offSymY,
                                            out rad, out scaleSymX, out scaleSymY);
                    // Scale factors rescale the symbol's own scale by current sketchboard scale
                    // over the scale where it was found; e.g. current 2, found at 4, symbol scale
                    // 1 gives 0.5.
                    UtilsSymbols.FitInBox(symbol, box, 0.0, cszFactorSkb / scaleSkB * scaleSymX,
                        cszFactorSkb / scaleSkB * scaleSymY, true, 0.1, 0.8);
                }
            }
            return group;
        }

        /// <summary>
        /// Example with widths 40, 10, 20, all columns on, scale 1: _offsetX is 0, 40, 50, 70;
        /// column 1 switched off gives 0, 40, 40, 60. With header 10, cell 5 and two symbols,
        /// _offsetY is 0, -10, -15, -20.
        /// </summary>
        private void CalcVertices()
        {
            ICADdyOp2DSketchboard skb = (ICADdyOp2DSketchboard)CADdy.TargetManager.TargetOp2DSketchboard;
            double cszFactorSkb = skb.Scale;

            _offsetX = new double[4];
            _offsetX[0] = 0;
            for (int i = 0; i < 3; i++)
                _offsetX[i + 1] = _offsetX[i] + (_useColumn[i] ? _cellWidth[i] * cszFactorSkb : 0);

            _offsetY = new double[_symbolInfos.Count + 2];
            _offsetY[0] = 0.0;
            _offsetY[1] = -_headerHeight * cszFactorSkb;
            for (int j = 0; j < _symbolInfos.Count; j++)
                _offsetY[j + 2] = _offsetY[j + 1] - _cellHeight * cszFactorSkb;
        }

        /// <summary>
        /// Builds the merge key for a symbol; "#" separates library from name. IGNORE_LIBRARY_PATH
        /// keeps only the library's base file name, so the same library file from different folders
        /// merges; unlisted modes behave as FULL_PATH.
        /// </summary>
        private static string createKey(ICADdyOp2DSymbol symbol, LegendSummaryMode libraryInKey)
        {
            ICADdyFileName fName = CADdy.DataTypesManager.CreateFileName("", "", symbol.Path, "");
            string dir = fName.Dir;
            string drive = fName.Drive;
            string name = fName.BaseName;
            string ext = fName.Extension;

            string key;
            switch (libraryInKey)
            {
                case LegendSummaryMode.IGNORE_LIBRARY_PATH:
                    key = name + "#" + symbol.Name;
                    break;
                case LegendSummaryMode.IGNORE_LIBRARY:
                    key = symbol.Name;
                    break;
                case LegendSummaryMode.NAME_ONLY:
                    key = ExtractSymbolName(symbol.Name);
                    break;
                case LegendSummaryMode.FULL_PATH:
                default:
                    key = symbol.Path + "#" + symbol.Name;
                    break;
            }
            return key;
        }

        /// <summary>
        /// With no "/", pos is -1 and the path is empty while ExtractSymbolName returns the whole
        /// string.
        /// </summary>
        private static string ExtractSymbolPath(string fullName)
        {
            int pos = fullName.LastIndexOf("/");
            return fullName.Substring(0, pos + 1);
        }
        private static string ExtractSymbolName(string fullName)
        {
            int pos = fullName.LastIndexOf("/");
            return fullName.Substring(pos + 1);
        }

        /// <summary>
        /// Recomputes the boundaries and spans the table from its origin to the right edge and the
        /// last row.
        /// </summary>
        private CADdy2DBox GetBox()
        {
            CalcVertices();
            int lastRow = _offsetY.Length - 1;
            return CADdy.DataTypesManager.Create2DBox(0.0, _offsetX[3], 0.0, _offsetY[lastRow]);
        }

        /// <summary>
        /// Flips the horizontal side and returns the same X that GetCorner reports after the flip,
        /// e.g. from left it returns the high X and switches to right.
        /// </summary>
        internal double ToggleCornerX()
        {
            CADdy2DBox box = GetBox();
            double x = _left ? box.dHighX : box.dLowX;
            _left = !_left;
            return x;
        }

        /// <summary>
        /// Flips the vertical side and returns the Y that GetCorner reports after the flip.
        /// </summary>
        internal double ToggleCornerY()
        {
            CADdy2DBox box = GetBox();
            double y = _bottom ? box.dHighY : box.dLowY;
            _bottom = !_bottom;
            return y;
        }

        /// <summary>
        /// Writes the selected corner into the caller's vector instead of returning a new one.
        /// </summary>
        internal void GetCorner(CADdy2DVector r)
        {
            CADdy2DBox box = GetBox();
            r.X = _left ? box.dLowX : box.dHighX;
            r.Y = _bottom ? box.dLowY : box.dHighY;
        }

        /// <summary>
        /// Walks a parent's child tree and counts symbols per key into a shared dictionary,
        /// remembering for each key the scale of the sketchboard it was first found in.
        /// </summary>
        class SymbolCollector
        {
            private ICADdyParent _parent = null;
            private LegendSummaryMode _summaryMode = LegendSummaryMode.FULL_PATH;
            private Dictionary<string, SymbolInfo> _map = null;
            private string _groupName = null;
            internal static Dictionary<string, SymbolInfo> CollectSymbols(ICADdyParent parent,
                string groupName,
                LegendSummaryMode summaryMode)
            {
                Dictionary<string, SymbolInfo> map = new Dictionary<string, SymbolInfo>();
                if (parent != null)
                {
                    double scaleSkB = 1.0;
                    ICADdyObject parentObj = (ICADdyObject)parent;
                    // A sketchboard as starting scope supplies its own scale; any other parent
                    // starts with 1.0.
                    if (parentObj.ClassInfo.Name.Equals("XOpSkB2Draft"))
                    {
                        ICADdyOp2DSketchboard skbParent = (ICADdyOp2DSketchboard)parentObj;
                        scaleSkB = skbParent.Scale;
                    }
                    SymbolCollector collector = new SymbolCollector(parent, map, groupName, summaryMode);
                    collector.ScanChildren(parent, scaleSkB);
                }
                return map;
            }

            internal SymbolCollector(ICADdyParent parent,
                Dictionary<string, SymbolInfo> map,
                string groupName,
                LegendSummaryMode summaryMode)
            {
                _parent = parent;
                _map = map;
                _groupName = groupName;
                _summaryMode = summaryMode;
            }

            internal void ScanChildren(ICADdyParent parent, double scaleSkB)
            {
                for (ICADdyChild child = parent.First; child != null; child = child.Next)
                {
                    ICADdyObject obj = (ICADdyObject)child;
                    // Nested sketchboards are scanned with their own scale, which then applies to
                    // everything below them.
                    if (obj.ClassInfo.Name.Equals("XOpSkB2Draft"))
                    {
                        ICADdyOp2DSketchboard skbObj = (ICADdyOp2DSketchboard)child;
                        ScanChildren((ICADdyParent)child, skbObj.Scale);
                    }
                    else if (obj.ClassInfo.Name.Equals("XOpGroup"))
                    {
                        ICADdyOp2DGroup groupObj = (ICADdyOp2DGroup)child;
                        // Groups with the legend's name are skipped, so symbols drawn inside
                        // existing legends are not counted.
                        if (!groupObj.Name.Equals(_groupName))
                            ScanChildren((ICADdyParent)groupObj, scaleSkB);
                    }
                    else if (obj.ClassInfo.Name.Equals("XOpSymbol"))
                    {
                        ICADdyOp2DSymbol symbol = (ICADdyOp2DSymbol)child;
                        // Symbols with equal keys share one row; the scale kept is that of the
                        // first occurrence.
                        string key = createKey(symbol, _summaryMode);
                        if (_map.ContainsKey(key))
                            _map[key].Increment();
                        else
                            _map[key] = new SymbolInfo(symbol, scaleSkB);
                    }
                }
            }
        }

        partial class LegendFinder
        {
            private string _groupName;
            /// <summary>
            /// Returns null when there is no target draft; otherwise hands a new empty list to a
            /// finder, runs DoScan and returns the list.
            /// </summary>
            internal static CADDYMODELLib.CADdyOpObjectList CollectLegends(string groupName)
            {
                ICADdyOp2DDraft draft = CADdy.TargetManager.TargetOp2DDraft;
                if (draft == null) return null;
                ICADdyParent parent = (ICADdyParent)draft;
                CADdyOpObjectList list = CADdy.ModelManager.CreateOpObjectList();
                LegendFinder lf = new LegendFinder(parent, groupName, list);
                lf.DoScan();
                return list;
            }

            private ICADdyParent _parent = null;
            private CADdyOpObjectList _list = null;
            internal LegendFinder(ICADdyParent parent, string groupName, CADdyOpObjectList output)
            {
                _parent = parent;
                _groupName = groupName;
                _list = output;
            }
            /// <summary>
            /// Casts the child to a group without checking, so callers must pass only group
            /// objects; groups with other names are ignored.
            /// </summary>
            private void DoCollect(ICADdyChild child)
            {
                ICADdyOpObject obj = (ICADdyOpObject)child;
                ICADdyOp2DGroup group = (ICADdyOp2DGroup)child;
                if (group.Name.Equals(_groupName)) _list.Add(obj);
            }
        }
    }
}
