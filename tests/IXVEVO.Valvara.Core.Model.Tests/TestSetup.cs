using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// Tests share each entry type's static connection and the trace listeners: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.Valvara.Core.Model.Tests
{
    /// <summary>
    /// Keeps the tests' database files in a temporary folder
    /// </summary>
    internal static class TestSetup
    {
        /// <summary>
        /// Runs when the assembly loads, before any test, so every run starts in its own empty
        /// folder; tests may call it again to start over.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTemporaryDataFolder()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME",
                Path.Combine(Path.GetTempPath(), "valvara-tests-" + Guid.NewGuid()));
        }
    }
}
