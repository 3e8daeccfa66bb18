/*
 * L1: logging to the day's error and message files by level, the level filter and LogEvent.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using GardeRio.Common.Log;
using Xunit;

namespace GardeRio.Tests.Common
{
    /// <summary>
    /// Each test here uses the shared LogManager and the day's log files. The second test changes
    /// the global MaxLogLevel and the handler list, so it puts both back in its finally block.
    /// </summary>
    public class LogTests
    {
        // The default handler's folder, relative to the working folder here (absolute on Windows)
        private static string Read(string kind)
        {
            // The name is the date in yyyy.MM.dd form, two underscores, the kind and ".log". So
            // Read("Msg") opens that day's yyyy.MM.dd__Msg.log.
            var path = Path.Combine("C:\\LogFolder\\", DateTime.Now.ToString("yyyy.MM.dd") + "__" + kind + ".log");
            try
            {
                // FileShare.ReadWrite lets the test open the file while a log handler may still
                // have it open for writing.
                using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    return reader.ReadToEnd();
            }
            catch (IOException)
            {
                // A missing or busy file reads as empty text. Wait.For then keeps polling instead
                // of the test failing on the exception.
                return "";
            }
        }

        [Fact]
        public void ErrorAndMessageLandInTheDaysFiles()
        {
            // A fresh mark for each run keeps the asserts from matching lines that earlier runs
            // left in the same day's files.
            var mark = Guid.NewGuid().ToString("N");
            LogManager.Log(LogLevel.Error, "L1", "error " + mark);
            LogManager.Log(LogLevel.Normal, "L1", "message " + mark);

            // The lines are written on other threads, so the test polls for up to Wait's default
            // of ten seconds.
            Assert.True(Wait.For(() => Read("Error").Contains("error " + mark) && Read("Msg").Contains("message " + mark)));
            // Each level must reach only its own file: Error only the Error file, Normal only the
            // Msg file.
            Assert.DoesNotContain("message " + mark, Read("Error"));
            Assert.DoesNotContain("error " + mark, Read("Msg"));
        }

        [Fact]
        public void MaxLogLevelFiltersAndLogEventHandsMessagesToItsDelegate()
        {
            var mark = Guid.NewGuid().ToString("N");
            var got = new ConcurrentQueue<LoggerMessage>();
            // The handler is added for all levels, so it also gets other tests' messages. The
            // filter keeps only messages whose Comm is this run's mark, the third Log argument.
            var handler = new LogEvent(m => { if (m.Comm == mark) got.Enqueue(m); });
            handler.start();
            LogManager.AddLoggerForAllLevel(handler);
            // With Warning as the highest level passed, Info should be dropped and Error let
            // through.
            LogManager.MaxLogLevel = LogLevel.Warning;
            try
            {
                LogManager.Log(LogLevel.Info, "filtered", mark);
                LogManager.Log(LogLevel.Error, "passed", mark);
                // one handler's messages come in order, so a passed Info would come first
                Assert.True(Wait.For(() => got.Count > 0));
                // Single also fails if the Info message got through.
                var message = got.Single();
                // Msg is the second Log argument, and Class is expected to be the name of the
                // calling class.
                Assert.Equal(("passed", LogLevel.Error, nameof(LogTests)), (message.Msg, message.Level, message.Class));
            }
            finally
            {
                // The level goes back to Debug and the handler is removed, so this test's settings
                // do not leak into the other tests.
                LogManager.MaxLogLevel = LogLevel.Debug;
                LogManager.RemoveLogger(handler);
                handler.shutdown();
            }
        }
    }
}
