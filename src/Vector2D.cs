using System;

namespace CADdyAddIn
{
    /// <summary>
    /// A direction of the add-in's own; Grad is its angle in degrees, counterclockwise from the X
    /// axis.
    /// </summary>
    class Vector2D
    {
        internal double X { get; set; }

        internal double Y { get; set; }

        internal double Length
        {
            get { return Math.Sqrt(X * X + Y * Y); }
        }

        internal double Grad
        {
            get { return Math.Atan2(Y, X) * 180.0 / Math.PI; }
        }
    }
}
