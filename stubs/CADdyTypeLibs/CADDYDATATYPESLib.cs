// Stand-in for the host program's type library CADDYDATATYPESLib (no host here): the 2D data
// types the add-in uses, with real math; the 3D types and colours are only declared.
using System;

namespace CADDYDATATYPESLib
{
    public interface ICADdyDataTypesManager
    {
        CADdy2DPosition Create2DPosition(double x, double y);
        CADdy2DVector Create2DVector(double x, double y);
        CADdy2DTransform Create2DTransform();
        CADdy2DBox Create2DBox(double x1, double x2, double y1, double y2);
        CADdyAngle CreateAngle(double grad);
        CADdyAngleRel CreateAngleRel(double grad);
        CADdyFileName CreateFileName(string drive, string dir, string name, string extension);
        CADdy3DTransform Create3DTransform();
        CADdyColor CreateColor(int red, int green, int blue);
    }
    public interface CADdyDataTypesManager : ICADdyDataTypesManager { }

    public interface ICADdy2DPosition
    {
        double X { get; set; }
        double Y { get; set; }
        void Transform(CADdy2DTransform t);
        CADdy2DVector ConvertTo2DVector();
        CADdy2DVector Difference(CADdy2DPosition p);
    }
    public interface CADdy2DPosition : ICADdy2DPosition { }

    public interface ICADdy2DVector
    {
        double X { get; set; }
        double Y { get; set; }
        double Length { get; }
        CADdyAngle Angle { get; }
        void SetCoord(double x, double y);
        void SetPolar(CADdyAngle angle, double length);
        void Multiply(double factor);
        void Transform(CADdy2DTransform t);
    }
    public interface CADdy2DVector : ICADdy2DVector { }

    public interface ICADdyAngle
    {
        double Grad { get; set; }
        CADdyAngleRel ConvertToAngleRel();
    }
    public interface CADdyAngle : ICADdyAngle { }

    public interface ICADdyAngleRel
    {
        double Grad { get; set; }
    }
    public interface CADdyAngleRel : ICADdyAngleRel { }

    public interface ICADdy2DTransform
    {
        void Identity();
        void Invert();
        void Assign(CADdy2DTransform t);
        void AppTranslation(CADdy2DVector v);
        void AppRotation(CADdyAngleRel angle);
        void AppScale(double factor);
        void AppScaleX(double factor);
        void AppScaleY(double factor);
        void AppTransformation(CADdy2DTransform t);
    }
    public interface CADdy2DTransform : ICADdy2DTransform { }

    public interface ICADdy2DBox
    {
        double dLowX { get; set; }
        double dHighX { get; set; }
        double dLowY { get; set; }
        double dHighY { get; set; }
    }
    public interface CADdy2DBox : ICADdy2DBox { }

    public interface ICADdyFileName
    {
        string FullName { get; set; }
        string Drive { get; }
        string Dir { get; }
        string BaseName { get; }
        string Extension { get; }
    }
    public interface CADdyFileName : ICADdyFileName { }

    public interface ICADdyResolution
    {
        double ResolutionDistance { get; }
        double ResolutionAngle { get; }
    }

    public interface ICADdy3DVector { }
    public interface CADdy3DVector : ICADdy3DVector { }
    public interface ICADdy3DPosition
    {
        CADdy3DVector ConvertTo3DVector();
    }
    public interface ICADdy3DTransform
    {
        void Invert();
        void AppRotationX(CADdyAngleRel angle);
        void AppRotationZ(CADdyAngleRel angle);
        void AppTranslation(CADdy3DVector v);
    }
    public interface CADdy3DTransform : ICADdy3DTransform { }
    public interface ICADdyColor { }
    public interface CADdyColor : ICADdyColor { }

    public class CADdyDataTypesManagerClass : CADdyDataTypesManager, ICADdyResolution
    {
        public CADdy2DPosition Create2DPosition(double x, double y) { return new CADdy2DPositionClass(x, y); }
        public CADdy2DVector Create2DVector(double x, double y) { return new CADdy2DVectorClass(x, y); }
        public CADdy2DTransform Create2DTransform() { return new CADdy2DTransformClass(); }
        public CADdy2DBox Create2DBox(double x1, double x2, double y1, double y2)
        {
            return new CADdy2DBoxClass { dLowX = Math.Min(x1, x2), dHighX = Math.Max(x1, x2), dLowY = Math.Min(y1, y2), dHighY = Math.Max(y1, y2) };
        }
        public CADdyAngle CreateAngle(double grad) { return new CADdyAngleClass { Grad = grad }; }
        public CADdyAngleRel CreateAngleRel(double grad) { return new CADdyAngleRelClass { Grad = grad }; }
        public CADdyFileName CreateFileName(string drive, string dir, string name, string extension)
        {
            return new CADdyFileNameClass { FullName = drive + dir + name + extension };
        }
        /// <summary>
        /// This stub throws for 3D transforms and colours, whereas the host's data types manager
        /// creates these objects.
        /// </summary>
        public CADdy3DTransform Create3DTransform() { throw new NotSupportedException("3D is not part of the stand-in"); }
        public CADdyColor CreateColor(int red, int green, int blue) { throw new NotSupportedException("colours are not part of the stand-in"); }
        public double ResolutionDistance { get { return 1e-6; } }
        public double ResolutionAngle { get { return 1e-6; } }
    }

    public class CADdy2DPositionClass : CADdy2DPosition
    {
        public CADdy2DPositionClass(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public void Transform(CADdy2DTransform t)
        {
            double x = X, y = Y;
            ((CADdy2DTransformClass)t).Apply(ref x, ref y, true);
            X = x; Y = y;
        }
        public CADdy2DVector ConvertTo2DVector() { return new CADdy2DVectorClass(X, Y); }
        public CADdy2DVector Difference(CADdy2DPosition p) { return new CADdy2DVectorClass(X - p.X, Y - p.Y); }
        public override string ToString() { return CADdy2DBoxClass.Format(X) + "," + CADdy2DBoxClass.Format(Y); }
    }

    public class CADdy2DVectorClass : CADdy2DVector
    {
        public CADdy2DVectorClass(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Length { get { return Math.Sqrt(X * X + Y * Y); } }
        public CADdyAngle Angle { get { return new CADdyAngleClass { Grad = Math.Atan2(Y, X) * 180.0 / Math.PI }; } }
        public void SetCoord(double x, double y) { X = x; Y = y; }
        public void SetPolar(CADdyAngle angle, double length)
        {
            double rad = angle.Grad * Math.PI / 180.0;
            X = length * Math.Cos(rad);
            Y = length * Math.Sin(rad);
        }
        public void Multiply(double factor) { X *= factor; Y *= factor; }
        public void Transform(CADdy2DTransform t)
        {
            double x = X, y = Y;
            ((CADdy2DTransformClass)t).Apply(ref x, ref y, false);
            X = x; Y = y;
        }
    }

    /// <summary>An absolute angle in degrees, kept in [0, 360).</summary>
    public class CADdyAngleClass : CADdyAngle
    {
        double _grad;
        public double Grad
        {
            get { return _grad; }
            set { _grad = value % 360.0; if (_grad < 0) _grad += 360.0; }
        }
        public CADdyAngleRel ConvertToAngleRel() { return new CADdyAngleRelClass { Grad = _grad }; }
    }

    public class CADdyAngleRelClass : CADdyAngleRel
    {
        public double Grad { get; set; }
    }

    /// <summary>
    /// x' = a x + b y + e, y' = c x + d y + f. Each App... method appends its step after what the
    /// transform already does.
    /// </summary>
    public class CADdy2DTransformClass : CADdy2DTransform
    {
        double a = 1, b, c, d = 1, e, f;

        public void Identity() { a = 1; b = 0; c = 0; d = 1; e = 0; f = 0; }
        public void Invert()
        {
            double det = a * d - b * c;
            double ia = d / det, ib = -b / det, ic = -c / det, id = a / det;
            double ie = -(ia * e + ib * f), jf = -(ic * e + id * f);
            a = ia; b = ib; c = ic; d = id; e = ie; f = jf;
        }
        public void Assign(CADdy2DTransform t)
        {
            CADdy2DTransformClass o = (CADdy2DTransformClass)t;
            a = o.a; b = o.b; c = o.c; d = o.d; e = o.e; f = o.f;
        }
        public void AppTranslation(CADdy2DVector v) { Append(1, 0, 0, 1, v.X, v.Y); }
        public void AppRotation(CADdyAngleRel angle)
        {
            double rad = angle.Grad * Math.PI / 180.0;
            double cos = Math.Cos(rad), sin = Math.Sin(rad);
            Append(cos, -sin, sin, cos, 0, 0);
        }
        public void AppScale(double factor) { Append(factor, 0, 0, factor, 0, 0); }
        public void AppScaleX(double factor) { Append(factor, 0, 0, 1, 0, 0); }
        public void AppScaleY(double factor) { Append(1, 0, 0, factor, 0, 0); }
        public void AppTransformation(CADdy2DTransform t)
        {
            CADdy2DTransformClass o = (CADdy2DTransformClass)t;
            Append(o.a, o.b, o.c, o.d, o.e, o.f);
        }

        void Append(double pa, double pb, double pc, double pd, double pe, double pf)
        {
            double na = pa * a + pb * c, nb = pa * b + pb * d;
            double nc = pc * a + pd * c, nd = pc * b + pd * d;
            double ne = pa * e + pb * f + pe, nf = pc * e + pd * f + pf;
            a = na; b = nb; c = nc; d = nd; e = ne; f = nf;
        }

        public void Apply(ref double x, ref double y, bool withTranslation)
        {
            double nx = a * x + b * y, ny = c * x + d * y;
            if (withTranslation) { nx += e; ny += f; }
            x = nx; y = ny;
        }
    }

    public class CADdy2DBoxClass : CADdy2DBox
    {
        public double dLowX { get; set; }
        public double dHighX { get; set; }
        public double dLowY { get; set; }
        public double dHighY { get; set; }

        internal static string Format(double v)
        {
            return Math.Round(v, 3).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
        }
        public override string ToString()
        {
            return "(" + Format(dLowX) + "," + Format(dLowY) + ")-(" + Format(dHighX) + "," + Format(dHighY) + ")";
        }
    }

    /// <summary>
    /// Splits a full name such as "C:/lib/pumps.sym" into drive "C:", dir "/lib/", base name
    /// "pumps" and extension ".sym"; both slash kinds count.
    /// </summary>
    public class CADdyFileNameClass : CADdyFileName
    {
        public string FullName { get; set; }
        public string Drive
        {
            get { return FullName.Length > 1 && FullName[1] == ':' ? FullName.Substring(0, 2) : ""; }
        }
        public string Dir
        {
            get { return FullName.Substring(Drive.Length, NameStart - Drive.Length); }
        }
        public string BaseName
        {
            get { return FullName.Substring(NameStart, ExtStart - NameStart); }
        }
        public string Extension
        {
            get { return FullName.Substring(ExtStart); }
        }
        int NameStart
        {
            get { return Math.Max(Drive.Length, FullName.LastIndexOfAny(new[] { '/', '\\' }) + 1); }
        }
        int ExtStart
        {
            get { int dot = FullName.LastIndexOf('.'); return dot > NameStart ? dot : FullName.Length; }
        }
    }
}
