using Microsoft.VisualBasic.ApplicationServices;

namespace GalraTix.My
{
    /// <summary>
    /// The part of Visual Basic's "My" namespace the installer uses: the running program.
    /// </summary>
    internal static class MyProject
    {
        private static readonly ConsoleApplicationBase _application = new ConsoleApplicationBase();

        internal static ConsoleApplicationBase Application
        {
            get { return _application; }
        }
    }
}
