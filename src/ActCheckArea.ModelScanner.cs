using CADDYMODELLib;

namespace CADdyAddIn
{
  internal partial class ActCheckArea
  {
    private partial class ModelScanner
    {
      /// <summary>
      /// Hands each symbol of _parent to DoCollect, going depth first into nested sketchboards.
      /// </summary>
      private void DoScan()
      {
        Utils2D.ScanSketchboards(_parent, "XOpSymbol", DoCollect);
      }
    }
  }
}
