/*
 * D1-D4: the track-controller driver over its offline echo: port start and stop, race commands
 * confirmed or timed out, race frames and their state filter, settings command layout, the 8-byte
 * frame format and resynchronisation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GardeRio.Common.Core.Emuns;
using GardeRio.Tests.Common;
using GardeRio.TrackController.Driver;
using Xunit;

namespace GardeRio.Tests.Driver
{
    public class DriverTests
    {
        /// <summary>
        /// Sets the terminal state the port runs in and then starts it. The finally stops the port
        /// even when the body throws, so no test leaves it running for the next one.
        /// </summary>
        private static void WithPort(TerminalState state, Action body)
        {
            CommandFactory.CurrentState = state;
            Assert.True(CommandFactory.StartPort(true));
            try
            {
                body();
            }
            finally
            {
                CommandFactory.StopPort();
            }
        }

        /// <summary>
        /// Builds a frame with the given command and copies the data bytes from index 0. cmd.Data
        /// has five bytes (see the layouts asserted below), so at most five bytes fit.
        /// </summary>
        private static CommandMessage Frame(GeneralCmd code, params byte[] data)
        {
            var cmd = CommandMessageHelper.Init(new CommandMessage(), code);
            data.CopyTo(cmd.Data, 0);
            return cmd;
        }

        [Fact]
        public void RaceCommandsAreConfirmedThroughTheOfflineEcho()
        {
            int started = 0;
            var ended = new List<object>();
            Action onStarted = () => started++;
            // The handlers are static events, so every test removes its handler in finally.
            // Otherwise the handler would go on counting in later tests.
            CommandFactory.StartedComp += onStarted;
            try
            {
                WithPort(TerminalState.Запушен, () =>
                {
                    // each call returns only when confirmed (else SyncTimeoutException)
                    CommandFactory.StartComp(180, 0, false, false, new bool[8], null, null);
                    // StartedComp is polled for instead of checked right away, since it can be
                    // raised after StartComp returns.
                    Assert.True(Wait.For(() => started == 1));
                    // Pause, resume and stop each hand their state object to the callback, in the
                    // order the calls were made.
                    CommandFactory.PauseComp(ended.Add, "pause");
                    CommandFactory.ResumeComp(ended.Add, "resume");
                    CommandFactory.StopComp(ended.Add, "stop");
                    Assert.Equal(new object[] { "pause", "resume", "stop" }, ended);
                });
            }
            finally
            {
                CommandFactory.StartedComp -= onStarted;
            }
        }

        [Fact]
        public void SyncCommandWhoseReplyIsDroppedTimesOut()
        {
            // A shorter sync wait makes the expected timeout come sooner. The finally puts back
            // 2000 for the tests that follow.
            ComPort.SyncWait = 1000;
            try
            {
                // in the initial state the reply to a race command is dropped
                WithPort(TerminalState.Инициализация, () =>
                    Assert.Throws<SyncTimeoutException>(() => CommandFactory.StopComp(null, null)));
            }
            finally
            {
                ComPort.SyncWait = 2000;
            }
        }

        [Theory]
        [InlineData(TerminalState.Запушен, true)]
        [InlineData(TerminalState.Инициализация, false)]
        public void RaceFramesReachTheirEventsOnlyInTheRunState(TerminalState state, bool delivered)
        {
            // The handlers can run on the reader's thread, so the results go into a concurrent
            // queue.
            var got = new ConcurrentQueue<string>();
            Action<int, int, ushort, ushort> lap = (track, number, last, race) => got.Enqueue($"lap {track} {number} {last} {race}");
            Action<ushort> time = value => got.Enqueue("time " + value);
            Action<ushort> light = value => got.Enqueue("light " + value);
            Action stop = () => got.Enqueue("stop");
            // track info passes in every state and comes last: the mark that the reader got this far
            Action<int, TrackState, bool, bool, bool, bool, bool, bool> info = (t, s, a, b, c, d, e, f) => got.Enqueue("info");
            CommandFactory.SetLapData += lap;
            CommandFactory.TimeLeftComp += time;
            CommandFactory.GreenLightComp += light;
            CommandFactory.StopedComp += stop;
            CommandFactory.LpcInfoTrack += info;
            try
            {
                WithPort(state, () =>
                {
                    // This is a lap frame for track 3. The data bytes are lap 4, then the last
                    // time as 0x01,0x2C = 300 and the race time as 0x00,0x64 = 100, both high byte
                    // first. That gives "lap 3 4 300 100".
                    var lapFrame = CommandMessageHelper.Init(new CommandMessage(), TrackCmd.OST_Sens_1_, 3);
                    new byte[] { 4, 0x01, 0x2C, 0x00, 0x64 }.CopyTo(lapFrame.Data, 0);
                    ComReader.ExecCommand(lapFrame);
                    // The time left is 0x00,0x5A, high byte first, which is 90.
                    ComReader.ExecCommand(Frame(GeneralCmd.OA_MC_TimeL, 0x00, 0x5A));
                    ComReader.ExecCommand(Frame(GeneralCmd.OA_MC_Green, 2));
                    ComReader.ExecCommand(Frame(GeneralCmd.OS_MC_Stop_));
                    ComReader.ExecCommand(CommandMessageHelper.Init(new CommandMessage(), TrackCmd.OST_Info___, 0));
                    // In the run state the test waits for all five entries. Otherwise it waits
                    // only for the info mark.
                    Assert.True(Wait.For(() => got.Contains("info") && (!delivered || got.Count == 5)));
                });
                var expected = delivered ? new[] { "info", "lap 3 4 300 100", "light 2", "stop", "time 90" } : new[] { "info" };
                // The entries are sorted, so the check does not depend on the order in which the
                // frames came in.
                Assert.Equal(expected, got.OrderBy(e => e));
            }
            finally
            {
                CommandFactory.SetLapData -= lap;
                CommandFactory.TimeLeftComp -= time;
                CommandFactory.GreenLightComp -= light;
                CommandFactory.StopedComp -= stop;
                CommandFactory.LpcInfoTrack -= info;
            }
        }

        [Fact]
        public void SettingsCommandsGoOutWithTheirByteLayout()
        {
            var sent = new ConcurrentQueue<CommandMessage>();
            // CommandRequest sees every frame the driver sends, so the test can read the bytes of
            // the settings commands.
            CommandReceiptDelegate request = sent.Enqueue;
            ComPort.CommandRequest += request;
            try
            {
                WithPort(TerminalState.Запушен, () =>
                {
                    CommandFactory.SetRaceTime(300, 30);
                    CommandFactory.SetTrackCount(6);
                    Assert.True(Wait.For(() => sent.Count >= 2));
                });
            }
            finally
            {
                ComPort.CommandRequest -= request;
            }
            // Each sent frame carries its GeneralCmd value plus 88 as its command code.
            var race = sent.First(c => c.Command == 88 + (int)GeneralCmd.IS_RaceTime);
            var tracks = sent.First(c => c.Command == 88 + (int)GeneralCmd.IS_TrackQty);
            // The race time 300 is sent as 0x01,0x2C and the 30 as 0x00,0x1E, high byte first,
            // with the fifth byte left 0. The track count takes one byte.
            Assert.Equal(new byte[] { 0x01, 0x2C, 0x00, 0x1E, 0 }, race.Data);
            Assert.Equal(new byte[] { 6, 0, 0, 0, 0 }, tracks.Data);
        }

        [Fact]
        public void FrameRoundTripKeepsHighBitsAndResBits()
        {
            // Data bytes 0, 2 and 4 (0x80, 0xC8, 0xFF) have their high bit set. Byte i's bit goes
            // to 0x10 >> i in the high-bits byte, so the three give 0x10, 0x04 and 0x01.
            var cmd = Frame(GeneralCmd.IS_MC_Start, 0x80, 0x7F, 0xC8, 0x00, 0xFF);
            cmd.ResBits[0] = true;
            var bytes = CommandMessageHelper.ToBytes(cmd);
            // start 123|0x80, data without high bits, high bits 0x10|0x04|0x01 and ResBits[0] 0x40, check
            Assert.Equal(new byte[] { 0xFB, 0x00, 0x7F, 0x48, 0x00, 0x7F, 0x55, 0x84 }, bytes);
            // Decoding puts back the high bits and ResBits, so the command, the data and ResBits
            // all match the frame that was sent.
            var back = CommandMessageHelper.FromBytes(bytes);
            Assert.Equal(cmd.Command, back.Command);
            Assert.Equal(cmd.Data, back.Data);
            Assert.Equal(cmd.ResBits, back.ResBits);
        }

        [Fact]
        public void FramingSkipsBadBytesAndDecodesTheNextGoodFrame()
        {
            var good = Frame(GeneralCmd.OS_LPC_WDOG, 0x99, 1, 2, 3, 4);
            // Each of the four bad pieces is reported on FailCommand in turn. The start byte that
            // cuts a frame short opens the next frame, which then fails only on its check byte.
            var bytes = new List<byte> { 0x05 };                          // stray byte
            bytes.AddRange(new byte[] { 0xF1, 0x01, 0x02 });              // frame cut short by the next start
            bytes.AddRange(new byte[] { 0xF1, 1, 2, 3, 4, 5, 0, 0x00 });  // wrong check byte, then a stray 0x00
            bytes.AddRange(CommandMessageHelper.ToBytes(good));
            var failed = new ConcurrentQueue<string>();
            var received = new ConcurrentQueue<CommandMessage>();
            Action<string> fail = failed.Enqueue;
            CommandReceiptDelegate receipt = received.Enqueue;
            ComPort.FailCommand += fail;
            ComPort.CommandReceipt += receipt;
            try
            {
                WithPort(TerminalState.Инициализация, () =>
                {
                    // the bytes go where the serial port's DataReceived puts them
                    var buffer = (Queue<byte>)typeof(ComPort).GetField("Buffer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    bytes.ForEach(buffer.Enqueue);
                    typeof(ComPort).GetMethod("ExecCommands", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                    Assert.True(Wait.For(() => received.Count > 0));
                });
            }
            finally
            {
                ComPort.FailCommand -= fail;
                ComPort.CommandReceipt -= receipt;
            }
            Assert.Equal(new[] { "s5", "s241-d1-d2-d241-d0-d0", "s241-c1-d2-d3-d4-d5-h0-f0", "s0" }, failed);
            // Single confirms that the bad bytes raised no CommandReceipt and that only the good
            // frame was decoded.
            var decoded = received.Single();
            Assert.Equal(good.Command, decoded.Command);
            Assert.Equal(good.Data, decoded.Data);
        }
    }
}
