using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Wpf_VideoWall.Tests
{
    /// <summary>
    /// Points %AppData% (XDG_CONFIG_HOME / HOME on Linux) of the whole test run at a fresh folder.
    /// </summary>
    internal static class AppDataFolder
    {
        internal static string Path;

        [ModuleInitializer]
        internal static void Init()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vw-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
            Environment.SetEnvironmentVariable("HOME", Path);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path);
        }
    }
}
