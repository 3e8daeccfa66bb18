/*
 * K1: settings saved to the encrypted Terminal.dat in the working folder, loaded back, imported
 * from another installation's folder.
 */
using System.IO;
using System.Threading.Tasks;
using GardeRio.Common.Core;
using GardeRio.Common.Core.Emuns;
using Xunit;

namespace GardeRio.Tests.Common
{
    public class SettingsTests
    {
        private static SettingsManager Changed()
        {
            var settings = new SettingsManager();
            settings.RaceTime.Value = 240;
            settings.PortName.Value = "COM7";
            settings.TerminalMode.Value = TerminalMode.Соревнование;
            settings.TrackCount.Value = 6;
            return settings;
        }

        private static void AssertChanged(SettingsManager settings)
        {
            Assert.Equal((240, "COM7", TerminalMode.Соревнование, (ushort)6),
                (settings.RaceTime.Value, settings.PortName.Value, settings.TerminalMode.Value, settings.TrackCount.Value));
        }

        [Fact]
        public void SaveThenLoadRestoresChangedValues()
        {
            File.Delete("Terminal.dat");
            // Save starts the timer that writes the file and waits for it
            Changed().Save();

            var loaded = new SettingsManager();
            Assert.True(loaded.LoadTerminal());
            AssertChanged(loaded);
        }

        [Fact]
        public void SuspendReleasesTheLockWhenItsActionThrows()
        {
            var save = new object();
            Assert.Throws<IOException>(() => save.SuspendProcess(() => throw new IOException(), 100));
            // another thread can still take the lock to resume
            Assert.True(Task.Run(() => save.ResumeProcess()).Wait(5000));
        }

        [Fact]
        public void ImportReadsAnotherInstallationAndMissingFileGivesFalse()
        {
            Changed().SaveTerminal(null);
            Directory.CreateDirectory("other");
            File.Move("Terminal.dat", Path.Combine("other", "Terminal.dat"), true);

            var settings = new SettingsManager();
            Assert.False(settings.LoadTerminal(Path.Combine("missing", "Program.exe")));
            settings.ImportTerminal(Path.Combine("other", "Program.exe"));
            AssertChanged(settings);

            // the import is saved as this installation's own settings
            var own = new SettingsManager();
            Assert.True(own.LoadTerminal());
            AssertChanged(own);
        }
    }
}
