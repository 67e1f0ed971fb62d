using CADDYDATATYPESLib;
using CADDYMODELLib;

namespace CADdyAddIn
{
  class UtilsSymbols
  {
    /// <summary>
    /// Connects the library before reading its symbol names. The array is sized from Count, so the
    /// enumeration is expected to yield exactly Count names.
    /// </summary>
    internal static string[] openLibrary(string name)
    {
      string[] names = null;

      CADdy.ModelManager.OpSymbolManager.ConnectLibrary(name);

      ICADdyOp2DSymbols syms = (ICADdyOp2DSymbols)CADdy.ModelManager.OpSymbolManager.get_Op2DSymbols(name);

      names = new string[syms.Count];
      int i = 0;

      foreach (string n in syms)
      {
        names[i] = n;
        i++;
      }

      return names;
    }

    /// <summary>
    /// Inserts at the origin with no rotation and scale 1, so any later placement starts from an
    /// untransformed symbol.
    /// </summary>
    internal static ICADdyOp2DSymbol insertSymbol(string library, string path)
    {
      // insertOp2DSymbol will not work if symbol may not be inserted. There is no return value for that.
      CADdy2DPosition ins = (CADdy2DPosition)CADdy.DataTypesManager.Create2DPosition(0.0, 0.0);
      CADdyAngle Rot = (CADdyAngle)CADdy.DataTypesManager.CreateAngle(0.0);
      double Scal = 1.0;
      CADdyOp2DSymbol sym = (CADdyOp2DSymbol)CADdy.ModelManager.OpSymbolManager.InsertOp2DSymbol(library, path, ins, Rot, Scal);
      return sym;
    }

    /// <summary>
    /// Uses a real insertion to get a symbol object, then detaches it so the model is left without
    /// it. A null result is returned unchanged.
    /// </summary>
    internal static ICADdyOp2DSymbol getSymbol(string library, string path)
    {
      ICADdyOp2DSymbol sym = insertSymbol(library, path);

      if (sym != null)
      {
        // remove the symbol again from the model:
        ICADdyChild child = (ICADdyChild)sym;
        ICADdyParent parent = child.Parent;
        parent.Remove(child);
      }

      return sym;
    }

    /// <summary>
    /// The new matrix replaces the old one rather than being combined with it, so earlier rotation
    /// or scaling does not accumulate.
    /// </summary>
    internal static void placeSymbol(ICADdyOp2DSymbol symbol, ICADdy2DPosition pos, ICADdyAngleRel angle, double scaleX, double scaleY)
    {
      // Calculate transformation matrix to place symbol at given position with given angle and scale:
      ICADdy2DPosition ref1 = UtilsSymbols.getUntransformedReferencePoint(symbol);
      CADdy2DTransform trafo = UtilsSymbols.calcPlaceTransformation(ref1, pos, angle, scaleX, scaleY);

      // Replace the old transformation matrix:
      symbol.Transformation = trafo;
    }

    /// <summary>
    /// Reads the first transformed reference point and maps it back through the inverse of the
    /// current transformation.
    /// </summary>
    internal static CADdy2DPosition getUntransformedReferencePoint(ICADdyOp2DSymbol symbol)
    {
      // Determine the position of the reference point before any transformation is applied:
      CADdy2DPosition pos, out2, out3;
      symbol.GetTransformedReferencePoints(out pos, out out2, out out3);
      return getUntransformedReferencePoint(symbol, pos);
    }

    internal static CADdy2DPosition getUntransformedReferencePoint(ICADdyOp2DSymbol symbol, CADdy2DPosition refPos)
    {
      // Determine the position of the point before the current transformation:
      CADdy2DTransform trafo = (CADdy2DTransform)symbol.Transformation;
      // refPos lies after the current transformation, so applying the inverse gives its position
      // in symbol coordinates.
      trafo.Invert(); // inverse transformation, since refPos is after current trafo
      refPos.Transform(trafo); // -> position before current transformation
      return (CADdy2DPosition)refPos;
    }

    /// <summary>
    /// Recovers placement values from the matrix. Translation is the image of (0,0), and scaleX and
    /// the angle come from the image of the unit x vector.
    /// </summary>
    internal static CADdy2DTransform getTransform(ICADdyOp2DSymbol symbol, out double x, out double y, out double angle,
      out double scaleX, out double scaleY)
    {
      // Determine the current transformation matrix of the symbol:
      CADdy2DTransform trafo = (CADdy2DTransform)symbol.Transformation;

      // Determine the current translation of the symbol:
      CADdy2DPosition pos = (CADdy2DPosition)CADdy.DataTypesManager.Create2DPosition(0.0, 0.0);
      pos.Transform(trafo);
      x = pos.X;
      y = pos.Y;

      // Determine the current scaling on the x axis:
      CADdy2DVector v = (CADdy2DVector)CADdy.DataTypesManager.Create2DVector(1.0, 0.0);
      v.Transform(symbol.Transformation);
      scaleX = v.Length;

      // Determine the current absolute angle:
      angle = v.Angle.Grad;

      // Determine the current scaling on the y axis:
      v = (CADdy2DVector)CADdy.DataTypesManager.Create2DVector(0.0, 1.0);
      // scaleY comes from the image of the unit y vector. A mirrored matrix still gives a positive
      // length here, because Length carries no sign.
      v.Transform(symbol.Transformation);
      scaleY = v.Length;

      return trafo;
    }

    /// <summary>
    /// The order matters: shift the reference point to the origin, scale about it, rotate about it,
    /// then move it to pos. Swapping scale and rotation would skew the result when scaleX differs
    /// from scaleY.
    /// </summary>
    internal static CADdy2DTransform calcPlaceTransformation(ICADdy2DPosition ref1, ICADdy2DPosition pos, ICADdyAngleRel angle,
      double scaleX, double scaleY)
    {
      CADdy2DTransform ret = (CADdy2DTransform)CADdy.DataTypesManager.Create2DTransform();
      ret.Identity();

      // First translate such that ref -> (0,0):
      CADdy2DVector transOrigin1 = ref1.ConvertTo2DVector();
      transOrigin1.Multiply(-1.0);
      ret.AppTranslation(transOrigin1);

      // Apply scaling:
      ret.AppScaleX(scaleX);
      ret.AppScaleY(scaleY);

      // Apply rotation:
      ret.AppRotation((CADdyAngleRel)angle);

      // Translate into given position:
      ret.AppTranslation(pos.ConvertTo2DVector());

      return ret;
    }

    /// <summary>
    /// First places the symbol at the box centre, then rescales it about the centre of its
    /// resulting bounding box and moves that centre to the box centre.
    /// </summary>
    internal static void FitInBox(CADDYMODELLib.ICADdyOp2DSymbol symbol, CADDYDATATYPESLib.CADdy2DBox box, double grad, double scaleX, double scaleY, bool adapt, double min, double max)
    {
      // Place it in the middle of the box rotated by angle:
      CADDYDATATYPESLib.CADdy2DPosition pos = (CADDYDATATYPESLib.CADdy2DPosition)
        CADdy.DataTypesManager.Create2DPosition(0.5 * (box.dLowX + box.dHighX),
        0.5 * (box.dLowY + box.dHighY));
      CADDYDATATYPESLib.ICADdyAngleRel angle = CADdy.DataTypesManager.CreateAngleRel(grad);
      UtilsSymbols.placeSymbol(symbol, pos, angle, scaleX, scaleY);

      CADDYMODELLib.ICADdyOp2DElement element2D = (CADDYMODELLib.ICADdyOp2DElement)symbol;
      double realPosX = 0.5 * (element2D.Box2D.dLowX + element2D.Box2D.dHighX);
      double realPosY = 0.5 * (element2D.Box2D.dLowY + element2D.Box2D.dHighY);
      // adjust scaling such that width or height fits exactly in box depending on whether it is higher or wider than box:
      CADDYDATATYPESLib.CADdy2DTransform trafo = (CADDYDATATYPESLib.CADdy2DTransform)
        CADdy.DataTypesManager.Create2DTransform();
      CADDYDATATYPESLib.CADdy2DVector transOrigin = (CADDYDATATYPESLib.CADdy2DVector)
        CADdy.DataTypesManager.Create2DVector(-realPosX, -realPosY);
      trafo.AppTranslation(transOrigin);
      double boxHeight = box.dHighY - box.dLowY;
      double boxWidth = box.dHighX - box.dLowX;
      double symHeight = element2D.Box2D.dHighX - element2D.Box2D.dLowX;
      double symWidth = element2D.Box2D.dHighY - element2D.Box2D.dLowY;
      // The floor of 0.0001 times the box size keeps a zero extent from dividing by zero. Example:
      // box height 100 and symbol extent 0 give a factor of 100 / 0.01 = 10000.
      double scaleFactor1 = boxHeight / System.Math.Max(symWidth, 0.0001 * boxHeight);
      double scaleFactor2 = boxWidth / System.Math.Max(symHeight, 0.0001 * boxWidth);
      // The smaller one guarantees that each size of the symbol fits inside the box.
      double scaleFactor = System.Math.Min(scaleFactor1, scaleFactor2);
      // When adapt is false, the fit factor is used as computed. When it is true, a fit factor at
      // or below 1/max is multiplied by max, one at or above 1/min is multiplied by min, and
      // anything in between leaves the size unchanged (factor 1). Example: max = 2 and a fit
      // factor of 0.4 (which is at most 0.5) give 0.8.
      bool adjustScale = !adapt;
      if (!adjustScale)
      {
        adjustScale = !(scaleFactor <= 1 / max);
        if (!adjustScale)
          scaleFactor *= max;
        else
        {
          adjustScale = !(scaleFactor >= 1 / min);
          if (!adjustScale)
          {
            scaleFactor *= min;
          }
          else
          {
            scaleFactor = 1;
          }
        }
      }
      // Appended after the translation to the origin, so the scaling happens about the symbol's
      // centre before it is moved to pos.
      trafo.AppScale(scaleFactor);
      trafo.AppTranslation(pos.ConvertTo2DVector());
      element2D.Modify(trafo);
    }
  }
}
