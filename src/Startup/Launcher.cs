/*
 * Entry point that creates and runs the application only when this launch is the first instance,
 * keyed by the assembly GUID.
 */
using System;
using System.Runtime.CompilerServices;

namespace Startup
{
    internal class Launcher
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [STAThread]
        public static void Main()
        {
            // A launch that is not the first skips this block and Main returns; Cleanup runs after
            // Run returns, once the application has shut down.
            if (AlraNor.SingleInstance<AlraNor.App>.InitializeAsFirstInstance(AlraNor.ProgramInfo.AssemblyGuid))
            {
                var application = new AlraNor.App();
                application.InitializeComponent();
                application.Run();
                AlraNor.SingleInstance<AlraNor.App>.Cleanup();
            }
        }
    }
}
