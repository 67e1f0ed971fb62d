/*
 * Checks 2D symbols against the placement and exclusion areas of PlaceSymbolsArea and leaves the
 * offenders as the global selection. The parameterless constructor registers the user messages
 * under their keys. The command constructor either checks every symbol of the target sketchboard
 * at once, or sets up a prompt, area highlighting and a symbol-only selection filter so that
 * ActionSelection checks what the user picks. Both paths go through
 * CollectCollisionsInGlobalSelection, then CollectCollisions. ActionBreak and ActionDestroy undo
 * the prompt and filter.
 */
using System;

using CADDYDATATYPESLib;
using CADDYFRAMELib;
using CADDYMODELLib;

using CADDYUILib;

namespace CADdyAddIn
{
  internal partial class ActCheckArea : ActionBase
  {
    private enum State { SELECT_SYMBOLS=0 };

    /// <summary>
    /// Set only by SetSelectionFilter; null means no filter is active.
    /// </summary>
    private ICADdySelectionFilter _selectionFilter = null;

    public ActCheckArea() : base(0,0)
    {
      MessagePoolBase.ThePool.AddMessage("ActCheckArea.Warning.defineAreaFirst", "Bitte definieren Sie zuerst die Aufstell- und Ausschlussflächen.");
      MessagePoolBase.ThePool.AddMessage("ActCheckArea.Prompt.selectSymbols", "Bitte selektieren Sie die zu prüfenden Symbole.");
      MessagePoolBase.ThePool.AddMessage("ActCheckArea.Warning.foundCollisions", "Diese Symbole verletzen die Aufstell- bzw. Ausschlussflächen.");
      MessagePoolBase.ThePool.AddMessage("ActCheckArea.Information.noCollisions", "Keine Symbole gefunden, die die Aufstell- bzw. Ausschlussflächen verletzen.");
    }

    public ActCheckArea(int cmd, int data, bool all)
      : base(cmd,data)
    {
      string msg;

      // With no areas defined, nothing can be checked, so the user is warned and a frame command
      // is sent instead.
      if (!PlaceSymbolsArea.IsEmpty)
      {
        // The immediate whole-model check runs only when all is requested and nothing is
        // preselected; otherwise the action waits for ActionSelection.
        if (all && CADdy.FrameManager.GlobalSelectionList.Count == 0)
        {
          CADdyOpObjectList list = CADdy.ModelManager.CreateOpObjectList();
          ModelScanner.CollectAllSymbols(list);
          // If there is no target sketchboard, CollectAllSymbols adds nothing, so the count is 0
          // and the no-collisions message is shown.
          if (CollectCollisionsInGlobalSelection(list) > 0)
          {
            msg = MessagePoolBase.ThePool.GetMessage("ActCheckArea.Warning.foundCollisions");
            CADdy.UIManager.Warning(msg);
          }
          else
          {
            msg = MessagePoolBase.ThePool.GetMessage("ActCheckArea.Information.noCollisions");
            CADdy.UIManager.Information(msg);
          }
          CADdy.FrameManager.SendCommand(".val.break");
          return;
        }

        CADdy.FrameManager.Prompt.Reset();
        CADdy.FrameManager.Prompt.Push(MessagePoolBase.ThePool.GetMessage("ActCheckArea.Prompt.selectSymbols"));
        PlaceSymbolsArea.SetHighlightMode(PlaceSymbolsArea.HighlightMode.HIGHLIGHT_COMBINED);
        PlaceSymbolsArea.HighlightArea(true);

        // Restricts picking to objects of the XOpSymbol class, so the casts in CollectCollisions
        // meet symbols.
        SetSelectionFilter();
      } else {
        msg = MessagePoolBase.ThePool.GetMessage("ActCheckArea.Warning.defineAreaFirst");
        CADdy.UIManager.Warning(msg);

        CADdy.FrameManager.SendCommand("Event2D.ExcludeArea");
      }
    }

    private void SetSelectionFilter()
    {
      CADdyClassList cl = CADdy.ModelManager.CreateClassList();
      cl.Add(CADdy.ModelManager.FindClassByName("XOpSymbol"));
      _selectionFilter = CADdy.FrameManager.UseSelectionFilterWithTypes(CADDYFRAMELib.tagFLTSELECTIONFLAG.fltSelectionFlagMakeModel,
        CADDYFRAMELib.tagFLTSELECTIONFLAG2.fltSelectionFlag2None, cl);
    }

    private void RemoveSelectionFilter()
    {
      if (_selectionFilter != null)
      {
        _selectionFilter = null;
        // Forces a collection and waits for finalizers so the dropped filter reference is
        // finalized now rather than at some later collection.
        GC.Collect();
        GC.WaitForPendingFinalizers();
      }
    }

    public override int ActionDestroy()
    {
      CADdy.FrameManager.Prompt.Reset();
      RemoveSelectionFilter();
      // Unlike ActionBreak, this also switches the area highlighting off.
      PlaceSymbolsArea.SetHighlightMode(PlaceSymbolsArea.HighlightMode.HIGHLIGHT_COMBINED);
      PlaceSymbolsArea.HighlightArea(false);
      return base.ActionDestroy();
    }

    public override int ActionBreak(ICADdyBreakEvent breakEvent)
    {
      System.Console.WriteLine("ActionBreak");
      CADdy.FrameManager.Prompt.Reset();
      RemoveSelectionFilter();
      return 0;
    }

    public override int ActionSelection(ICADdySelectionEvent selectionEvent)
    {
      System.Console.WriteLine("ActionSelection");
      string msg;
      // An empty pick is ignored and the current global selection is left untouched.
      if (selectionEvent.SelectionList.Count > 0)
      {
        if (CollectCollisionsInGlobalSelection(selectionEvent.SelectionList) > 0)
        {
          msg = MessagePoolBase.ThePool.GetMessage("ActCheckArea.Warning.foundCollisions");
          CADdy.UIManager.Warning(msg);
        }
        else
        {
          msg = MessagePoolBase.ThePool.GetMessage("ActCheckArea.Information.noCollisions");
          CADdy.UIManager.Information(msg);
        }
      }
      return 0;
    }

    private int CollectCollisionsInGlobalSelection(CADdyOpObjectList input)
    {
      CADdyOpObjectList colliding = CollectCollisions(input);
      // The global selection is replaced, not extended; with no collisions it ends up empty.
      CADdy.FrameManager.GlobalSelectionList.Clear();
      foreach (CADdyOpObject o in colliding)
      {
        CADdy.FrameManager.GlobalSelectionList.Add(o);
      }
      return colliding.Count;
    }

    private CADdyOpObjectList CollectCollisions(CADdyOpObjectList input)
    {
      // UseArea is forced on for the check and its previous value is restored afterwards, so
      // callers see it unchanged.
      bool tmp = PlaceSymbolsArea.UseArea;
      PlaceSymbolsArea.UseArea = true;
      CADdyOpObjectList colliding = CADdy.ModelManager.CreateOpObjectList();
      foreach (ICADdyObject selected in input)
      {
        ICADdyOp2DSymbol symbol = (ICADdyOp2DSymbol)selected;
        ICADdyOp2DElement op = (ICADdyOp2DElement)symbol;
        // A symbol counts as colliding when it is not inside the area, e.g. 5 input symbols with 2
        // outside give a list of 2.
        if (!PlaceSymbolsArea.IsInsideArea(op))
          colliding.Add((ICADdyOpObject)op);
      }
      PlaceSymbolsArea.UseArea = tmp;
      return colliding;
    }

    private partial class ModelScanner
    {
      private ICADdyParent _parent = null;
      private CADdyOpObjectList _list = null;

      internal static void CollectAllSymbols(CADdyOpObjectList output)
      {
        ICADdyOp2DSketchboard board = CADdy.TargetManager.TargetOp2DSketchboard;
        if (board == null)
          return;
        ICADdyParent parent = (ICADdyParent)board;
        ModelScanner scanner = new ModelScanner(parent, output);
        scanner.DoScan();
      }

      internal ModelScanner(ICADdyParent parent, CADdyOpObjectList output)
      {
        _parent = parent;
        _list = output;
      }

      private void DoCollect(ICADdyChild child)
      {
        // Every child handed in is added as is, without a type check.
        CADdyOpObject cd = (CADdyOpObject)child;
        _list.Add(cd);
      }
    }
  }
}
