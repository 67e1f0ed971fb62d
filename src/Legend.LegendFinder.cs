using CADDYMODELLib;

namespace CADdyAddIn
{
    internal partial class Legend
    {
        internal partial class LegendFinder
        {
            /// <summary>
            /// Hands each group of _parent to DoCollect, going depth first into nested sketchboards.
            /// </summary>
            private void DoScan()
            {
                Utils2D.ScanSketchboards(_parent, "XOpGroup", DoCollect);
            }
        }
    }
}
