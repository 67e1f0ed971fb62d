/*
 * Base for CADdy add-in actions: it implements the action event sink so subclasses override only
 * the events they handle. The constructor passes this object to the frame manager's CreateAction.
 * Every default handler returns 0.
 */
namespace CADdyAddIn 
{ 
  using System.Windows.Forms; 
  using CADDYLib; 
  using CADDYFRAMELib; 
  using CADDYMODELLib; 
  using CADDYUILib; 

  internal class ActionBase : ICADdyActionEventSink 
  { 
    /// <summary>
    /// Return codes a handler can give back to the host; 0 is the continue value the defaults use.
    /// </summary>
    public const int ACTIONEVENT_CONTINUE = 0; 
    public const int ACTIONEVENT_STOP = 1; 
    public const int ACTIONEVENT_REPEAT = 2; 

    /// <summary>
    /// Stays null when the constructor gets a zero command, and is cleared again by ActionDestroy.
    /// </summary>
    ICADdyAction _Action; 

    protected ActionBase(int lCmd, int lData) 
    { 
      // A zero command skips action creation, so no host action is created for this object.
      if (lCmd != 0) 
        _Action = CADdy.FrameManager.CreateAction(lCmd, lData, this); 
    } 

    public virtual int ActionDestroy() 
    { 
      // Dropping the reference ends this object's hold on the host action.
      _Action = null; 
      return 0; 
    } 

    /// <summary>
    /// Each default handler returns 0 (ACTIONEVENT_CONTINUE) and does nothing else.
    /// </summary>
    public virtual int ActionBreak(ICADdyBreakEvent sICADdyBreakEvent) 
    { 
      return 0; 
    } 

    public virtual int ActionCommand(ICADdyCommandEvent sICADdyCommandEvent) 
    { 
      return 0; 
    } 

    public virtual int ActionDynamic2D(ICADdyDynamic2DEvent sICADdyDynamic2DEvent) 
    { 
      return 0; 
    } 

    public virtual int ActionDynamic3D(ICADdyDynamic3DEvent sICADdyDynamic3DEvent) 
    { 
      return 0; 
    } 

    public virtual int ActionGeneric(ICADdyGenericEvent sICADdyGenericEvent) 
    { 
      return 0; 
    } 

    public virtual int ActionPoint2D(ICADdyPoint2DEvent sICADdyPoint2DEvent) 
    { 
      return 0; 
    } 

    public virtual int ActionPoint3D(ICADdyPoint3DEvent sICADdyPoint3DEvent) 
    { 
      return 0; 
    } 

    public virtual int ActionSelection(ICADdySelectionEvent sICADdySelectionEvent) 
    { 
      return 0; 
    } 

    public virtual int ActionValue(ICADdyValueEvent sICADdyValueEvent) 
    { 
      return 0; 
    } 

    public virtual int ActionSketchBoardChange(ICADdySketchBoardChangeEvent sICADdySketchBoardChangeEvent) 
    { 
      return 0; 
    } 

    public virtual int ActionCondition2D(ICADdyCondition2DEvent sICADdyCondition2DEvent) 
    { 
      return 0; 
    } 
  } 
} 
