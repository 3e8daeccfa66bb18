/*
 * P1 start and P9 race: the program's start steps as App takes them, then a short race against the
 * program's emulator AppDemo, whose answers reach the display through TrackHandler.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using GardeRio.Common.Core;
using GardeRio.Common.Core.Emuns;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;
using GardeRio.RaceManager.RefereeLiteUI;
using GardeRio.RaceManager.RefereeLiteUI.Schema;
using GardeRio.RaceManager.RefereeLiteUI.Track;
using GardeRio.TrackController.Driver;
using GardeRio.Tests.Common;
using Xunit;

namespace GardeRio.Tests.Program
{
    public class RaceTests
    {
        private class Display : ITrackEvent
        {
            public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
            public void SetLapData(int track, int lap, ushort lastTime, ushort raceTime) { Events.Enqueue("lap " + track + " " + lap); }
            public void TimeLeftComp(ushort raceTime) { Events.Enqueue("time"); }
            public void StartedComp() { Events.Enqueue("started"); }
            public void StopedComp() { Events.Enqueue("stopped"); }
            public void GreenLightComp(ushort light) { Events.Enqueue("light " + light); }
            public int Laps(int track = -1) { return Events.Count(e => e.StartsWith(track < 0 ? "lap " : "lap " + track + " ")); }
        }

        [Fact]
        public void AppStartThenRaceReachesDisplay()
        {
            var schemas = SchemaRegistrator.Schemas;
            SchemaRegistrator.Schemas = new Dictionary<int, ICompSchema>(schemas);
            AppDemo demo = null;
            var display = new Display();
            try
            {
                // App's constructor and Application_Startup
                SettingsManager.Current.TrackCount.Value = 8;
                SchemaRegistrator.Schemas[1] = new GrandPrixCompetition();
                GlobalContext.Instance.InitDataBase();
                demo = new AppDemo();
                CommandFactory.CurrentState = TerminalState.Запушен;
                Assert.True(CommandFactory.StartPort(true));
                Assert.NotNull(Carclass.GetByCode("ES32"));
                TrackHandler.Instance.TrackEvent = display;

                // 12 s of race after a 3 s countdown; AppDemo's first laps come after 5-6 s
                CommandFactory.StartComp(12, 0, false, false, new bool[8], null, null);
                Assert.True(Wait.For(() => Enumerable.Range(0, 8).All(t => display.Laps(t) > 0), 15));

                CommandFactory.PauseComp(null, null);
                Thread.Sleep(300);
                var laps = display.Laps();
                // a lap number the track has already had is passed on only once
                var repeated = CommandMessageHelper.Init(new CommandMessage(), TrackCmd.OST_Sens_1_, 0);
                repeated.Data[0] = (byte)display.Laps(0);
                ComReader.ExecCommand(repeated);
                // AppDemo's laps come 4-7 s apart
                Thread.Sleep(7500);
                Assert.Equal(laps, display.Laps());

                CommandFactory.ResumeComp(null, null);
                Assert.True(Wait.For(() => display.Events.Contains("stopped"), 20));
                Assert.True(display.Laps() > laps);

                var events = display.Events.ToList();
                Assert.Equal("started", events[0]);
                Assert.InRange(events.IndexOf("light 1"), 0, events.IndexOf("light 2"));
                Assert.Contains("time", events);
            }
            finally
            {
                TrackHandler.Instance.TrackEvent = null;
                SchemaRegistrator.Schemas = schemas;
                CommandFactory.StopPort();
                // AppDemo stays attached to the port for good; detach it so that later tests'
                // race commands get no emulated answers.
                var request = typeof(ComPort).GetField(nameof(ComPort.CommandRequest), BindingFlags.NonPublic | BindingFlags.Static);
                request.SetValue(null, Delegate.Combine(((Delegate)request.GetValue(null)).GetInvocationList().Where(d => d.Target != demo).ToArray()));
            }
        }
    }
}
