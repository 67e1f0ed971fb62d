/*
 * Builds and edits groups of 2D CADdy geometry: a four-line box, an annular sector of two
 * concentric arcs, and a flake of two equal arcs with the second shifted along their bisector,
 * each closed by two joining lines. Each Create method adds its children in a fixed order. The
 * matching Update method walks that order with First and Next and casts each child by its
 * position, so a group passed to an Update method must have been built by its Create counterpart.
 * The remaining helpers walk a parent's children recursively to delete them, collect them by class
 * name or transform them.
 */
using CADDYDATATYPESLib;
using CADDYMODELLib;
using System;
using System.Linq;

namespace CADdyAddIn
{
    class Utils2D
    {               
        /// <summary>
        /// Thin wrapper over the 2D factory that runs a segment from pos1 to pos2; every straight
        /// edge below is made through it.
        /// </summary>
        internal static ICADdyOp2DStraSeg CreateLine(CADdy2DPosition pos1, CADdy2DPosition pos2)
        {
            return CADdy.Factory2D.CreateOp2DStraSeg(pos1, pos2);
        }
        /// <summary>
        /// Corners are joined in the order given, 1-2, 2-3, 3-4 and back 4-1, so corners passed out
        /// of turn give crossing edges instead of a box; the four lines are added in that same
        /// order, which UpdateBox depends on.
        /// </summary>
        internal static ICADdyOp2DGroup CreateBox(Position2D pos1, Position2D pos2, Position2D pos3, Position2D pos4)
        {
            ICADdyOp2DGroup group = CADdy.Factory2D.CreateOp2DGroup("Box");
            ICADdyChild line12 = (ICADdyChild)CreateLine(pos1.sCADdy2DPosition(), pos2.sCADdy2DPosition());
            ICADdyChild line23 = (ICADdyChild)CreateLine(pos2.sCADdy2DPosition(), pos3.sCADdy2DPosition());
            ICADdyChild line34 = (ICADdyChild)CreateLine(pos3.sCADdy2DPosition(), pos4.sCADdy2DPosition());
            ICADdyChild line41 = (ICADdyChild)CreateLine(pos4.sCADdy2DPosition(), pos1.sCADdy2DPosition());
            ICADdyParent parentGroup = (ICADdyParent)group;
            parentGroup.Add(line12);
            parentGroup.Add(line23);
            parentGroup.Add(line34);
            parentGroup.Add(line41);                        
            return group;
        }
        /// <summary>
        /// Reads the children by position: First is the 1-2 edge and each Next is the following
        /// edge, so the group must come from CreateBox with nothing inserted before its lines;
        /// every endpoint is then rewritten from the new corners, which keeps the outline closed.
        /// </summary>
        internal static void UpdateBox(ICADdyOp2DGroup group, Position2D pos1, Position2D pos2, Position2D pos3, Position2D pos4)
        {
            ICADdyParent parentGroup = (ICADdyParent)group;
            ICADdyChild line12 = parentGroup.First;
            ICADdyChild line23 = line12.Next;
            ICADdyChild line34 = line23.Next;
            ICADdyChild line41 = line34.Next;            
            
            ICADdyOp2DStraSeg straSegline12 = (ICADdyOp2DStraSeg)line12;
            ICADdyOp2DStraSeg straSegline23 = (ICADdyOp2DStraSeg)line23;
            ICADdyOp2DStraSeg straSegline34 = (ICADdyOp2DStraSeg)line34;
            ICADdyOp2DStraSeg straSegline41 = (ICADdyOp2DStraSeg)line41;
            
            straSegline12.PositionStart = pos1.sCADdy2DPosition();
            straSegline12.PositionEnd = pos2.sCADdy2DPosition();
            
            straSegline23.PositionStart = pos2.sCADdy2DPosition();
            straSegline23.PositionEnd = pos3.sCADdy2DPosition();
            
            straSegline34.PositionStart = pos3.sCADdy2DPosition();
            straSegline34.PositionEnd = pos4.sCADdy2DPosition();
            
            straSegline41.PositionStart = pos4.sCADdy2DPosition();
            straSegline41.PositionEnd = pos1.sCADdy2DPosition();            
        }
        /// <summary>
        /// Wraps the plain center and angles into CADdy data types; grad is the start angle and
        /// gradRel the sweep, in the degree units that the arc-length overload converts into.
        /// </summary>
        private static ICADdyOp2DCirSeg CreateCircle(Position2D center, double radius, double grad, double gradRel)
        {
            CADdy2DPosition center_ = CADdy.DataTypesManager.Create2DPosition(center.X, center.Y);
            CADdyAngle grad_ = CADdy.DataTypesManager.CreateAngle(grad);
            CADdyAngleRel gradRel_ = CADdy.DataTypesManager.CreateAngleRel(gradRel);
            return CADdy.Factory2D.CreateOp2DCirSeg(center_, radius, grad_, gradRel_); 
        }
        /// <summary>
        /// The inner arc has radius and the outer arc radius + lengthY, and both share start angle
        /// and sweep, so the lines joining their start points and their end points are radial and
        /// close an annular sector; children go in as inner arc, outer arc, start line, end line.
        /// </summary>
        internal static ICADdyOp2DGroup CreateSector(Position2D center, double radius, double grad, double gradRel, double lengthY)
        {
            ICADdyChild arc1 = (ICADdyChild)CreateCircle(center, radius, grad, gradRel);
            ICADdyChild arc2 = (ICADdyChild)CreateCircle(center, radius + lengthY, grad, gradRel);
            ICADdyOpCurve arc1_ = (ICADdyOpCurve)arc1;
            ICADdyOpCurve arc2_ = (ICADdyOpCurve)arc2;
            // The lines are taken from the arcs' own endpoints rather than computed separately, so
            // they meet the arcs exactly.
            ICADdyChild line1 = (ICADdyChild)CreateLine(arc1_.PositionStart, arc2_.PositionStart);
            ICADdyChild line2 = (ICADdyChild)CreateLine(arc1_.PositionEnd, arc2_.PositionEnd);
            ICADdyOp2DGroup group = CADdy.Factory2D.CreateOp2DGroup("Sector");
            ICADdyParent parentGroup = (ICADdyParent)group;
            parentGroup.Add(arc1);
            parentGroup.Add(arc2);
            parentGroup.Add(line1);
            parentGroup.Add(line2);
            return group;
        }
        /// <summary>
        /// The arcs are set first because the two lines are then read from the arcs' updated
        /// endpoints; swapping that order would leave the lines on the old shape.
        /// </summary>
        internal static void UpdateSector(ICADdyOp2DGroup group, Position2D center, double radius, double grad, double gradRel, double lengthY) 
        {
            CADdy2DPosition center_ = CADdy.DataTypesManager.Create2DPosition(center.X, center.Y);
            CADdyAngle grad_ = CADdy.DataTypesManager.CreateAngle(grad);
            CADdyAngleRel gradRel_ = CADdy.DataTypesManager.CreateAngleRel(gradRel);

            ICADdyParent parentGroup = (ICADdyParent)group;
            ICADdyChild arc1 = parentGroup.First;
            ICADdyChild arc2 = arc1.Next;
            ICADdyChild line1 = arc2.Next;
            ICADdyChild line2 = line1.Next;

            ICADdyOp2DCirSeg circSegarc1 = (ICADdyOp2DCirSeg)arc1;
            ICADdyOp2DCirSeg circSegarc2 = (ICADdyOp2DCirSeg)arc2;
            ICADdyOp2DStraSeg straSegLine1 = (ICADdyOp2DStraSeg)line1;
            ICADdyOp2DStraSeg straSegLine2 = (ICADdyOp2DStraSeg)line2;

            circSegarc1.PositionCenter = center.sCADdy2DPosition();
            // Radii are raised to at least CADdy.MinDist, so a zero or negative radius, or radius
            // + lengthY sum, still gives an arc of that minimum radius.
            circSegarc1.Radius = Math.Max(CADdy.MinDist, radius);
            circSegarc1.AngleStart = grad_;
            circSegarc1.AngleWidth = gradRel_;
            
            circSegarc2.PositionCenter = center.sCADdy2DPosition();
            circSegarc2.Radius = Math.Max(CADdy.MinDist, radius + lengthY);
            circSegarc2.AngleStart = grad_;
            circSegarc2.AngleWidth = gradRel_;

            ICADdyOpCurve arc1_ = (ICADdyOpCurve)circSegarc1;
            ICADdyOpCurve arc2_ = (ICADdyOpCurve)circSegarc2;

            straSegLine1.PositionStart = (CADdy2DPosition)arc1_.PositionStart;
            straSegLine1.PositionEnd = (CADdy2DPosition)arc2_.PositionStart;

            straSegLine2.PositionStart = (CADdy2DPosition)arc1_.PositionEnd;
            straSegLine2.PositionEnd = (CADdy2DPosition)arc2_.PositionEnd;
        }
        /// <summary>
        /// Both arcs share radius and angles; the second is shifted by lengthY along the bisector
        /// angle grad + gradRel/2, so the shape is one arc translated and joined at its ends.
        /// Example: grad 0, gradRel 90 and lengthY 10 give a 45° shift of about (7.07, 7.07).
        /// </summary>
        internal static ICADdyOp2DGroup CreateFlake(Position2D center, double radius, double grad, double gradRel, double lengthY)
        {
            ICADdyChild arc3 = (ICADdyChild)CreateCircle(center, radius, grad, gradRel);
            CADdy2DVector vecy_ = CADdy.DataTypesManager.Create2DVector(0, 0);
            CADdyAngle grad_ = CADdy.DataTypesManager.CreateAngle(grad + 0.5 * gradRel);
            vecy_.SetPolar(grad_, lengthY);
            // This changes center itself, so arc4 below is built around the shifted point.
            center.X += vecy_.X;
            center.Y += vecy_.Y;
            ICADdyChild arc4 = (ICADdyChild)CreateCircle(center, radius, grad, gradRel);
            ICADdyOpCurve arc3_ = (ICADdyOpCurve)arc3;
            ICADdyOpCurve arc4_ = (ICADdyOpCurve)arc4;
            ICADdyChild line3 = (ICADdyChild)CreateLine(arc3_.PositionStart, arc4_.PositionStart);
            ICADdyChild line4 = (ICADdyChild)CreateLine(arc3_.PositionEnd, arc4_.PositionEnd);
            ICADdyOp2DGroup group = CADdy.Factory2D.CreateOp2DGroup("Sector");
            ICADdyParent parentGroup = (ICADdyParent)group;
            parentGroup.Add(arc3);
            parentGroup.Add(arc4);
            parentGroup.Add(line3);
            parentGroup.Add(line4);
            return group;
        }
        /// <summary>
        /// Walks the children in CreateFlake's order, resets the first arc, recomputes the same
        /// bisector shift for the second arc's center, and only then rewrites the lines from the
        /// new arc endpoints.
        /// </summary>
        internal static void UpdateFlake(ICADdyOp2DGroup group, Position2D center, double radius, double grad, double gradRel, double lengthY) 
        {
            CADdy2DPosition center_ = CADdy.DataTypesManager.Create2DPosition(center.X, center.Y);
            CADdyAngle grad_ = CADdy.DataTypesManager.CreateAngle(grad);
            CADdyAngleRel gradRel_ = CADdy.DataTypesManager.CreateAngleRel(gradRel);
            
            ICADdyParent parentGroup = (ICADdyParent)group;
            ICADdyChild arc3 = parentGroup.First;
            ICADdyChild arc4 = arc3.Next;
            ICADdyChild line3 = arc4.Next;
            ICADdyChild line4 = line3.Next;

            ICADdyOp2DCirSeg circSegarc1 = (ICADdyOp2DCirSeg)arc3;
            ICADdyOp2DCirSeg circSegarc2 = (ICADdyOp2DCirSeg)arc4;
            ICADdyOp2DStraSeg straSegLine1 = (ICADdyOp2DStraSeg)line3;
            ICADdyOp2DStraSeg straSegLine2 = (ICADdyOp2DStraSeg)line4;

            circSegarc1.PositionCenter = center.sCADdy2DPosition();
            circSegarc1.Radius = Math.Max(CADdy.MinDist, radius);
            circSegarc1.AngleStart = grad_;
            circSegarc1.AngleWidth = gradRel_;
            CADdy2DVector vecy_ = CADdy.DataTypesManager.Create2DVector(0, 0);
            CADdyAngle grad3_ = CADdy.DataTypesManager.CreateAngle(grad + 0.5 * gradRel);
            vecy_.SetPolar(grad3_, lengthY);
            center.X += vecy_.X;
            center.Y += vecy_.Y;
            circSegarc2.PositionCenter = center.sCADdy2DPosition();
            circSegarc2.Radius = Math.Max(CADdy.MinDist, radius);
            circSegarc2.AngleStart = grad_;
            circSegarc2.AngleWidth = gradRel_;
            
            ICADdyOpCurve arc3_ = (ICADdyOpCurve)circSegarc1;
            ICADdyOpCurve arc4_ = (ICADdyOpCurve)circSegarc2;

            straSegLine1.PositionStart = (CADdy2DPosition)arc3_.PositionStart;
            straSegLine1.PositionEnd = (CADdy2DPosition)arc4_.PositionStart;

            straSegLine2.PositionStart = (CADdy2DPosition)arc3_.PositionEnd;
            straSegLine2.PositionEnd = (CADdy2DPosition)arc4_.PositionEnd;
        }        
        /// <summary>
        /// Turns a sweep given as arc length into degrees: gradRel = lengthX / radius × 180/π, so
        /// radius 10 and lengthX 5 give about 28.65°; radius and the length of vecX must be
        /// non-zero, since both divide.
        /// </summary>
        internal static ICADdyOp2DGroup CreateSector(double radius, Position2D pos1, Vector2D vecX, double lengthX, Vector2D vecY, double lengthY)
        {
            // The center lies radius back from pos1 along vecX, so the arc starts at pos1.
            Position2D center = new Position2D(pos1.X - vecX.X / vecX.Length * radius,
                                               pos1.Y - vecX.Y / vecX.Length * radius);
            double grad = vecX.Grad;
            double gradRel = lengthX / radius * (180.0 / Math.PI);
            
            return CreateSector(center, radius, grad, gradRel, lengthY);
        }
        /// <summary>
        /// Derives center and angles exactly as the creating overload does, so the same arguments
        /// reproduce the same sector.
        /// </summary>
        internal static void UpdateSector(ICADdyOp2DGroup group, double radius, Position2D pos1, Vector2D vecX, double lengthX, Vector2D vecY, double lengthY)
        {
            Position2D center = new Position2D(pos1.X - vecX.X / vecX.Length * radius,
                                               pos1.Y - vecX.Y / vecX.Length * radius);
            double grad = vecX.Grad;
            double gradRel = lengthX / radius * (180.0 / Math.PI);

            UpdateSector(group, center, radius, grad, gradRel, lengthY); 
        }

        /// <summary>
        /// Deletes every descendant depth first and then the parent itself.
        /// </summary>
        internal static void DeleteSubtree(ICADdyParent parent)
        {
            ICADdyChild obj;
            // The loop re-reads parent.First instead of following Next, because the current child
            // is deleted during the pass; it relies on each delete removing the child from the
            // parent so that First moves on, and it ends once the parent is empty.
            for (obj = parent.First; obj != null; obj = parent.First)
            {
                // A child that is no parent, such as a segment, is deleted on its own.
                ICADdyParent child = obj as ICADdyParent;
                if (child != null)
                    DeleteSubtree(child);
                else
                    ((ICADdyObject)obj).Delete();
            }
            ICADdyObject parent_ = (ICADdyObject)parent;
            parent_.Delete();
        }
        /// <summary>
        /// Hands each child of class className to collect, going depth first into nested
        /// sketchboards but not into other children.
        /// </summary>
        internal static void ScanSketchboards(ICADdyParent parent, string className, Action<ICADdyChild> collect)
        {
            for (ICADdyChild child = parent.First; child != null; child = child.Next)
            {
                string name = ((ICADdyObject)child).ClassInfo.Name;
                // The sketchboard test comes first, so sketchboards are always descended into and
                // never passed to collect, even when className names their class.
                if (name.Equals("XOpSkB2Draft"))
                    ScanSketchboards((ICADdyParent)child, className, collect);
                else if (name.Equals(className))
                    collect(child);
            }
        }
        /// <summary>
        /// Applies t to every non-group descendant, recursing through nested XOpGroup children; the
        /// group objects themselves are not modified, and any other child must be an
        /// ICADdyOp2DElement or the cast throws.
        /// </summary>
        internal static void ModifySubtree(ICADdyParent parent, CADdy2DTransform t)
        {
            for (ICADdyChild child = parent.First; child != null; child = child.Next)
            {
                ICADdyObject obj = (ICADdyObject)child;
                if (obj.ClassInfo.Name.Equals("XOpGroup"))
                    ModifySubtree((ICADdyParent)obj, t);
                else
                {
                    ICADdyOp2DElement element = (ICADdyOp2DElement)obj;
                    element.Modify(t);
                }
            }
        }
    }
}
