/*
 * Test-assembly setup: the tests run one at a time (the driver's classes and the database context
 * are static), in a fresh temporary working folder, where GlobalContext's database, the settings,
 * Records.xml and the log folder are kept.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GardeRio.Tests
{
    internal static class TestSetup
    {
        [ModuleInitializer]
        internal static void UseTemporaryWorkingFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "GardeRio.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
        }
    }
}
