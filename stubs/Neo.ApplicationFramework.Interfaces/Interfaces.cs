// Stand-in for iX Developer's Neo.ApplicationFramework.Interfaces (a host program's SDK, not rebuilt): plain, only the
// types that the iX contract's I*ClientServiceIde interfaces return, with no members, as none are used.
namespace Neo.ApplicationFramework.Interfaces
{
    public interface IAlarmGroup
    {
    }

    public interface IAlarmItem
    {
    }

    public interface IDataLogger
    {
    }

    public interface IRecipe
    {
    }
}

namespace Neo.ApplicationFramework.Interfaces.Reporting
{
    public interface IReport
    {
    }
}
