// Stand-in for the host program's type library CADDYLIB (no host here): the root interface that
// hands out the managers, and the interface through which the host starts an add-in.
using CADDYDATATYPESLib;
using CADDYFRAMELib;
using CADDYMODELLib;
using CADDYUILib;

namespace CADDYLib
{
    public interface ICADdy
    {
        object get_Manager(string name);
        object ModelManager { get; }
        object FrameManager { get; }
        object UIManager { get; }
    }

    /// <summary>What the host calls on an add-in's start class.</summary>
    public interface ICADdyAddIn
    {
        void Connect(ICADdy theCADdy);
        /// <summary>Runs the add-in's command of that name; 0 when the name is not the add-in's.</summary>
        int Execute(string name, int cmd, int data);
        void Disconnect();
    }

    /// <summary>The in-memory host: only the data types manager is reachable by name.</summary>
    public class CADdyClass : ICADdy
    {
        public readonly CADdyDataTypesManagerClass DataTypes = new CADdyDataTypesManagerClass();
        public readonly CADdyFrameManagerClass Frame = new CADdyFrameManagerClass();
        public readonly CADdyModelManagerClass Model;
        public readonly CADdyUIManagerClass UI = new CADdyUIManagerClass();

        public CADdyClass()
        {
            Model = new CADdyModelManagerClass(DataTypes, Frame);
        }

        public object get_Manager(string name)
        {
            return name == "CADdyDataTypes.CADdyDataTypesManager" ? DataTypes : null;
        }
        public object ModelManager { get { return Model; } }
        public object FrameManager { get { return Frame; } }
        public object UIManager { get { return UI; } }
    }
}
