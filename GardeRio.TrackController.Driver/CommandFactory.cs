/*
 * Builds outgoing terminal commands and turns incoming messages into static events. Settings and
 * control commands are public delegate fields; each fills a CommandMessage, writing 16-bit values
 * high byte first, and queues it through ComWriter. StartPort must run before any command is sent.
 * It starts ComPort (unless offline), ComWriter and ComReader. The static constructor has already
 * hooked CommandReceipt to ComPort.CommandReceipt. Each received message is split by its Command
 * code into per-track codes (below 88) and general codes, filtered by CurrentState, offered to the
 * run-mode handlers and then to the all-state handlers, which acknowledge most messages and move
 * CurrentState between None, ConfigMode and RunMode.
 */
using System;
using System.IO.Ports;
using GardeRio.Common.Core.Emuns;
using GardeRio.Common.Core.Utils;


namespace GardeRio.TrackController.Driver
{
    public static class CommandFactory
    {
        /// <summary>
        /// XORed byte by byte with the random bytes in StartTerminalProc to form the check pair
        /// sent in Data[2] and Data[3].
        /// </summary>
        private static byte[] _sn = new byte[] { 0x00, 0x00 };
        /// <summary>
        /// One static generator shared by every call to StartTerminalProc, so all run-mode starts
        /// draw from a single sequence.
        /// </summary>
        private static Random _random = new Random();


        /// <summary>
        /// Raised for general code 1 (Command 89), just before CurrentState becomes ConfigMode.
        /// </summary>
        public static event Action IncorrectCode;

        /// <summary>
        /// Raised for general code 0, after CurrentState is reset to None and the message is
        /// acknowledged.
        /// </summary>
        public static event Action StartInit;

        /// <summary>
        /// Handed to ComWriter.CheckSyncCommand for general code 20; the static constructor
        /// attaches ComWriter.ClearCommands to it.
        /// </summary>
        public static event Action StopedTerminal;

        /// <summary>
        /// Raised only when the confirmed run-mode reply carries 0x55 (Active) or 0xAA (Passive) in
        /// Data[4].
        /// </summary>
        public static event Action<TerminalMode> StartedTerminal;

        /// <summary>
        /// The int is the track argument of RunStateTrackCommands; the ushort is read from
        /// Data[0..1] with Data[0] as the high byte.
        /// </summary>
        public static event Action<int, ushort> StartTrack;

        public static event Action<int, ushort> StopTrack;

        public static event Action<int> ClearResult;

        public static event Action<int, bool> Rolling;

        /// <summary>
        /// Lap index comes from Data[0], followed by two 16-bit values from Data[1..2] and
        /// Data[3..4], each read high byte first.
        /// </summary>
        public static event Action<int, int, ushort, ushort> SetLapData;

        /// <summary>
        /// The uint is Data[2..4] read high byte first and shifted up 8 bits, so bytes 00 00 01
        /// give 256.
        /// </summary>
        public static event Action<int, int, uint> SetPosData;

        /// <summary>
        /// Countdown value comes from Data[0..1] and the flag from ResBits[0]; unlike most track
        /// events this message is not acknowledged.
        /// </summary>
        public static event Action<int, ushort, bool> SetCountdown;

        public static event Action<int, ushort> GreenLight;


        /// <summary>
        /// Receives a 16-bit value read from Data[0..1], high byte first; the message is
        /// acknowledged after raising.
        /// </summary>
        public static event Action<int> AddToken;
        /// <summary>
        /// Diagnostic replies raised in any state; LpcInfoTrack's message is the only per-track one
        /// accepted while CurrentState is None.
        /// </summary>
        public static event Action<AppVersion, LpcState, bool, bool> LpcInfoVersion;
        public static event Action<TimeSpan,bool, bool> LpcInfoTime;
        public static event Action<bool> LpcInfoSyncStart;
        public static event Action<int, TrackState, bool, bool, bool, bool, bool, bool> LpcInfoTrack;


        /// <summary>
        /// Raised for general code 2 with Data[0] widened to ushort.
        /// </summary>
        public static event Action<ushort> Watchdog;


        /// <summary>
        /// Raised for general code 35 only when ComWriter.CheckSyncCommand returns true.
        /// </summary>
        public static event Action StartedComp;

        public static event Action StopedComp;

        /// <summary>
        /// Remaining time comes from Data[0..1], high byte first; like GreenLightComp it is raised
        /// without an acknowledgement.
        /// </summary>
        public static event Action<ushort> TimeLeftComp;

        public static event Action<ushort> GreenLightComp;

        /// <summary>
        /// Receives Data[0] widened to short, and no acknowledgement is sent, unlike
        /// SyncStartClear.
        /// </summary>
        public static event Action<short> SyncStartTimeOut;

        public static event Action SyncStartClear;

        /// <summary>
        /// Gates CommandReceipt. In None, only LPC track info and general codes 20 and 25 get
        /// through; in RunMode, the run-only handlers are tried first. Set by replies and reset to
        /// None by StopPort.
        /// </summary>
        public static TerminalState CurrentState { get; set; }


        /// <summary>
        /// Commands are public delegate fields bound to private Proc methods or lambdas; callers
        /// invoke them like methods, and each builds a CommandMessage with
        /// CommandMessageHelper.Init before queueing it with ComWriter.
        /// </summary>
        public static Action StopTerminal = new Action(StopTerminalProc);
        
        public static Action<TerminalMode> StartTerminal = new Action<TerminalMode>(StartTerminalProc);

        public static Action<ushort, ushort, bool, bool> SetCoinFilter = new Action<ushort, ushort, bool, bool>(SetCoinFilterProc);

        public static Action<ushort, ushort, bool, bool> SetSensFilter = new Action<ushort, ushort, bool, bool>(SetSensFilterProc);

        public static Action<ushort> SetTrackCount = new Action<ushort>(SetTrackCountProc);

        /// <summary>
        /// Sends the same diagnostic request as GetLpcInfo(false), but through
        /// ComWriter.TrySendSyncCommand rather than SendSyncCommand.
        /// </summary>
        public static Action GetLpcVersAndTimeLeft = new Action(() =>
        {
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_LPC_Diag);
            ComWriter.TrySendSyncCommand(cmd);
        }
        );

        /// <summary>
        /// Sends the IS_SoftISP_ request through TrySendSyncCommand without setting any data bytes
        /// here.
        /// </summary>
        public static Action RegEnterIsp = new Action(() =>
        {
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_SoftISP_);
            ComWriter.TrySendSyncCommand(cmd);
        });

        public static Action<ushort, ushort> SetRaceTime = new Action<ushort, ushort>(SetRaceTimeProc);

        public static Action<bool, ushort, DemoMode> SetDemo = new Action<bool, ushort, DemoMode>(SetDemoProc);

        public static Action<bool, bool, bool, ushort> SetRoll = new Action<bool, bool, bool, ushort>(SetRollProc);

        /// <summary>
        /// The two flags go into Data[0] and Data[2] as 0 or 1; Convert.ToByte throws
        /// OverflowException when localCompMode exceeds 255, so nothing is sent.
        /// </summary>
        public static Action<bool, ushort, bool, ushort> SetSyncStart = new Action<bool, ushort, bool, ushort>((isEnabled, time, useLocalComp, localCompMode) =>
        {
            byte[] time_bytes = BitConverter.GetBytes(time);
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_SyncStrt);
            cmd.Data[0] = Convert.ToByte(isEnabled ? 1 : 0);
            cmd.Data[1] = time_bytes[0];
            cmd.Data[2] = Convert.ToByte(useLocalComp ? 1 : 0);
            cmd.Data[3] = Convert.ToByte(localCompMode);
            ComWriter.SendSyncCommand(cmd);
        }
        );
         
        /// <summary>
        /// Race and start times are written high byte first into Data[0..1] and Data[2..3]; endFunc
        /// and userState are passed to ComWriter along with the command.
        /// </summary>
        public static Action<ushort, ushort, bool, bool, bool[], Action<object>, object> StartComp = new Action<ushort, ushort, bool, bool, bool[]
            , Action<object>, object>((raceTime, startTime, isRoll
            , isSens, tracks, endFunc, userState) =>
        {
            byte[] raceTime_bytes = BitConverter.GetBytes(raceTime);
            byte[] startTime_bytes = BitConverter.GetBytes(startTime);
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_MC_Start);
            cmd.Data[0] = raceTime_bytes[1];
            cmd.Data[1] = raceTime_bytes[0];
            cmd.Data[2] = startTime_bytes[1];
            cmd.Data[3] = startTime_bytes[0];
            ComWriter.SendSyncCommand(cmd, endFunc, userState);
        });

        /// <summary>
        /// Stop, pause and resume carry no payload; each hands endFunc and userState through to
        /// ComWriter.SendSyncCommand.
        /// </summary>
        public static Action<Action<object>, object> StopComp = new Action<Action<object>, object>((endFunc, userState) =>
        {
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_MC_Stop_);
            ComWriter.SendSyncCommand(cmd, endFunc, userState);
        });

        public static Action<Action<object>, object> PauseComp = new Action<Action<object>, object>((endFunc, userState) =>
        {
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_MC_Pause);
            ComWriter.SendSyncCommand(cmd, endFunc, userState);
        });

        public static Action<Action<object>, object> ResumeComp = new Action<Action<object>, object>((endFunc, userState) =>
        {
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_MC_Resum);
            ComWriter.SendSyncCommand(cmd, endFunc, userState);
        });

        /// <summary>
        /// Removes all subscribers from the track, rolling, stop and sync-start events. Clearing
        /// StopedTerminal also drops the ComWriter.ClearCommands handler added by the static
        /// constructor. Token, LPC info, watchdog, comp and terminal-start events keep their
        /// subscribers.
        /// </summary>
        public static void ClearActions()
        {
            StartTrack = null;
            StopTrack = null;
            ClearResult = null;
            SetLapData = null;
            SetPosData = null;
            SetCountdown = null;
            GreenLight = null;
            Rolling = null;
            StopedTerminal = null;
            SyncStartTimeOut = null;
            SyncStartClear = null;
        }

        /// <summary>
        /// Runs before the class is first used, so every message ComPort raises reaches
        /// CommandReceipt without further setup.
        /// </summary>
        static CommandFactory()
        {
            ComPort.CommandReceipt += CommandReceipt;
            StopedTerminal += ComWriter.ClearCommands;

            SyncStartTimeOut = null;
        }

        /// <summary>
        /// In offline mode ComPort.Start is skipped but the writer and reader still start. It
        /// returns false only when the real port fails to start, and in that case neither worker is
        /// started.
        /// </summary>
        public static bool StartPort(bool offline = false)
        {
            ComPort.IsOffline = offline;
            if (!offline)
                if (!ComPort.Start())
                    return false;

            ComWriter.Start();
            ComReader.Start();
            return true;
        }

        /// <summary>
        /// Shuts down the writer and reader before stopping the port. It then clears the offline
        /// flag and returns CurrentState to None, so later replies are filtered as before start-up.
        /// </summary>
        public static void StopPort()
        {
            ComWriter.Shutdown();
            ComReader.Shutdown();
            ComPort.Stop();
            ComPort.IsOffline = false;
            CurrentState = TerminalState.None;
        }

        private static void StopTerminalProc()
        {
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_ModeStop);
            ComWriter.SendSyncCommand(cmd);
        }

        /// <summary>
        /// TerminalMode.None sends nothing. Any mode other than Active is sent as 0xAA, which the
        /// reply handler maps back to Passive.
        /// </summary>
        private static void StartTerminalProc(TerminalMode mode)
        {
            if (mode == TerminalMode.None) return;

            CommandMessage cmd = new CommandMessage();
            // Fresh random bytes on every call; Data[2..3] repeat them XORed with _sn.
            byte[] sn = new byte[2];
            _random.NextBytes(sn);

            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_ModeRun_);
            cmd.Data[0] = sn[0];
            cmd.Data[1] = sn[1];
            cmd.Data[2] = Convert.ToByte(sn[0] ^ _sn[0]);
            cmd.Data[3] = Convert.ToByte(sn[1] ^ _sn[1]);
            cmd.Data[4] = mode == TerminalMode.Active ? Convert.ToByte(0x55) : Convert.ToByte(0xaa);
            
            ComWriter.SendSyncCommand(cmd);
        }

        /// <summary>
        /// Both counts go high byte first: zeros = 300 (0x012C) puts 0x01 in Data[0] and 0x2C in
        /// Data[1]. The two flags travel in ResBits rather than Data.
        /// </summary>
        private static void SetCoinFilterProc(ushort zeros, ushort ones, bool invert, bool isVirtual)
        {
            byte[] zeros_bytes = BitConverter.GetBytes(zeros);
            byte[] ones_bytes = BitConverter.GetBytes(ones);
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_FiltCoin);
            cmd.Data[0] = zeros_bytes[1];
            cmd.Data[1] = zeros_bytes[0];
            cmd.Data[2] = ones_bytes[1];
            cmd.Data[3] = ones_bytes[0];
            cmd.ResBits[0] = invert;
            cmd.ResBits[1] = isVirtual;
            ComWriter.SendSyncCommand(cmd);
        }

        /// <summary>
        /// Uses the same layout as the coin filter, with the garage flag in ResBits[1].
        /// </summary>
        private static void SetSensFilterProc(ushort zeros, ushort ones, bool invert, bool isGarage)
        {
            byte[] zeros_bytes = BitConverter.GetBytes(zeros);
            byte[] ones_bytes = BitConverter.GetBytes(ones);
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_FiltSens);
            cmd.Data[0] = zeros_bytes[1];
            cmd.Data[1] = zeros_bytes[0];
            cmd.Data[2] = ones_bytes[1];
            cmd.Data[3] = ones_bytes[0];
            cmd.ResBits[0] = invert;
            cmd.ResBits[1] = isGarage;
            ComWriter.SendSyncCommand(cmd);
        }

        /// <summary>
        /// Only one byte is sent; Convert.ToByte throws OverflowException for counts above 255, so
        /// no command is queued.
        /// </summary>
        private static void SetTrackCountProc(ushort trackCount)
        {
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_TrackQty);
            cmd.Data[0] = Convert.ToByte(trackCount);
            ComWriter.SendSyncCommand(cmd);
        }

        /// <summary>
        /// Sends the same request as GetLpcInfo, with Data[0] set to 1.
        /// </summary>
        public static void GetLpcVers()
        {
            GetLpcInfo(true);
        }

        public static void GetLpcInfo(bool isVers = false)
        {
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_LPC_Diag);
            if (isVers)
                cmd.Data[0] = 1;
            ComWriter.SendSyncCommand(cmd);
        }

        /// <summary>
        /// Race time goes high byte first into Data[0..1] and result time into Data[2..3].
        /// </summary>
        private static void SetRaceTimeProc(ushort race, ushort result)
        {
            byte[] race_bytes = BitConverter.GetBytes(race);
            byte[] result_bytes = BitConverter.GetBytes(result);
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_RaceTime);
            cmd.Data[0] = race_bytes[1];
            cmd.Data[1] = race_bytes[0];
            cmd.Data[2] = result_bytes[1];
            cmd.Data[3] = result_bytes[0];
            ComWriter.SendSyncCommand(cmd);
        }

        
        /// <summary>
        /// Enable flag goes in Data[0], the timeout high byte first in Data[1..2], and the mode in
        /// Data[3]; Convert.ToByte throws if the mode value exceeds 255.
        /// </summary>
        private static void SetDemoProc(bool isEnabledDemo, ushort demoTimeOut, DemoMode demoMode)
        {
            byte[] demoTimeOut_bytes = BitConverter.GetBytes(demoTimeOut);
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_DemoSett);
            cmd.Data[0] = isEnabledDemo ? Convert.ToByte(1) : Convert.ToByte(0);
            cmd.Data[1] = demoTimeOut_bytes[1];
            cmd.Data[2] = demoTimeOut_bytes[0];
            cmd.Data[3] = Convert.ToByte(demoMode);
            ComWriter.SendSyncCommand(cmd);
        }

        /// <summary>
        /// The three flags fill Data[0..2] as 0 or 1, and the roll watchdog goes high byte first
        /// into Data[3..4].
        /// </summary>
        private static void SetRollProc(bool isEnabledRoll, bool isRollAfterRace, bool isRollAfterDemo, ushort rollWatchDog)
        {
            byte[] rollWatchDog_bytes = BitConverter.GetBytes(rollWatchDog);
            CommandMessage cmd = new CommandMessage();
            cmd = CommandMessageHelper.Init(cmd, GeneralCmd.IS_RollSett);
            cmd.Data[0] = isEnabledRoll ? Convert.ToByte(1) : Convert.ToByte(0);
            cmd.Data[1] = isRollAfterRace ? Convert.ToByte(1) : Convert.ToByte(0);
            cmd.Data[2] = isRollAfterDemo ? Convert.ToByte(1) : Convert.ToByte(0);
            cmd.Data[3] = rollWatchDog_bytes[1];
            cmd.Data[4] = rollWatchDog_bytes[0];
            ComWriter.SendSyncCommand(cmd);
        }

        /// <summary>
        /// Codes below 88 are per-track, split by Command / 8 and Command % 8, so Command 19 gives
        /// 2 and 3. In RunMode the run-state handler gets the first chance and returns true when it
        /// consumed the message; otherwise it falls through to the all-state handler.
        /// </summary>
        public static void CommandReceipt(CommandMessage cmd)
        {
            if (cmd.Command < 88)
            {
                int command = cmd.Command / 8;
                int track = cmd.Command % 8;
                if (CurrentState == TerminalState.None && command != (int)TrackCmd.OST_Info___) 
                    return;

                if (CurrentState == TerminalState.RunMode && RunStateTrackCommands(command, track, cmd)) 
                    return;

                AllStateTrackCommands(command, track, cmd);
                return;
            }

            // General codes are renumbered from 0, so Command 108 gives 20. While CurrentState is
            // None, only 20 and 25 go on.
            int generalCommand = cmd.Command - (11 * 8);
            if (CurrentState == TerminalState.None)
            {
                switch (generalCommand)
                {
                    case (int)GeneralCmd.IS_ModeStop:
                    case (int)GeneralCmd.IS_LPC_Diag:
                        break;
                    default:
                        return;
                }
            }

            if (CurrentState == TerminalState.RunMode && RunStateCommands(generalCommand, cmd)) 
                return;

            AllStateCommands(generalCommand, cmd);
        }

        /// <summary>
        /// Returns false for values it does not handle (5, 7 and anything above 9), letting
        /// CommandReceipt pass the message on to AllStateTrackCommands. Handled values below 8 are
        /// acknowledged with SendCheckCommand; 8 and 9 are not.
        /// </summary>
        public static bool RunStateTrackCommands(int command, int track, CommandMessage cmd)
        {
            if (command < 8)
            {
                switch (command)
                {
                    case (int)TrackCmd.OST_Start__:
                        if (StartTrack != null)
                            StartTrack.Invoke(track, BitConverter.ToUInt16(new byte[] { cmd.Data[1], cmd.Data[0] }, 0));
                        ComWriter.SendCheckCommand(cmd);
                        break;
                    case (int)TrackCmd.OST_Finish_:
                        if (StopTrack != null)
                            StopTrack.Invoke(track, Convert.ToUInt16(cmd.Data[0]));
                        ComWriter.SendCheckCommand(cmd);
                        break;
                    case (int)TrackCmd.OST_Sens_1_:
                        if (SetLapData != null)
                            SetLapData.Invoke(track, Convert.ToInt32(cmd.Data[0]), BitConverter.ToUInt16(new byte[] { cmd.Data[2], cmd.Data[1] }, 0), BitConverter.ToUInt16(new byte[] { cmd.Data[4], cmd.Data[3] }, 0));
                        ComWriter.SendCheckCommand(cmd);
                        break;
                    case (int)TrackCmd.OST_Sens_2_:
                        if (SetPosData != null)
                            SetPosData.Invoke(track, BitConverter.ToUInt16(new byte[] { cmd.Data[1], cmd.Data[0] }, 0), BitConverter.ToUInt32(new byte[] { 0, cmd.Data[4], cmd.Data[3], cmd.Data[2] }, 0));
                        ComWriter.SendCheckCommand(cmd);
                        break;
                    case (int)TrackCmd.OST_ClrScr_:
                        if (ClearResult != null)
                            ClearResult.Invoke(track);
                        ComWriter.SendCheckCommand(cmd);
                        break;
                    case (int)TrackCmd.OST_Rolling:
                        if (Rolling != null)
                            Rolling.Invoke(track, cmd.Data[0] != 0);
                        ComWriter.SendCheckCommand(cmd);
                        break;
                    default:
                        return false;
                }
                return true;
            }

            switch (command)
            {
                case (int)TrackCmd.OAT_GreenLt:
                    if (GreenLight != null)
                        GreenLight.Invoke(track, Convert.ToUInt16(cmd.Data[0]));
                    break;
                case (int)TrackCmd.OAT_TimeLft:
                    if (SetCountdown != null)
                        SetCountdown.Invoke(track, BitConverter.ToUInt16(new byte[] { cmd.Data[1], cmd.Data[0] }, 0), cmd.ResBits[0]);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Handles general codes that matter only in RunMode and returns false for the rest, so
        /// AllStateCommands sees them. Codes 11, 16 and 17 are raised without an acknowledgement.
        /// </summary>
        public static bool RunStateCommands(int command, CommandMessage cmd)
        {
            switch (command)
            {
                case (int)GeneralCmd.OS_NewCoin_:
                    if (AddToken != null)
                        AddToken.Invoke(BitConverter.ToUInt16(new byte[] { cmd.Data[1], cmd.Data[0] }, 0));
                    ComWriter.SendCheckCommand(cmd);
                    break;
                case (int)GeneralCmd.OA_SS_Count:
                    if (SyncStartTimeOut != null)
                        SyncStartTimeOut.Invoke(Convert.ToInt16(cmd.Data[0]));
                    break;  
                case (int)GeneralCmd.OS_SS_Clear:
                    if (SyncStartClear != null)
                        SyncStartClear.Invoke();
                    ComWriter.SendCheckCommand(cmd);
                    break;
                // Acknowledges before raising StopedComp, which runs on a thread-pool thread so
                // that the reader thread goes on at once.
                case (int)GeneralCmd.OS_MC_Stop_:
                    ComWriter.SendCheckCommand(cmd);
                    if (StopedComp != null)
                        System.Threading.Tasks.Task.Run(StopedComp);
                    break;
                case (int)GeneralCmd.OA_MC_Green:
                    if (GreenLightComp != null)
                        GreenLightComp.Invoke(Convert.ToUInt16(cmd.Data[0]));
                    break;
                case (int)GeneralCmd.OA_MC_TimeL:
                    if (TimeLeftComp != null)
                        TimeLeftComp.Invoke(BitConverter.ToUInt16(new byte[] { cmd.Data[1], cmd.Data[0] }, 0));
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Only value 5 is handled, and only when LpcInfoTrack has a subscriber; otherwise the
        /// message is neither raised nor acknowledged. Data[0] becomes a TrackState only if
        /// Enum.IsDefined accepts it, else None. Each of Data[1..4] gives true only when it equals
        /// 1.
        /// </summary>
        public static void AllStateTrackCommands(int command, int track, CommandMessage cmd)
        {
            if (command != (int)TrackCmd.OST_Info___)
                return;

            if (LpcInfoTrack != null)
            {
                TrackState state = TrackState.None;
                if (Enum.IsDefined(typeof(TrackState), Convert.ToInt32(cmd.Data[0])))
                    state = (TrackState)Enum.ToObject(typeof(TrackState), (Convert.ToInt32(cmd.Data[0])));
                LpcInfoTrack.Invoke(track, state, cmd.Data[1] == 1, cmd.Data[2] == 1, cmd.Data[3] == 1, cmd.Data[4] == 1, cmd.ResBits[0], cmd.ResBits[1]);
                ComWriter.SendCheckCommand(cmd);
            }
        }

        /// <summary>
        /// Handles codes valid in any state and drives the state changes. Code 0 resets to None,
        /// code 1 and a confirmed 20 set ConfigMode, a confirmed 21 with a known mode byte sets
        /// RunMode, and a confirmed 26 stops the port.
        /// </summary>
        public static void AllStateCommands(int command, CommandMessage cmd)
        {
            switch (command)
            {
                case (int)GeneralCmd.OS_LPC_Init:
                    CurrentState = TerminalState.None;
                    ComWriter.SendCheckCommand(cmd);
                    if (StartInit != null)
                        StartInit.Invoke();
                    break;
                case (int)GeneralCmd.OS_Inc_Code:
                    if (IncorrectCode != null)
                        IncorrectCode.Invoke();
                    CurrentState = TerminalState.ConfigMode;
                    ComWriter.SendCheckCommand(cmd);
                    break;
                case (int)GeneralCmd.OS_LPC_WDOG:
                    if (Watchdog != null)
                        Watchdog.Invoke(Convert.ToUInt16(cmd.Data[0]));
                    ComWriter.SendCheckCommand(cmd);
                    break;
                // The version is built from Data[0], Data[1] and a 16-bit value from Data[2..3]
                // read high byte first; Data[4] is cast straight to LpcState.
                case (int)GeneralCmd.OS_LPC_Inf1:
                    if (LpcInfoVersion != null)
                        LpcInfoVersion.Invoke(new AppVersion(Convert.ToUInt16(cmd.Data[0]), Convert.ToUInt16(cmd.Data[1]), BitConverter.ToUInt16(new byte[] { cmd.Data[3], cmd.Data[2] }, 0)), (LpcState)cmd.Data[4], cmd.ResBits[0], cmd.ResBits[1]);
                    ComWriter.SendCheckCommand(cmd);
                    break;
                // Data[4] counts blocks of 30 days added to Data[3] days, followed by hours,
                // minutes and seconds. Data[0..4] = 10, 20, 5, 3, 2 gives 63 days, 5 h, 20 min, 10
                // s.
                case (int)GeneralCmd.OS_LPC_Inf2:
                    if (LpcInfoTime != null)
                        LpcInfoTime.Invoke(new TimeSpan(Convert.ToInt32(cmd.Data[4] * 30) + Convert.ToInt32(cmd.Data[3]), Convert.ToInt32(cmd.Data[2]), Convert.ToInt32(cmd.Data[1]), Convert.ToInt32(cmd.Data[0])), cmd.ResBits[0], cmd.ResBits[1]);
                    ComWriter.SendCheckCommand(cmd);
                    break;
                case (int)GeneralCmd.OS_LPC_Inf3:
                    if (LpcInfoSyncStart != null)
                        LpcInfoSyncStart.Invoke(cmd.ResBits[0]);
                    ComWriter.SendCheckCommand(cmd);
                    break;
                // StopedTerminal is handed to CheckSyncCommand, and ConfigMode is set only when
                // that call returns true.
                case (int)GeneralCmd.IS_ModeStop:
                    if (!ComWriter.CheckSyncCommand(cmd, StopedTerminal))
                        break;
                    CurrentState = TerminalState.ConfigMode;
                    break;
                // A confirmed reply whose mode byte is neither 0x55 nor 0xAA returns before
                // RunMode is set, leaving CurrentState unchanged.
                case (int)GeneralCmd.IS_ModeRun_:
                    if (!ComWriter.CheckSyncCommand(cmd))
                        break;
                    switch (cmd.Data[4])
                    {
                        case 0x55:
                            if (StartedTerminal != null)
                                StartedTerminal.Invoke(TerminalMode.Active);
                            break;
                        case 0xAA:
                            if (StartedTerminal != null)
                                StartedTerminal.Invoke(TerminalMode.Passive);
                            break;
                        default:
                            return;
                    }
                    CurrentState = TerminalState.RunMode;
                    break;
                // A confirmed reply shuts down the writer, reader and port from within the receive
                // path and resets CurrentState to None.
                case (int)GeneralCmd.IS_SoftISP_:
                    if (!ComWriter.CheckSyncCommand(cmd))
                        break;

                    StopPort();  
                    break;
                case (int)GeneralCmd.IS_MC_Start:
                    if (ComWriter.CheckSyncCommand(cmd) && StartedComp != null)
                        StartedComp.Invoke();
                    break;
                // Any other code, including 25, is only offered to ComWriter.CheckSyncCommand and
                // raises no event.
                default:
                    ComWriter.CheckSyncCommand(cmd);
                    break;
            }
        }
    }
}
