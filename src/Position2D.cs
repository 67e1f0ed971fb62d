using CADDYDATATYPESLib;

namespace CADdyAddIn
{
    /// <summary>
    /// A point of the add-in's own. It is a class, so helpers such as Utils2D.CreateFlake change
    /// the caller's object.
    /// </summary>
    class Position2D
    {
        internal Position2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        internal double X { get; set; }

        internal double Y { get; set; }

        /// <summary>
        /// Makes the host's position with the same coordinates.
        /// </summary>
        internal CADdy2DPosition sCADdy2DPosition()
        {
            return CADdy.DataTypesManager.Create2DPosition(X, Y);
        }
    }
}
