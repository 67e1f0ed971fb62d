// Stand-in for the host program's type libraries CADDYPARTSLIB, CADDYDIMENSIONLIB, CADDYACISLIB and
// CADDYCOMPONENTLIB (no host here): declarations only; the host hands out none of these managers.
namespace CADDYPARTSLib
{
    public interface ICADdyPartManager { }
}

namespace CADDYDIMENSIONLib
{
    public interface ICADdyDimensionManager { }
}

namespace CADDYACISLib
{
    public interface ICADdyAcisEntity { }
    public interface CADdyAcisEntity : ICADdyAcisEntity { }
    public interface ICADdyAcisEntityList
    {
        int Count { get; }
        CADdyAcisEntity this[int index] { get; }
    }
    public interface ICADdyAcisManager
    {
        ICADdyAcisEntityList ReadSAT(CADDYDATATYPESLib.CADdyFileName file);
    }
}

namespace CADDYCOMPONENTLib
{
    public interface ICADdyComponent { }
}
