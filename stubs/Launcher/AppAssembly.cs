// The app that the launcher starts: the assembly that holds its [Activity(MainLauncher = true)].
namespace Launcher
{
    static partial class Program
    {
        const string AppAssembly = "SharedCode.Droid";
    }
}
