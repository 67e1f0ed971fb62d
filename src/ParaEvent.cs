/*
 * Keeps the add-in's legend and area-check settings as one shared instance, backed by an INI file
 * whose path is the add-in assembly's path with the extension ".ini". Read builds fresh defaults,
 * overlays each key found in section "ParaEvent", and only then swaps the result in; Write stores
 * every field of the current instance under the same keys. Numbers are written in round-trip form
 * with CADdy.CultureInfoENUS and read back through UtilsDlg.ParseDouble with that same culture, so
 * saved values survive unchanged on any machine locale.
 */
using System.IO;

namespace CADdyAddIn
{
    /// <summary>
    /// The add-in's saved parameters. Current() is the one instance, with the defaults until Read()
    /// loads the settings file beside the add-in assembly; Write() stores it there.
    /// </summary>
    internal class ParaEvent
    {
        /// <summary>
        /// Every parameter key lives under this section; UtilsDlg stores window places in the same
        /// file under their own section names.
        /// </summary>
        private const string Section = "ParaEvent";

        /// <summary>
        /// Stays null until the first Current() or Read(); Current() then creates defaults without
        /// touching the file.
        /// </summary>
        private static ParaEvent _current = null;

        internal string _caption;
        internal string _groupName;
        internal bool _allInDrawing;
        internal bool _showFullName;
        internal Legend.LegendSummaryMode _summaryMode;
        internal string _textStyle;
        internal double _factor;
        /// <summary>
        /// Index 0 is the name column, 1 the count column and 2 the symbol column, as the key names
        /// in Read and Write show.
        /// </summary>
        internal bool[] _useColumn;
        internal double[] _cellWidth;
        internal double _cellHeight;
        internal double _headerHeight;
        internal double _margin;
        internal double _deltaRotate;

        /// <summary>
        /// The defaults; caption and group name come from the message pool, so the messages must be
        /// registered first.
        /// </summary>
        private ParaEvent()
        {
            _caption = MessagePoolBase.ThePool.GetMessage("ActPlaceLegend.Const.CaptionLegend");
            _groupName = MessagePoolBase.ThePool.GetMessage("ActPlaceLegend.Const.GroupLegend");
            _allInDrawing = false;
            _showFullName = false;
            _summaryMode = Legend.LegendSummaryMode.FULL_PATH;
            _textStyle = "";
            _factor = 1.0;
            _useColumn = new bool[] { true, true, true };
            _cellWidth = new double[] { 40.0, 20.0, 30.0 };
            _cellHeight = 8.0;
            _headerHeight = 10.0;
            _margin = 2.0;
            _deltaRotate = 15.0;
        }

        internal static string IniFileName
        {
            // For an assembly "AddIn.dll" this gives "AddIn.ini" in the same folder.
            get { return Path.ChangeExtension(typeof(ParaEvent).Assembly.Location, ".ini"); }
        }

        internal static ParaEvent Current()
        {
            if (_current == null)
                _current = new ParaEvent();
            return _current;
        }

        /// <summary>
        /// Each key missing from the settings file, or holding no valid value, keeps its default.
        /// </summary>
        internal static void Read()
        {
            // Starts from new defaults rather than _current, so in-memory changes not yet written
            // are dropped; callers of Current() keep getting the old instance until the assignment
            // at the end.
            ParaEvent e = new ParaEvent();
            e._caption = ReadString("caption", e._caption);
            e._groupName = ReadString("groupName", e._groupName);
            e._allInDrawing = ReadBool("allInDrawing", e._allInDrawing);
            e._showFullName = ReadBool("showFullName", e._showFullName);
            Legend.LegendSummaryMode mode;
            // Reads with an empty fallback, which TryParse rejects, so a missing key keeps the
            // default; a name must match a member exactly, case included, and a numeric string
            // also parses.
            if (System.Enum.TryParse(ReadString("summaryMode", ""), out mode))
                e._summaryMode = mode;
            e._textStyle = ReadString("textStyle", e._textStyle);
            e._factor = ReadDouble("factor", e._factor);
            e._useColumn[0] = ReadBool("useColumnName", e._useColumn[0]);
            e._useColumn[1] = ReadBool("useColumnCount", e._useColumn[1]);
            e._useColumn[2] = ReadBool("useColumnSymbol", e._useColumn[2]);
            e._cellWidth[0] = ReadDouble("widthName", e._cellWidth[0]);
            e._cellWidth[1] = ReadDouble("widthCount", e._cellWidth[1]);
            e._cellWidth[2] = ReadDouble("widthSymbol", e._cellWidth[2]);
            e._cellHeight = ReadDouble("cellHeight", e._cellHeight);
            e._headerHeight = ReadDouble("headerHeight", e._headerHeight);
            e._margin = ReadDouble("margin", e._margin);
            e._deltaRotate = ReadDouble("deltaRotate", e._deltaRotate);
            _current = e;
        }

        internal static void Write()
        {
            // Uses Current(), so a Write before any Read stores the defaults.
            ParaEvent e = Current();
            WriteString("caption", e._caption);
            WriteString("groupName", e._groupName);
            WriteBool("allInDrawing", e._allInDrawing);
            WriteBool("showFullName", e._showFullName);
            WriteString("summaryMode", e._summaryMode.ToString());
            WriteString("textStyle", e._textStyle);
            WriteDouble("factor", e._factor);
            WriteBool("useColumnName", e._useColumn[0]);
            WriteBool("useColumnCount", e._useColumn[1]);
            WriteBool("useColumnSymbol", e._useColumn[2]);
            WriteDouble("widthName", e._cellWidth[0]);
            WriteDouble("widthCount", e._cellWidth[1]);
            WriteDouble("widthSymbol", e._cellWidth[2]);
            WriteDouble("cellHeight", e._cellHeight);
            WriteDouble("headerHeight", e._headerHeight);
            WriteDouble("margin", e._margin);
            WriteDouble("deltaRotate", e._deltaRotate);
        }

        private static string ReadString(string key, string value)
        {
            // The passed value is handed to the INI helper as the fallback for this key.
            return IniFile.GetIniFileString(IniFileName, Section, key, value);
        }

        private static bool ReadBool(string key, bool value)
        {
            string text = ReadString(key, "");
            // An empty answer keeps the default, but only the exact text "true" gives true:
            // "True", "1" or any other non-empty text gives false rather than the default.
            return text.Length == 0 ? value : text.Equals("true");
        }

        private static double ReadDouble(string key, double value)
        {
            // "2.5" gives 2.5, while "2,5" or an empty text gives the default.
            return UtilsDlg.ParseDouble(ReadString(key, ""), value);
        }

        private static void WriteString(string key, string value)
        {
            IniFile.SetIniFileString(IniFileName, Section, key, value);
        }

        private static void WriteBool(string key, bool value)
        {
            // Lower case, matching the exact "true" comparison in ReadBool.
            WriteString(key, value ? "true" : "false");
        }

        private static void WriteDouble(string key, double value)
        {
            // The "R" format writes enough digits for ParseDouble to give back the same double, so
            // 0.1 is stored as "0.1".
            WriteString(key, value.ToString("R", CADdy.CultureInfoENUS));
        }
    }
}
