using System;
using System.IO;
using System.Runtime.CompilerServices;

// The engine stand-in (player loop, time, objects) is one per process: test classes run one at a time
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Application paths of the engine stand-in live under UNITY_APP_DIR: point it at a fresh temp folder, never the repo.
internal static class TestEnv
{
    /// <summary>
    /// This runs before any test code in the assembly, so every application path is computed under
    /// the fresh folder. The new Guid keeps runs apart.
    /// </summary>
    [ModuleInitializer]
    internal static void Init()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game_tests_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("UNITY_APP_DIR", dir);
    }
}
