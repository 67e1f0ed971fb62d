using CADDYDATATYPESLib;
using CADDYMODELLib;

namespace CADdyAddIn
{
    /// <summary>
    /// The placement areas ("Aufstellflächen") and exclusion areas ("Ausschlussflächen") of the
    /// target draft: the boxes of its groups named "Aufstellfläche" and "Ausschlussfläche", found
    /// like legends.
    /// </summary>
    internal static class PlaceSymbolsArea
    {
        internal enum HighlightMode { HIGHLIGHT_COMBINED };

        private const string PlaceAreaName = "Aufstellfläche";
        private const string ExcludeAreaName = "Ausschlussfläche";

        private static HighlightMode _highlightMode = HighlightMode.HIGHLIGHT_COMBINED;

        /// <summary>
        /// While this is off, IsInsideArea lets every element pass.
        /// </summary>
        internal static bool UseArea { get; set; }

        /// <summary>
        /// True when there is no area of either kind.
        /// </summary>
        internal static bool IsEmpty
        {
            get { return Areas(PlaceAreaName).Count == 0 && Areas(ExcludeAreaName).Count == 0; }
        }

        internal static void SetHighlightMode(HighlightMode mode)
        {
            _highlightMode = mode;
        }

        /// <summary>
        /// Has the host highlight the areas of the current mode, both kinds for
        /// HIGHLIGHT_COMBINED, or stop highlighting them.
        /// </summary>
        internal static void HighlightArea(bool on)
        {
            if (_highlightMode != HighlightMode.HIGHLIGHT_COMBINED)
                return;
            foreach (ICADdyObject area in Areas(PlaceAreaName))
                CADdy.GraficRefreshManager.HighlightObject(area, on ? 1 : 0);
            foreach (ICADdyObject area in Areas(ExcludeAreaName))
                CADdy.GraficRefreshManager.HighlightObject(area, on ? 1 : 0);
        }

        /// <summary>
        /// The element passes when its box lies inside a placement area, or there is none, and
        /// overlaps no exclusion area. Touching an area's border counts as neither.
        /// </summary>
        internal static bool IsInsideArea(ICADdyOp2DElement element)
        {
            if (!UseArea)
                return true;
            CADdy2DBox box = element.Box2D;
            CADdyOpObjectList places = Areas(PlaceAreaName);
            bool inside = places.Count == 0;
            foreach (ICADdyOp2DElement area in places)
                inside = inside || Contains(area.Box2D, box);
            if (!inside)
                return false;
            foreach (ICADdyOp2DElement area in Areas(ExcludeAreaName))
                if (Overlaps(area.Box2D, box))
                    return false;
            return true;
        }

        private static CADdyOpObjectList Areas(string groupName)
        {
            return Legend.LegendFinder.CollectLegends(groupName);
        }

        private static bool Contains(CADdy2DBox area, CADdy2DBox box)
        {
            return box.dLowX >= area.dLowX - CADdy.MinDist && box.dHighX <= area.dHighX + CADdy.MinDist
                && box.dLowY >= area.dLowY - CADdy.MinDist && box.dHighY <= area.dHighY + CADdy.MinDist;
        }

        private static bool Overlaps(CADdy2DBox area, CADdy2DBox box)
        {
            return box.dLowX < area.dHighX - CADdy.MinDist && area.dLowX < box.dHighX - CADdy.MinDist
                && box.dLowY < area.dHighY - CADdy.MinDist && area.dLowY < box.dHighY - CADdy.MinDist;
        }
    }
}
