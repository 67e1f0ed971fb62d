// Stand-in for the host program's type library CADDYMODELLib (no host here): the object tree of a
// draft (sketchboards, groups, straight segments, texts, symbols) as a small in-memory model.
// Arcs, layers, symbol libraries and 3D are only declared.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CADDYDATATYPESLib;

namespace CADDYMODELLib
{
    public interface ICADdyModelManager
    {
        ICADdy2DFactory Factory2D { get; }
        ICADdy3DFactory Factory3D { get; }
        object GlobalResolution { get; }
        CADdyOpObjectList CreateOpObjectList();
        CADdyClassList CreateClassList();
        CADdyClassInfo FindClassByName(string name);
        CADdyOpFontManager OpFontManager { get; }
        CADdyOpSymbolManager OpSymbolManager { get; }
        CADdyOpLayerManager OpLayerManager { get; }
    }
    public interface CADdyModelManager : ICADdyModelManager { }

    public interface ICADdy2DFactory
    {
        ICADdyOp2DGroup CreateOp2DGroup(string name);
        ICADdyOp2DStraSeg CreateOp2DStraSeg(CADdy2DPosition start, CADdy2DPosition end);
        ICADdyOp2DCirSeg CreateOp2DCirSeg(CADdy2DPosition center, double radius, CADdyAngle start, CADdyAngleRel width);
        ICADdyOp2DText CreateOp2DText(CADdy2DPosition position, CADdyAngle angle, string text, CADdyOpTextStyle style);
        CADdyOpTextStyle CreateOpTextStyleFromTextOptions(string name);
        CADdyOpDisplayMode CreateOpDisplayMode();
    }
    public interface ICADdy3DFactory
    {
        ICADdyOp3DSolid CreateOp3DSolid();
        ICADdyOp3DSceneItem CreateOp3DSceneItem(string fileName);
    }

    public interface ICADdyClassInfo { string Name { get; } }
    public interface CADdyClassInfo : ICADdyClassInfo { }
    public interface ICADdyClassList { void Add(CADdyClassInfo info); }
    public interface CADdyClassList : ICADdyClassList { }

    public interface ICADdyObject
    {
        CADdyClassInfo ClassInfo { get; }
        void Delete();
        object Copy();
        object get_Value(string name);
    }
    public interface ICADdyChild
    {
        ICADdyParent Parent { get; }
        ICADdyChild Next { get; }
    }
    public interface ICADdyParent
    {
        ICADdyChild First { get; }
        void Add(ICADdyChild child);
        void Remove(ICADdyChild child);
    }
    public interface ICADdyOpObject { }
    public interface CADdyOpObject : ICADdyOpObject { }
    public interface ICADdyOpObjectList : IEnumerable
    {
        int Count { get; }
        void Add(ICADdyOpObject o);
        void Clear();
    }
    public interface CADdyOpObjectList : ICADdyOpObjectList { }

    public interface ICADdyOp2DElement
    {
        void Modify(CADdy2DTransform t);
        CADdy2DBox Box2D { get; }
    }
    public interface ICADdyOp2DGroup { string Name { get; set; } }
    public interface ICADdyOp2DSketchboard { double Scale { get; } }
    public interface ICADdyOp2DDraft { }
    public interface ICADdyOp2DStraSeg
    {
        CADdy2DPosition PositionStart { get; set; }
        CADdy2DPosition PositionEnd { get; set; }
    }
    public interface ICADdyOpCurve
    {
        CADdy2DPosition PositionStart { get; }
        CADdy2DPosition PositionEnd { get; }
    }
    public interface ICADdyOp2DCirSeg
    {
        CADdy2DPosition PositionCenter { get; set; }
        double Radius { get; set; }
        CADdyAngle AngleStart { get; set; }
        CADdyAngleRel AngleWidth { get; set; }
    }
    public interface ICADdyOp2DText
    {
        CADdyOpFont Font { get; set; }
        CADdyOpTextStyle TextStyle { get; set; }
        CADdy2DPosition Position { get; set; }
    }
    public interface ICADdyOp2DSymbol
    {
        string Path { get; }
        string Name { get; }
        CADdy2DTransform Transformation { get; set; }
        void GetTransformedReferencePoints(out CADdy2DPosition ref1, out CADdy2DPosition ref2, out CADdy2DPosition ref3);
    }
    public interface CADdyOp2DSymbol : ICADdyOp2DSymbol { }
    public interface ICADdyOp2DSymbols : IEnumerable { int Count { get; } }

    public interface ICADdyOpTextStyle
    {
        double Height { get; set; }
        double Width { get; set; }
        double Distance { get; set; }
        double LineDistance { get; set; }
        int JustifyLeft { get; set; }
        int JustifyCenter { get; set; }
        int JustifyRight { get; set; }
        int BaseBottom { get; set; }
        int BaseCenter { get; set; }
        int BaseTop { get; set; }
    }
    public interface CADdyOpTextStyle : ICADdyOpTextStyle { }
    public enum tagTEXTJUSTIFICATION { TEXT_LEFT = 0, TEXT_CENTER = 1, TEXT_RIGHT = 2, JUST_CENTERLEFT = 0, JUST_CENTERMID = 1 }
    public enum tagTEXTBASE { TEXT_BOTTOM = 0, TEXT_MIDDLE = 1, TEXT_TOP = 2, BASE_MID = 1 }
    public interface ICADdyOpFont { string Name { get; } }
    public interface CADdyOpFont : ICADdyOpFont { }
    public interface ICADdyOpFontManager
    {
        CADdyOpFont FontFromTextOptions(string styleName);
        CADdyOpFont CurrentFont { get; }
    }
    public interface CADdyOpFontManager : ICADdyOpFontManager { }

    public interface ICADdyOpSymbolManager
    {
        void ConnectLibrary(string library);
        object get_Op2DSymbols(string library);
        object InsertOp2DSymbol(string library, string name, CADdy2DPosition position, CADdyAngle angle, double scale);
    }
    public interface CADdyOpSymbolManager : ICADdyOpSymbolManager { }

    public interface ICADdyOpDisplayMode
    {
        CADdyColor Color { get; set; }
        int LineStyle { get; set; }
    }
    public interface CADdyOpDisplayMode : ICADdyOpDisplayMode { }
    public interface ICADdyOpLayer { CADdyOpLayer AddSubLayer(string name, CADdyOpDisplayMode mode); }
    public interface CADdyOpLayer : ICADdyOpLayer { }
    public interface ICADdyOpLayerManager
    {
        CADdyOpLayer Find(string name);
        CADdyOpLayer RootLayer { get; }
    }
    public interface CADdyOpLayerManager : ICADdyOpLayerManager { }

    public interface ICADdyOp3DElement { void Modify(CADdy3DTransform t); }
    public interface ICADdyOp3DSolid { object Body { get; set; } }
    public interface ICADdyOp3DSceneItem { CADdy3DTransform Transformation { get; } }

    public class CADdyModelManagerClass : CADdyModelManager, ICADdy2DFactory, CADdyOpFontManager, CADdyOpSymbolManager
    {
        readonly CADdyDataTypesManagerClass _dataTypes;
        readonly CADDYFRAMELib.CADdyFrameManagerClass _frame;

        public CADdyModelManagerClass(CADdyDataTypesManagerClass dataTypes, CADDYFRAMELib.CADdyFrameManagerClass frame)
        {
            _dataTypes = dataTypes;
            _frame = frame;
        }

        public ICADdy2DFactory Factory2D { get { return this; } }
        public ICADdy3DFactory Factory3D { get { return null; } }
        public object GlobalResolution { get { return _dataTypes; } }
        public CADdyOpObjectList CreateOpObjectList() { return new CADdyOpObjectListClass(); }
        public CADdyClassList CreateClassList() { return new CADdyClassListClass(); }
        public CADdyClassInfo FindClassByName(string name) { return new CADdyClassInfoClass(name); }
        public CADdyOpFontManager OpFontManager { get { return this; } }
        public CADdyOpSymbolManager OpSymbolManager { get { return this; } }
        public CADdyOpLayerManager OpLayerManager { get { return null; } }

        public ICADdyOp2DGroup CreateOp2DGroup(string name) { return new CADdyOp2DGroupClass { Name = name }; }
        public ICADdyOp2DStraSeg CreateOp2DStraSeg(CADdy2DPosition start, CADdy2DPosition end)
        {
            return new CADdyOp2DStraSegClass { PositionStart = start, PositionEnd = end };
        }
        public ICADdyOp2DCirSeg CreateOp2DCirSeg(CADdy2DPosition center, double radius, CADdyAngle start, CADdyAngleRel width)
        {
            throw new NotSupportedException("arcs are not part of the stand-in");
        }
        public ICADdyOp2DText CreateOp2DText(CADdy2DPosition position, CADdyAngle angle, string text, CADdyOpTextStyle style)
        {
            return new CADdyOp2DTextClass { Text = text, Angle = angle.Grad, TextStyle = style, Position = position };
        }
        /// <summary>An unknown name gives the pool's current style.</summary>
        public CADdyOpTextStyle CreateOpTextStyleFromTextOptions(string name)
        {
            CADDYFRAMELib.CADdyFrameOptions options = _frame.TextOptions.Find(name) ?? _frame.TextOptions.Current;
            CADDYFRAMELib.CADdyFrameOptionsClass o = (CADDYFRAMELib.CADdyFrameOptionsClass)options;
            return new CADdyOpTextStyleClass { Height = o.Height, Width = o.Width, Distance = o.Width * 0.1, LineDistance = o.Height * 1.5 };
        }
        public CADdyOpDisplayMode CreateOpDisplayMode() { throw new NotSupportedException("layers are not part of the stand-in"); }

        public CADdyOpFont FontFromTextOptions(string styleName)
        {
            return _frame.TextOptions.Find(styleName) == null ? null : new CADdyOpFontClass { Name = "Font of " + styleName };
        }
        public CADdyOpFont CurrentFont { get { return new CADdyOpFontClass { Name = "Standard" }; } }

        public void ConnectLibrary(string library) { throw new NotSupportedException("symbol libraries are not part of the stand-in"); }
        public object get_Op2DSymbols(string library) { throw new NotSupportedException("symbol libraries are not part of the stand-in"); }
        /// <summary>Puts a new symbol on the target sketchboard: scaled, turned, then moved to position.</summary>
        public object InsertOp2DSymbol(string library, string name, CADdy2DPosition position, CADdyAngle angle, double scale)
        {
            CADdyOp2DSymbolClass symbol = new CADdyOp2DSymbolClass { Path = library, Name = name };
            CADdy2DTransform t = symbol.Transformation;
            t.AppScale(scale);
            t.AppRotation(angle.ConvertToAngleRel());
            t.AppTranslation(position.ConvertTo2DVector());
            symbol.Transformation = t;
            ((ICADdyParent)_frame.TargetOp2DSketchboard).Add(symbol);
            return symbol;
        }
    }

    public class CADdyClassInfoClass : CADdyClassInfo
    {
        public CADdyClassInfoClass(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class CADdyClassListClass : CADdyClassList
    {
        public readonly List<string> Names = new List<string>();
        public void Add(CADdyClassInfo info) { Names.Add(info.Name); }
    }

    public class CADdyOpObjectListClass : CADdyOpObjectList
    {
        public readonly List<CADdyOpObjectClass> Items = new List<CADdyOpObjectClass>();
        public int Count { get { return Items.Count; } }
        public void Add(ICADdyOpObject o) { Items.Add((CADdyOpObjectClass)o); }
        public void Clear() { Items.Clear(); }
        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }
    }

    /// <summary>
    /// Base of every model object. Each keeps a list of children, though only the draft,
    /// sketchboards and groups are parents and get any.
    /// </summary>
    public abstract class CADdyOpObjectClass : CADdyOpObject, ICADdyObject, ICADdyChild, ICADdyOp2DElement
    {
        internal CADdyOpObjectClass _parent;
        public List<CADdyOpObjectClass> Children = new List<CADdyOpObjectClass>();
        public abstract string ClassName { get; }
        public CADdyClassInfo ClassInfo { get { return new CADdyClassInfoClass(ClassName); } }
        public ICADdyParent Parent { get { return (ICADdyParent)_parent; } }
        public ICADdyChild Next
        {
            get
            {
                if (_parent == null) return null;
                int i = _parent.Children.IndexOf(this) + 1;
                return i < _parent.Children.Count ? _parent.Children[i] : null;
            }
        }
        public bool Deleted { get; private set; }
        public void Delete()
        {
            if (_parent != null) _parent.Remove(this);
            Deleted = true;
        }
        public ICADdyChild First { get { return Children.Count > 0 ? Children[0] : null; } }
        public void Add(ICADdyChild child)
        {
            CADdyOpObjectClass o = (CADdyOpObjectClass)child;
            if (o._parent != null) o._parent.Remove(o);
            o._parent = this;
            Children.Add(o);
        }
        public void Remove(ICADdyChild child)
        {
            CADdyOpObjectClass o = (CADdyOpObjectClass)child;
            Children.Remove(o);
            o._parent = null;
        }
        public object Copy()
        {
            CADdyOpObjectClass copy = (CADdyOpObjectClass)MemberwiseClone();
            copy._parent = null;
            copy.Children = new List<CADdyOpObjectClass>();
            foreach (CADdyOpObjectClass c in Children) copy.Add((ICADdyChild)c.Copy());
            copy.CopyParts();
            return copy;
        }
        protected virtual void CopyParts() { }
        public object get_Value(string name) { throw new NotSupportedException("options values are not part of the stand-in"); }
        public abstract void Modify(CADdy2DTransform t);
        public abstract CADdy2DBox Box2D { get; }
        /// <summary>What the host's list command shows beside the class name.</summary>
        public abstract string Describe();

        protected static CADdy2DBox BoxOf(IEnumerable<double[]> points)
        {
            List<double[]> p = points.ToList();
            return new CADdy2DBoxClass { dLowX = p.Min(q => q[0]), dHighX = p.Max(q => q[0]), dLowY = p.Min(q => q[1]), dHighY = p.Max(q => q[1]) };
        }
        protected static CADdy2DPosition Copy(CADdy2DPosition p) { return new CADdy2DPositionClass(p.X, p.Y); }
    }

    public abstract class CADdyOpParentClass : CADdyOpObjectClass, ICADdyParent
    {
        public override void Modify(CADdy2DTransform t)
        {
            foreach (CADdyOpObjectClass c in Children) c.Modify(t);
        }
        /// <summary>Without children the box is the single point (0,0).</summary>
        public override CADdy2DBox Box2D
        {
            get
            {
                if (Children.Count == 0) return new CADdy2DBoxClass();
                return BoxOf(Children.Select(c => c.Box2D).SelectMany(b => new[] { new[] { b.dLowX, b.dLowY }, new[] { b.dHighX, b.dHighY } }));
            }
        }
    }

    public class CADdyOp2DDraftClass : CADdyOpParentClass, ICADdyOp2DDraft
    {
        public override string ClassName { get { return "XOp2DDraft"; } }
        public override string Describe() { return ""; }
    }

    public class CADdyOp2DSketchboardClass : CADdyOpParentClass, ICADdyOp2DSketchboard
    {
        public double Scale { get; set; }
        public override string ClassName { get { return "XOpSkB2Draft"; } }
        public override string Describe() { return "scale " + CADdy2DBoxClass.Format(Scale); }
    }

    public class CADdyOp2DGroupClass : CADdyOpParentClass, ICADdyOp2DGroup
    {
        public string Name { get; set; }
        public override string ClassName { get { return "XOpGroup"; } }
        public override string Describe() { return "\"" + Name + "\" " + Box2D; }
    }

    public class CADdyOp2DStraSegClass : CADdyOpObjectClass, ICADdyOp2DStraSeg
    {
        CADdy2DPosition _start, _end;
        public CADdy2DPosition PositionStart { get { return Copy(_start); } set { _start = Copy(value); } }
        public CADdy2DPosition PositionEnd { get { return Copy(_end); } set { _end = Copy(value); } }
        public override string ClassName { get { return "XOpStraSeg2"; } }
        public override void Modify(CADdy2DTransform t) { _start.Transform(t); _end.Transform(t); }
        public override CADdy2DBox Box2D
        {
            get { return BoxOf(new[] { new[] { _start.X, _start.Y }, new[] { _end.X, _end.Y } }); }
        }
        protected override void CopyParts() { _start = Copy(_start); _end = Copy(_end); }
        public override string Describe() { return "(" + _start + ")-(" + _end + ")"; }
    }

    /// <summary>
    /// A text is Width per character wide and Height high, placed at Position by its justification
    /// flags (left and bottom unless set).
    /// </summary>
    public class CADdyOp2DTextClass : CADdyOpObjectClass, ICADdyOp2DText
    {
        CADdy2DPosition _position;
        CADdyOpTextStyleClass _style;
        public string Text { get; set; }
        public double Angle { get; set; }
        public CADdyOpFont Font { get; set; }
        public CADdyOpTextStyle TextStyle { get { return _style.Clone(); } set { _style = ((CADdyOpTextStyleClass)value).Clone(); } }
        public CADdy2DPosition Position { get { return Copy(_position); } set { _position = Copy(value); } }
        public override string ClassName { get { return "XOpText2"; } }
        public override void Modify(CADdy2DTransform t)
        {
            CADdy2DVector dir = new CADdy2DVectorClass(Math.Cos(Angle * Math.PI / 180), Math.Sin(Angle * Math.PI / 180));
            dir.Transform(t);
            Angle = dir.Angle.Grad;
            _position.Transform(t);
        }
        public override CADdy2DBox Box2D
        {
            get
            {
                double w = Text.Length * _style.Width, h = _style.Height;
                double x0 = _style.JustifyCenter != 0 ? -w / 2 : _style.JustifyRight != 0 ? -w : 0;
                double y0 = _style.BaseCenter != 0 ? -h / 2 : _style.BaseTop != 0 ? -h : 0;
                double rad = Angle * Math.PI / 180, cos = Math.Cos(rad), sin = Math.Sin(rad);
                return BoxOf(new[] { new[] { x0, y0 }, new[] { x0 + w, y0 }, new[] { x0, y0 + h }, new[] { x0 + w, y0 + h } }
                    .Select(p => new[] { _position.X + cos * p[0] - sin * p[1], _position.Y + sin * p[0] + cos * p[1] }));
            }
        }
        protected override void CopyParts() { _position = Copy(_position); _style = _style.Clone(); }
        public override string Describe()
        {
            string just = (_style.JustifyCenter != 0 ? "center" : _style.JustifyRight != 0 ? "right" : "left")
                + "/" + (_style.BaseCenter != 0 ? "middle" : _style.BaseTop != 0 ? "top" : "bottom");
            return "\"" + Text + "\" at (" + _position + ") " + just + " angle " + CADdy2DBoxClass.Format(Angle) + " height " + CADdy2DBoxClass.Format(_style.Height);
        }
    }

    /// <summary>The untransformed symbol is the square (0,0) to (10,10) with its reference point at (0,0).</summary>
    public class CADdyOp2DSymbolClass : CADdyOpObjectClass, CADdyOp2DSymbol
    {
        CADdy2DTransformClass _transformation = new CADdy2DTransformClass();
        public string Path { get; set; }
        public string Name { get; set; }
        public CADdy2DTransform Transformation
        {
            get { CADdy2DTransformClass t = new CADdy2DTransformClass(); t.Assign(_transformation); return t; }
            set { _transformation = new CADdy2DTransformClass(); _transformation.Assign(value); }
        }
        public void GetTransformedReferencePoints(out CADdy2DPosition ref1, out CADdy2DPosition ref2, out CADdy2DPosition ref3)
        {
            ref1 = Transformed(0, 0);
            ref2 = Transformed(0, 0);
            ref3 = Transformed(0, 0);
        }
        CADdy2DPosition Transformed(double x, double y)
        {
            CADdy2DPosition p = new CADdy2DPositionClass(x, y);
            p.Transform(_transformation);
            return p;
        }
        public override string ClassName { get { return "XOpSymbol"; } }
        public override void Modify(CADdy2DTransform t) { _transformation.AppTransformation(t); }
        public override CADdy2DBox Box2D
        {
            get { return BoxOf(new[] { Transformed(0, 0), Transformed(10, 0), Transformed(0, 10), Transformed(10, 10) }.Select(p => new[] { p.X, p.Y })); }
        }
        protected override void CopyParts() { Transformation = Transformation; }
        public override string Describe() { return Path + " " + Name + " " + Box2D; }
    }

    public class CADdyOpTextStyleClass : CADdyOpTextStyle
    {
        public double Height { get; set; }
        public double Width { get; set; }
        public double Distance { get; set; }
        public double LineDistance { get; set; }
        public int JustifyLeft { get; set; }
        public int JustifyCenter { get; set; }
        public int JustifyRight { get; set; }
        public int BaseBottom { get; set; }
        public int BaseCenter { get; set; }
        public int BaseTop { get; set; }
        public CADdyOpTextStyleClass Clone() { return (CADdyOpTextStyleClass)MemberwiseClone(); }
    }

    public class CADdyOpFontClass : CADdyOpFont
    {
        public string Name { get; set; }
    }
}
