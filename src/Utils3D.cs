/*
 * Loads, rotates and places 3D CADdy objects: solids come from SAT files and scene items from
 * files, and each transformation is applied through a single Modify call between
 * StartGraficRefresh and StopGraficRefresh.
 */
using CADDYACISLib;
using CADDYDATATYPESLib;
using CADDYMODELLib;

namespace CADdyAddIn
{
    class Utils3D
    {
        /// <summary>
        /// Rotates the solid by a fixed 5° about Z on each call, so repeated calls add up the turn.
        /// </summary>
        internal static void rotateSolid(ICADdyOp3DSolid solid)
        {
            ICADdyOp3DElement element = (ICADdyOp3DElement)solid;
            CADdy3DTransform trafo = CADdy.DataTypesManager.Create3DTransform();
            CADdyAngleRel rot = CADdy.DataTypesManager.CreateAngleRel(5);
            trafo.AppRotationZ(rot);

            CADdy.GraficRefreshManager.StartGraficRefresh();
            element.Modify(trafo);
            CADdy.GraficRefreshManager.StopGraficRefresh();
        }

        internal static ICADdyOp3DSolid createSolidFromSAT(string SATFile)
        {
            CADdyFileName file = new CADdyFileNameClass();
            file.FullName = SATFile;
            ICADdyAcisEntityList list = CADdy.AcisManager.ReadSAT(file);
            if (list == null) return null;

            ICADdyOp3DSolid solid = null;

            // The list is indexed from 1 to Count; each entity goes into a new solid and the last
            // one made is returned, so an empty list returns null.
            for (int i = 1; i <= list.Count; i++)
            {
                CADdyAcisEntity entity = list[i];
                solid = CADdy.Factory3D.CreateOp3DSolid();
                solid.Body = entity;
            }

            return solid;
        }
        
        internal static ICADdyOp3DSceneItem createSceneItemFromFile(string OSBFile)
        {            
            ICADdyOp3DSceneItem sceneItem = CADdy.Factory3D.CreateOp3DSceneItem(OSBFile);
            
            CADdy3DTransform trafo = sceneItem.Transformation;

            return sceneItem;
        }
        /// <summary>
        /// Starts from the inverse of the item's current transformation, appends a 45° turn about X
        /// and then a translation to pos, and applies that combined transform in one Modify.
        /// </summary>
        internal static void place(ICADdyOp3DSceneItem sceneItem, ICADdy3DPosition pos)
        {
            CADdy3DTransform trafo = sceneItem.Transformation;
            trafo.Invert();
            ICADdyOp3DElement element = (ICADdyOp3DElement)sceneItem;
            CADdyAngleRel rot = CADdy.DataTypesManager.CreateAngleRel(45);
            
            trafo.AppRotationX(rot);

            trafo.AppTranslation(pos.ConvertTo3DVector());
            
            CADdy.GraficRefreshManager.StartGraficRefresh();
            element.Modify(trafo);
            CADdy.GraficRefreshManager.StopGraficRefresh();
        }
    }
}
