namespace CADdyAddIn
{
	#region CADdyClass
	/// <summary>
	/// Holds shared references to CADdy's COM managers and the model's tolerances; InitGlobals must
	/// run before any member is used, and DisposeGlobals clears the manager references.
	/// </summary>
	internal class CADdy
	{
		#region CADdyGlobals
        /// <summary>
        /// The root COM interface for accessing CADdy.
        /// </summary>
        internal static CADDYLib.ICADdy TheCADdy = null;
        /// <summary>
        /// The data type manager COM interface.
        /// </summary>
		internal static CADDYDATATYPESLib.ICADdyDataTypesManager DataTypesManager = null;
		/// <summary>
		/// The according manager COM interface.
		/// </summary>
		internal static CADDYMODELLib.ICADdyModelManager ModelManager = null;
        /// <summary>
        /// The according manager COM interface.
        /// </summary>
        internal static CADDYMODELLib.ICADdy2DFactory Factory2D = null;
		/// <summary>
		/// The according manager COM interface.
		/// </summary>
		internal static CADDYMODELLib.ICADdy3DFactory Factory3D = null;
        /// <summary>
        /// The according manager COM interface.
        /// </summary>
		internal static CADDYFRAMELib.ICADdyFrameManager FrameManager = null;
        /// <summary>
        /// The according manager COM interface.
        /// </summary>
		internal static CADDYFRAMELib.ICADdyTargetManager TargetManager = null;
        /// <summary>
        /// The according manager COM interface.
        /// </summary>
		internal static CADDYFRAMELib.ICADdyUndoRedoManager UndoRedoManager = null;
		/// <summary>
		/// The according manager COM interface.
		/// </summary>
		internal static CADDYPARTSLib.ICADdyPartManager PartsManager = null;
		/// <summary>
		/// The according manager COM interface.
		/// </summary>
		internal static CADDYDIMENSIONLib.ICADdyDimensionManager DimensionManager = null;
		/// <summary>
		/// The according manager COM interface.
		/// </summary>
		internal static CADDYUILib.ICADdyUIManager UIManager = null;
        /// <summary>
        /// The according manager COM interface.
        /// </summary>
		internal static CADDYFRAMELib.ICADdyGraficRefreshManager GraficRefreshManager = null;
        /// <summary>
        /// The according manager COM interface.
        /// </summary>
        internal static CADDYACISLib.ICADdyAcisManager AcisManager = null;
		/// <summary>
		/// The global minimum distance for comparing points.
		/// This value is the global distance resolution of the model.
		/// </summary>
        private static double _theMinDist;
        /// <summary>
        /// The global minimum angle for comparing angles.
        /// This value is the global angle resolution of the model.
        /// </summary>
        private static double _theMinAngle;
        /// <summary>
        /// USE THIS for formatting floats and doubles by ToString() with a "." decimal separator.
        /// </summary>
        private static System.Globalization.CultureInfo _theCultureInfoENUS = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
        /// <summary>
        /// Gives a fixed "." decimal separator for number text, whatever the user's regional
        /// settings are.
        /// </summary>
        internal static System.Globalization.CultureInfo CultureInfoENUS
        {
            get { return _theCultureInfoENUS; }
        }

        /// <summary>
        /// The distance below which two points count as equal, taken from the model's global
        /// resolution.
        /// </summary>
        internal static double MinDist
		{
			get { return _theMinDist; }
		}
        /// <summary>
        /// The angle below which two angles count as equal, taken from the model's global
        /// resolution.
        /// </summary>
        internal static double MinAngle
        {
            get { return _theMinAngle; }
        }
		#endregion

        #region CADdy Helper
		/// <summary>
		/// Fills every shared reference from the root interface passed in when the add-in starts.
		/// </summary>
		internal static void InitGlobals(CADDYLib.ICADdy theCADdy)
		{
			TheCADdy = theCADdy;
			// The data types, parts and dimension managers are looked up by their registered name,
			// not through a typed property.
			DataTypesManager = (CADDYDATATYPESLib.ICADdyDataTypesManager)TheCADdy.get_Manager("CADdyDataTypes.CADdyDataTypesManager");
			ModelManager = (CADDYMODELLib.ICADdyModelManager)TheCADdy.ModelManager;
            // Factory2D and Factory3D come from ModelManager, so ModelManager must be assigned
            // first.
            Factory2D = ModelManager.Factory2D;
            Factory3D = ModelManager.Factory3D;
			FrameManager = (CADDYFRAMELib.ICADdyFrameManager)TheCADdy.FrameManager;
			// TargetManager, UndoRedoManager and GraficRefreshManager come from FrameManager, so
			// it must be assigned first.
			TargetManager = FrameManager.TargetManager;
			UndoRedoManager = FrameManager.UndoRedoManager;
			GraficRefreshManager = FrameManager.GraficRefreshManager;
					
			PartsManager = (CADDYPARTSLib.ICADdyPartManager)TheCADdy.get_Manager("CADdy.CADdyPartManager");
			DimensionManager = (CADDYDIMENSIONLib.ICADdyDimensionManager)TheCADdy.get_Manager("CADdy.CADdyDimensionManager");
			UIManager = (CADDYUILib.ICADdyUIManager)TheCADdy.UIManager;

			// The resolution is read once here; later changes to the model's global resolution are
			// not reflected until InitGlobals runs again.
			_theMinDist = ((CADDYDATATYPESLib.ICADdyResolution)ModelManager.GlobalResolution).ResolutionDistance;
			_theMinAngle = ((CADDYDATATYPESLib.ICADdyResolution)ModelManager.GlobalResolution).ResolutionAngle;
		}

        /// <summary>
        /// Drops the shared COM references when the add-in stops; afterwards every manager field is
        /// null until InitGlobals runs again.
        /// </summary>
        internal static void DisposeGlobals()
		{
			TheCADdy = null;
			DataTypesManager = null;
			ModelManager = null;
            Factory2D = null;
            Factory3D = null;
			FrameManager = null;
			TargetManager = null;
			UndoRedoManager = null;
			GraficRefreshManager = null;
			
			PartsManager = null;
			DimensionManager = null;
			UIManager = null;
			AcisManager = null;
		}
		#endregion 
	}
	#endregion

}
