/*
 * Emulates a track controller for a demo. Commands sent through ComPort.CommandRequest reach
 * Emulator, which starts, pauses, resumes or stops one race timer and eight lap timers; the timers
 * send controller messages back through ComReader.ExecCommand. The race timer ticks once a second.
 * It first counts a negative start countdown up to zero and sends light messages, then sends the
 * elapsed seconds until the limit, where it stops every timer and sends a stop. Each lap timer
 * fires at a random interval and reports its track's lap number, its lap time and the time since
 * the part began. A start command has to come first, since it resets the lap counters, lap start
 * times and part start time that these handlers share.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Timers;
using GardeRio.Common.Core;
using GardeRio.TrackController.Driver;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.RefereeLiteUI.Schema;

namespace GardeRio.RaceManager.RefereeLiteUI
{
    public class AppDemo
    {
        /// <summary>
        /// Race limit in ticks of the one-second race timer, taken from the start command; a 0 in
        /// the command becomes 600.
        /// </summary>
        private UInt16 _maxTime;
        /// <summary>
        /// Current race second; negative values are the start countdown.
        /// </summary>
        private Int16 _raceTime;
        private readonly Timer _raceTimer;
        /// <summary>
        /// One timer per track, indexed from 0; Lap finds its track by the timer's position in this
        /// list.
        /// </summary>
        private readonly List<Timer> _lapTimers;
        private readonly Random _random;
        private readonly int[] _laps;
        private readonly DateTime[] _dates;
        private DateTime _partDate;

        public AppDemo()
        {
            _raceTimer = new Timer { Interval = 1000 };
            _raceTimer.Elapsed += RaceTimer;

            _random = new Random();

            _lapTimers = new List<Timer>(8);

            for (int i = 0; i < 8; i++)
            {
                // Random.Next excludes its upper bound, so the first lap takes 5000 to 5999 ms and
                // later laps take 4000 to 6999 ms. System.Timers.Timer raises Elapsed on pool
                // threads, so these handlers can run at the same time.
                var timer = new Timer { Interval = _random.Next(5000, 6000), AutoReset = true };
                _lapTimers.Add(timer);

                // Added before Lap, so on each tick it sets the next interval and starts the race
                // timer before the lap is reported.
                timer.Elapsed += (o, e) =>
                {
                    timer.Interval = _random.Next(4000, 7000);
                    _raceTimer.Start();
                };

                timer.Elapsed += Lap;
            }

            _laps = new int[8];
            _dates = new DateTime[8];

            ComPort.CommandRequest += Emulator;

            SettingsManager.Current.TrackCount.Value = 8;

            SchemaRegistrator.Schemas[1] = new GrandPrixCompetition();

            GlobalContext.Instance.InitDataBase();
        }
        
        private void Emulator(CommandMessage cmd)
        {
            if (cmd.Command - 0x58 == (int)GeneralCmd.IS_MC_Start)
            {
                _partDate = DateTime.Now;

                for (int i = 0; i < 8; i++)
                {
                    _laps[i] = 0;
                    _dates[i] = DateTime.Now;
                }

                // The bytes are swapped before BitConverter reads them, so on a little-endian
                // machine Data[0] is the high byte: Data[0] 0x01 and Data[1] 0x2C give 300.
                _maxTime = BitConverter.ToUInt16(new[] { cmd.Data[1], cmd.Data[0] }, 0);
                _raceTime = BitConverter.ToInt16(new[] { cmd.Data[3], cmd.Data[2] }, 0);

                if (_maxTime == 0)
                    _maxTime = 600;

                if (_raceTime == 0)
                    _raceTime = -3;

                // Subtracting a negative _raceTime moves the part start into the future (-3 puts
                // it 3 seconds ahead), so the lap totals count from the end of the countdown.
                _partDate = _partDate.AddSeconds(-_raceTime);

                if (!_raceTimer.Enabled) _raceTimer.Start();

                foreach (var timer in _lapTimers)
                    if (!timer.Enabled) timer.Start();
            }

            if (cmd.Command - 0x58 == (int)GeneralCmd.IS_MC_Pause)
            {
                if (_raceTimer.Enabled) _raceTimer.Stop();

                foreach (var timer in _lapTimers)
                    if (timer.Enabled) timer.Stop();
            }

            if (cmd.Command - 0x58 == (int)GeneralCmd.IS_MC_Resum)
            {
                if (!_raceTimer.Enabled) _raceTimer.Start();

                foreach (var timer in _lapTimers)
                    if (!timer.Enabled) timer.Start();
            }

            if (cmd.Command - 0x58 == (int)GeneralCmd.IS_MC_Stop_)
            {
                if (_raceTimer.Enabled) _raceTimer.Stop();

                foreach (var timer in _lapTimers)
                    if (timer.Enabled) timer.Stop();
            }
        }

        private void RaceTimer(object o, EventArgs e)
        {
            // _raceTime is promoted to int for both comparisons, so the run also ends at 600
            // seconds when the limit is higher.
            if (_raceTime == _maxTime || _raceTime == 600)
            {
                if (_raceTimer.Enabled) _raceTimer.Stop();

                foreach (var timer in _lapTimers)
                    if (timer.Enabled) timer.Stop();

                ComReader.ExecCommand(CommandMessageHelper.Init(new CommandMessage(), GeneralCmd.OS_MC_Stop_));
                var cmd = CommandMessageHelper.Init(new CommandMessage(), GeneralCmd.OA_MC_Green);
                cmd.Data[0] = 0;
                ComReader.ExecCommand(cmd);
            }
            else
            {
                if (_raceTime > 0)
                {
                    // The second is incremented before it is sent, then written high byte first:
                    // second 258 sends 0x01 and 0x02.
                    var buf = BitConverter.GetBytes(_raceTime = (Int16)(_raceTime + 1));
                    var msg = CommandMessageHelper.Init(new CommandMessage(), GeneralCmd.OA_MC_TimeL);
                    msg.Data[0] = buf[1];
                    msg.Data[1] = buf[0];
                    ComReader.ExecCommand(msg);
                }
                else if (_raceTime < 0)
                {
                    // From the default -3, the ticks reach -2, -1 and 0 and send light values 0, 1
                    // and 0, because in C# -1 % 2 is -1. The next tick takes the branch below,
                    // sends 2 and moves to second 1.
                    _raceTime++;
                    var cmd = CommandMessageHelper.Init(new CommandMessage(), GeneralCmd.OA_MC_Green);
                    cmd.Data[0] = Convert.ToByte(_raceTime % 2 == 0 ? 0 : 1);
                    ComReader.ExecCommand(cmd);
                }
                else
                {
                    _raceTime++;
                    var cmd = CommandMessageHelper.Init(new CommandMessage(), GeneralCmd.OA_MC_Green);
                    cmd.Data[0] = 2;
                    ComReader.ExecCommand(cmd);
                }
            }
        }

        private void Lap(object o, EventArgs e)
        {
            var index = _lapTimers.IndexOf((Timer)o);

            // Timers beyond the configured track count keep running but report nothing.
            if (index >= SettingsManager.Current.TrackCount.Value) return;

            var laptime = DateTime.Now - _dates[index];

            var laptimebyte = BitConverter.GetBytes(Convert.ToUInt16(laptime.TotalMilliseconds));
            // The total is in hundredths of a second plus one, so 12340 ms sends 1235.
            // Convert.ToUInt16 rounds and throws OverflowException outside 0 to 65535.
            var summarytime = BitConverter.GetBytes(Convert.ToUInt16(((DateTime.Now - _partDate).TotalMilliseconds) / 10 + 1));

            // Reset only after both times are measured, so the next lap is timed from this report.
            _dates[index] = DateTime.Now;

            var cmd = CommandMessageHelper.Init(new CommandMessage(), TrackCmd.OST_Sens_1_, index);

            // The lap counter is incremented before it is sent; Convert.ToByte throws past 255.
            cmd.Data[0] = Convert.ToByte(_laps[index] += 1);
            cmd.Data[1] = laptimebyte[1];
            cmd.Data[2] = laptimebyte[0];

            cmd.Data[3] = summarytime[1];
            cmd.Data[4] = summarytime[0];

            ComReader.ExecCommand(cmd);
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            CommandFactory.StopPort();
            Common.Log.LogManager.ShutDown();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            CommandFactory.CurrentState = Common.Core.Emuns.TerminalState.Запушен;

            CommandFactory.StartPort(true);
        }
    }
}
