// Stand-in for the host program's type library CADDYFRAMELib (no host here): the running action
// and its events, the command queue, prompt, global selection, filters, target draft and
// sketchboard, undo steps, temporary graphics and the text options pool, all in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CADDYMODELLib;

namespace CADDYFRAMELib
{
    public interface ICADdyFrameManager
    {
        ICADdyAction CreateAction(int cmd, int data, ICADdyActionEventSink sink);
        ICADdyTargetManager TargetManager { get; }
        ICADdyUndoRedoManager UndoRedoManager { get; }
        ICADdyGraficRefreshManager GraficRefreshManager { get; }
        CADdyPrompt Prompt { get; }
        CADdyOpObjectList GlobalSelectionList { get; }
        CADdyFrameOptionsPools OptionsPools { get; }
        void SendCommand(string command);
        ICADdyPointDefFilter UsePointDefFilter(tagFLTPOINTDEFFLAG flags);
        ICADdySelectionFilter UseSelectionFilterWithTypes(tagFLTSELECTIONFLAG flags, tagFLTSELECTIONFLAG2 flags2, CADdyClassList classes);
    }
    public interface ICADdyTargetManager
    {
        ICADdyOp2DSketchboard TargetOp2DSketchboard { get; }
        ICADdyOp2DDraft TargetOp2DDraft { get; }
    }
    public interface ICADdyUndoRedoManager { void SwitchState(); }
    public interface ICADdyGraficRefreshManager
    {
        void StartGraficRefresh();
        void StopGraficRefresh();
        void AddTemporaryGrafic(ICADdyParent parent, ICADdyObject obj);
        void RemoveTemporaryGrafic(ICADdyParent parent, ICADdyObject obj);
        void InitDynamicMode(ICADdyParent parent);
        void ExitDynamicMode();
        void AbortDynamicMode();
        /// <summary>Marks obj as highlighted (on != 0) or takes the mark away.</summary>
        void HighlightObject(ICADdyObject obj, int on);
    }
    public interface ICADdyPrompt
    {
        void Push(string text);
        void Reset();
    }
    public interface CADdyPrompt : ICADdyPrompt { }
    public interface ICADdyPointDefFilter { }
    public interface ICADdySelectionFilter { }
    public enum tagFLTPOINTDEFFLAG { FLTPOINTDEF_NORMAL = 0 }
    public enum tagFLTSELECTIONFLAG { fltSelectionFlagMakeModel = 1 }
    public enum tagFLTSELECTIONFLAG2 { fltSelectionFlag2None = 0 }

    public interface ICADdyFrameOptions { string Name { get; } }
    public interface CADdyFrameOptions : ICADdyFrameOptions { }
    public interface ICADdyFrameOptionsPool
    {
        CADdyFrameOptions Current { get; }
        int Count { get; }
        CADdyFrameOptions this[int index] { get; }
        CADdyFrameOptions Find(string name);
    }
    public interface CADdyFrameOptionsPool : ICADdyFrameOptionsPool { }
    public interface ICADdyFrameOptionsPools { CADdyFrameOptionsPool Find(string name); }
    public interface CADdyFrameOptionsPools : ICADdyFrameOptionsPools { }

    public interface ICADdyAction { }
    public interface ICADdyActionEventSink
    {
        int ActionDestroy();
        int ActionBreak(ICADdyBreakEvent e);
        int ActionCommand(ICADdyCommandEvent e);
        int ActionDynamic2D(ICADdyDynamic2DEvent e);
        int ActionDynamic3D(ICADdyDynamic3DEvent e);
        int ActionGeneric(ICADdyGenericEvent e);
        int ActionPoint2D(ICADdyPoint2DEvent e);
        int ActionPoint3D(ICADdyPoint3DEvent e);
        int ActionSelection(ICADdySelectionEvent e);
        int ActionValue(ICADdyValueEvent e);
        int ActionSketchBoardChange(ICADdySketchBoardChangeEvent e);
        int ActionCondition2D(ICADdyCondition2DEvent e);
    }
    public interface ICADdyBreakEvent { }
    public interface ICADdyCommand { string FullName { get; } }
    public interface ICADdyCommandEvent
    {
        string CommandString { get; }
        ICADdyCommand Command { get; }
    }
    public interface ICADdyPoint2DEvent
    {
        double XPosition { get; }
        double YPosition { get; }
    }
    public interface ICADdyDynamic2DEvent
    {
        double XPosition { get; }
        double YPosition { get; }
    }
    public interface ICADdyValueEvent
    {
        string Name { get; }
        string Value { get; }
        int HasValue { get; }
    }
    public interface ICADdySelectionEvent { CADdyOpObjectList SelectionList { get; } }
    public interface ICADdyDynamic3DEvent { }
    public interface ICADdyGenericEvent { }
    public interface ICADdyPoint3DEvent { }
    public interface ICADdySketchBoardChangeEvent { }
    public interface ICADdyCondition2DEvent { }

    /// <summary>One class carries every kind of event the stand-in sends.</summary>
    public class CADdyEventClass : ICADdyBreakEvent, ICADdyCommandEvent, ICADdyCommand, ICADdyPoint2DEvent,
        ICADdyDynamic2DEvent, ICADdyValueEvent, ICADdySelectionEvent
    {
        public string CommandString { get; set; }
        public string FullName { get; set; }
        public ICADdyCommand Command { get { return this; } }
        public double XPosition { get; set; }
        public double YPosition { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public int HasValue { get; set; }
        public CADdyOpObjectList SelectionList { get; set; }
    }

    public class CADdyActionClass : ICADdyAction
    {
        public int Command;
        public int Data;
    }

    public class CADdySelectionFilterClass : ICADdySelectionFilter
    {
        public List<string> ClassNames;
    }

    public class CADdyPointDefFilterClass : ICADdyPointDefFilter
    {
        public tagFLTPOINTDEFFLAG Flags;
    }

    public class CADdyPromptClass : CADdyPrompt
    {
        public readonly Stack<string> Texts = new Stack<string>();
        public void Push(string text)
        {
            Texts.Push(text);
            Console.WriteLine("prompt: " + text);
        }
        public void Reset() { Texts.Clear(); }
    }

    public class CADdyFrameOptionsClass : CADdyFrameOptions
    {
        public string Name { get; set; }
        public double Height;
        public double Width;
    }

    /// <summary>The "XParaTxtStyle" pool; its items are numbered from 1.</summary>
    public class CADdyFrameOptionsPoolClass : CADdyFrameOptionsPool, CADdyFrameOptionsPools
    {
        public readonly List<CADdyFrameOptionsClass> Items = new List<CADdyFrameOptionsClass>
        {
            new CADdyFrameOptionsClass { Name = "", Height = 3.5, Width = 2.5 },
            new CADdyFrameOptionsClass { Name = "Norm 5", Height = 5, Width = 3.5 },
        };
        public CADdyFrameOptions Current { get { return Items[0]; } }
        public int Count { get { return Items.Count; } }
        public CADdyFrameOptions this[int index] { get { return Items[index - 1]; } }
        public CADdyFrameOptions Find(string name) { return Items.FirstOrDefault(o => o.Name == name); }
        CADdyFrameOptionsPool ICADdyFrameOptionsPools.Find(string name) { return name == "XParaTxtStyle" ? this : null; }
    }

    /// <summary>
    /// The frame with its target, undo, refresh managers and the command queue. A command sent
    /// while none runs (a typed line, a dialog's event) runs at once; what it sends in turn is
    /// queued and runs in order once it returns.
    /// </summary>
    public class CADdyFrameManagerClass : ICADdyFrameManager, ICADdyTargetManager, ICADdyUndoRedoManager, ICADdyGraficRefreshManager
    {
        readonly Queue<string> _commands = new Queue<string>();
        bool _draining;
        int _lastCommandId;
        WeakReference _selectionFilter = new WeakReference(null);

        /// <summary>Runs a command of the host's own; false when it is not one.</summary>
        public Func<string, bool> HostCommand;
        /// <summary>Runs an add-in command with a new command id; false when it is not the add-in's.</summary>
        public Func<string, int, int, bool> AddInCommand;

        public ICADdyActionEventSink RunningAction { get; private set; }
        public readonly CADdyOp2DDraftClass Draft = new CADdyOp2DDraftClass();
        public CADdyOp2DSketchboardClass Sketchboard { get; private set; }
        public readonly CADdyOpObjectListClass Selection = new CADdyOpObjectListClass();
        public readonly Dictionary<CADdyOpObjectClass, ICADdyParent> Temporary = new Dictionary<CADdyOpObjectClass, ICADdyParent>();
        public readonly HashSet<CADdyOpObjectClass> Highlighted = new HashSet<CADdyOpObjectClass>();
        public readonly CADdyFrameOptionsPoolClass TextOptions = new CADdyFrameOptionsPoolClass();
        public readonly CADdyPromptClass PromptTexts = new CADdyPromptClass();
        public bool DynamicMode { get; private set; }
        public int UndoSteps { get; private set; }
        public int Redraws { get; private set; }
        int _refreshDepth;

        public CADdyFrameManagerClass()
        {
            NewSketchboard(1);
        }

        public CADdyOp2DSketchboardClass NewSketchboard(double scale)
        {
            Sketchboard = new CADdyOp2DSketchboardClass { Scale = scale };
            Draft.Add(Sketchboard);
            return Sketchboard;
        }

        public ICADdyAction CreateAction(int cmd, int data, ICADdyActionEventSink sink)
        {
            RunningAction = sink;
            return new CADdyActionClass { Command = cmd, Data = data };
        }
        public ICADdyTargetManager TargetManager { get { return this; } }
        public ICADdyUndoRedoManager UndoRedoManager { get { return this; } }
        public ICADdyGraficRefreshManager GraficRefreshManager { get { return this; } }
        public CADdyPrompt Prompt { get { return PromptTexts; } }
        public CADdyOpObjectList GlobalSelectionList { get { return Selection; } }
        public CADdyFrameOptionsPools OptionsPools { get { return TextOptions; } }

        /// <summary>Points are taken as typed, so the filter changes nothing here.</summary>
        public ICADdyPointDefFilter UsePointDefFilter(tagFLTPOINTDEFFLAG flags)
        {
            return new CADdyPointDefFilterClass { Flags = flags };
        }
        /// <summary>The filter is in force until the add-in drops it and the collector finalizes it.</summary>
        public ICADdySelectionFilter UseSelectionFilterWithTypes(tagFLTSELECTIONFLAG flags, tagFLTSELECTIONFLAG2 flags2, CADdyClassList classes)
        {
            CADdySelectionFilterClass filter = new CADdySelectionFilterClass { ClassNames = ((CADdyClassListClass)classes).Names };
            _selectionFilter = new WeakReference(filter);
            return filter;
        }

        public ICADdyOp2DSketchboard TargetOp2DSketchboard { get { return Sketchboard; } }
        public ICADdyOp2DDraft TargetOp2DDraft { get { return Draft; } }
        public void SwitchState() { UndoSteps++; }

        public void StartGraficRefresh() { _refreshDepth++; }
        public void StopGraficRefresh() { if (--_refreshDepth == 0) Redraws++; }
        public void AddTemporaryGrafic(ICADdyParent parent, ICADdyObject obj) { Temporary[(CADdyOpObjectClass)obj] = parent; }
        public void RemoveTemporaryGrafic(ICADdyParent parent, ICADdyObject obj) { Temporary.Remove((CADdyOpObjectClass)obj); }
        public void InitDynamicMode(ICADdyParent parent) { DynamicMode = true; }
        public void ExitDynamicMode() { DynamicMode = false; }
        public void AbortDynamicMode() { DynamicMode = false; }
        public void HighlightObject(ICADdyObject obj, int on)
        {
            if (on != 0) Highlighted.Add((CADdyOpObjectClass)obj);
            else Highlighted.Remove((CADdyOpObjectClass)obj);
        }

        public void SendCommand(string command)
        {
            _commands.Enqueue(command);
            if (!_draining) Drain();
        }

        void Drain()
        {
            _draining = true;
            try
            {
                while (_commands.Count > 0)
                    Run(_commands.Dequeue().Trim());
            }
            catch
            {
                _commands.Clear();
                throw;
            }
            finally
            {
                _draining = false;
            }
        }

        /// <summary>
        /// val.point, val.val and (.)val.break are events to the running action; a name beginning
        /// with "." is a command event to it; any other name ends the running action and goes to the
        /// add-in.
        /// </summary>
        void Run(string line)
        {
            if (line.Length == 0 || (HostCommand != null && HostCommand(line)))
                return;
            string[] parts = line.Split(new[] { ' ' }, 2);
            string name = parts[0];
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            if (name == "val.point")
            {
                string[] xy = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Send(line, a => a.ActionPoint2D(new CADdyEventClass { XPosition = Number(xy[0]), YPosition = Number(xy[1]) }));
            }
            else if (name == "val.val")
            {
                string[] nv = rest.Split(new[] { ' ' }, 2);
                CADdyEventClass e = new CADdyEventClass { Name = nv[0], Value = nv.Length > 1 ? nv[1] : "", HasValue = nv.Length > 1 ? 1 : 0 };
                Send(line, a => a.ActionValue(e));
            }
            else if (name == "val.break" || name == ".val.break")
            {
                if (Send(line, a => a.ActionBreak(new CADdyEventClass())) == 0)
                    EndAction();
            }
            else if (name.StartsWith("."))
                Send(line, a => a.ActionCommand(new CADdyEventClass { CommandString = line, FullName = name }));
            else
            {
                EndAction();
                if (AddInCommand == null || !AddInCommand(name, ++_lastCommandId, 0))
                    Console.WriteLine("unknown command: " + name);
            }
        }

        int? Send(string line, Func<ICADdyActionEventSink, int> handler)
        {
            if (RunningAction == null)
            {
                Console.WriteLine("unknown command: " + line);
                return null;
            }
            return handler(RunningAction);
        }

        public void EndAction()
        {
            ICADdyActionEventSink action = RunningAction;
            RunningAction = null;
            if (action != null)
                action.ActionDestroy();
        }

        /// <summary>
        /// Puts objects into the global selection; a running action gets a selection event with
        /// those that pass its selection filter.
        /// </summary>
        public void Select(IEnumerable<CADdyOpObjectClass> objects)
        {
            Selection.Clear();
            foreach (CADdyOpObjectClass o in objects)
                Selection.Add(o);
            if (RunningAction == null)
                return;
            CADdySelectionFilterClass filter = (CADdySelectionFilterClass)_selectionFilter.Target;
            CADdyOpObjectListClass passed = new CADdyOpObjectListClass();
            foreach (CADdyOpObjectClass o in Selection.Items)
                if (filter == null || filter.ClassNames.Contains(o.ClassName))
                    passed.Add(o);
            RunningAction.ActionSelection(new CADdyEventClass { SelectionList = passed });
        }

        /// <summary>A cursor move reaches the running action only in dynamic mode.</summary>
        public void Move(double x, double y)
        {
            if (DynamicMode && RunningAction != null)
                RunningAction.ActionDynamic2D(new CADdyEventClass { XPosition = x, YPosition = y });
        }

        public static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
