/*
 * Returns the layer with the given name; when the layer manager finds none, it creates one as a
 * sublayer of the root layer with a fixed colour and line style 0.
 */
using CADDYDATATYPESLib;
using CADDYMODELLib;

namespace CADdyAddIn
{
    class UtilsLayer
    {
        internal static CADdyOpLayer CreateOrFindLayer(string name)
        {
            CADdyOpLayer l = CADdy.ModelManager.OpLayerManager.Find(name);
            if (l == null)
            {
                CADdyOpDisplayMode dm = CADdy.ModelManager.Factory2D.CreateOpDisplayMode();
                dm.Color = CADdy.DataTypesManager.CreateColor(120, 50, 60);
                dm.LineStyle = 0;
                l = CADdy.ModelManager.OpLayerManager.RootLayer.AddSubLayer(name, dm);
            }
            return l;
        }
    }
}
