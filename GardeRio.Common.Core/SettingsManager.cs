/*
 * Holds every terminal setting as a typed property, fills each one with a default, and writes them
 * all to Terminal.dat as one encrypted XML element. It reads them back the same way. Values are
 * grouped under five XML sections: ComParams, ConlrollerParams, TerminalParams, AttrModeParams and
 * CompModeParams. SaveTerminal and LoadTerminal must use identical section and element names, or a
 * value is silently left at its default. One RijndaelManaged instance, built once in the
 * constructor, both encrypts and decrypts the file. The lock object `_saveLock` is shared between
 * Save, which hands it to ThreadHelper.SuspendProcess, and SaveTerminal, which passes it to
 * ThreadHelper.ResumeProcess after the file is written.
 */
namespace GardeRio.Common.Core
{
    using GardeRio.Common.Core.Emuns;
    using GardeRio.Common.Core.Utils;
    using GardeRio.Common.Log;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Threading;
    using System.Xml;
    using System.IO.Ports;

    /// <summary>
    /// Settings store with a process-wide instance in Current. Every setting is wrapped in Property
    /// or SelectProperty, so callers read and write through `.Value`.
    /// </summary>
    public class SettingsManager
    {
        /// <summary>
        /// Created when the type is first used. The constructor also builds the key and reads the
        /// entry assembly version, so both happen at that moment.
        /// </summary>
        public static SettingsManager Current = new SettingsManager();

        #region Fields

        private readonly string _sKey = "PLACEHOLDER_SETTINGS_KEY";
        /// <summary>
        /// Lock token passed to ThreadHelper by both Save and SaveTerminal. It pairs the
        /// SuspendProcess call in one with the ResumeProcess call in the other.
        /// </summary>
        private object _saveLock;
        /// <summary>
        /// Allowed serial speeds. The BaudRate validator and its GetValues list both read this same
        /// list, so what is offered and what is accepted always match.
        /// </summary>
        public static readonly List<int> BaudRates = new List<int> { 9600, 19200, 38400, 57600, 115200 };
        /// <summary>
        /// Cipher used for every save and load. Terminal.dat can only be decrypted by an instance
        /// built from the same key bytes.
        /// </summary>
        private readonly RijndaelManaged _key;
        /// <summary>
        /// Last token id passed to AddToken. It lives only in memory and is reset to 0 by
        /// InitializeProperties.
        /// </summary>
        private int _previousToken;
        private Timer _timer;

        #endregion

        #region Init

        public SettingsManager()
        {
            _saveLock = new object();
            // Save starts this timer; its callback SaveTerminal writes the file and releases Save.
            _timer = new Timer(SaveTerminal);
            // The key is 32 bytes, which AES-256 requires. Characters of _sKey are copied one per
            // byte, and positions past the string's length keep their default byte.
            byte[] buffer = new byte[32];
            for (int i = 0; i < _sKey.Length && i < buffer.Length; ++i)
                buffer[i] = Convert.ToByte(_sKey[i]);
            // Only Key is assigned. The IV is whatever RijndaelManaged generates itself, because
            // EncryptedXml stores the IV alongside each ciphertext.
            _key = new RijndaelManaged
                       {
                           Key = buffer
                       };

            // Defaults are set before any load. LoadTerminal then only overwrites values it finds
            // and parses, so every missing one keeps the value set here.
            InitializeProperties();
        }

        /// <summary>
        /// Replaces every property object with a fresh one holding its default. Calling it after
        /// LoadTerminal discards the loaded values and the in-memory token dedupe state.
        /// </summary>
        public void InitializeProperties()
        {
            Property<string>.ValidExp fPortName = x => x != null;
            PortName = new Property<string>(fPortName)
                           {
                               Value = "COM1",
                           };

            // Accepts only entries of BaudRates. For example, 9600 and 115200 pass, and 14400
            // does not.
            Property<int>.ValidExp fBaudRate = x => BaudRates.Contains(x);
            BaudRate = new SelectProperty<int>(fBaudRate)
            {
                Value = 9600,
                GetValues = () => BaudRates,
            };

            Parity = new Property<Parity>
            {
                Value = System.IO.Ports.Parity.None,
            };

            DataBits = new Property<int>
            {
                Value = 8,
            };

            StopBits = new Property<StopBits>
            {
                Value = System.IO.Ports.StopBits.One,
            };

            RepeatDelay = new Property<int>
            {
                Value = 500
            };

            SerialKey = new Property<string>
            {
                Value = "A1",
            };

            OpenTab = new Property<int>
            {
                Value = 1
            };

            TerminalMode = new Property<TerminalMode>
            {
                Value = Emuns.TerminalMode.Выключен
            };

            RunPreviousMode = new Property<bool>
            {
                Value = true
            };

            AutoChoisePort = new Property<bool>
            {
                Value = true
            };

            // TimeLeft and StartTime work as a pair. SaveTerminal stores TimeLeft plus the time
            // elapsed since StartTime, and StartTime is never loaded, so each run starts counting
            // from construction.
            TimeLeft = new Property<TimeSpan>
            {
                Value = new TimeSpan()
            };

            StartTime = new Property<DateTime>
            {
                Value = DateTime.Now
            };

            Property<LogLevel>.ValidExp fLogLevel = x => true;
            AppLogLevel = new SelectProperty<LogLevel>(fLogLevel)
            {
                Value = LogLevel.Debug,
                GetValues = () => new List<LogLevel> { LogLevel.Debug, LogLevel.Info, LogLevel.Force },
            };

            // The bounds cover the whole ushort range, so every ushort satisfies this expression.
            // The same expression is reused below for SensZerosFilter.
            Property<ushort>.ValidExp fCoinLimit = x => x >= 0 && x <= ushort.MaxValue;
            CoinZerosFilter = new Property<ushort>(fCoinLimit)
            {
                Value = 2000,
            };

            // Also spans the full ushort range, and is reused for SensOnesFilter.
            Property<ushort>.ValidExp fDebounceLimit = x => x >= 0 && x <= ushort.MaxValue;
            CoinOnesFilter = new Property<ushort>(fDebounceLimit)
            {
                Value = 10,
            };

            CoinSignalInvert = new Property<bool>
            {
                Value = false,
            };

            
            VirtualCoin = new Property<bool>
            {
                Value = false,
            };

            SensZerosFilter = new Property<ushort>(fCoinLimit)
            {
                Value = 1000,
            };

            SensOnesFilter = new Property<ushort>(fDebounceLimit)
            {
                Value = 1,
            };

            SensSignalInvert = new Property<bool>
            {
                Value = false,
            };

            GarageSens = new Property<bool>
            {
                Value = false,
            };

            // Limits the count to 1–8, matching the GetValues list. No Value is set here; the
            // catch path of LoadTerminal assigns 5 when loading fails.
            Property<ushort>.ValidExp fTrackCount = x => x >= 1 && x <= 8;
            TrackCount = new SelectProperty<ushort>(fTrackCount)
            {
                GetValues = () => new List<ushort> { 1, 2, 3, 4, 5, 6, 7, 8 },
            };

            // Race length must lie between 20 and 600; the default of 180 lies inside that range.
            Property<ushort>.ValidExp fRaceTime = x => x >= 20 && x <= 600;
            RaceTime = new Property<ushort>(fRaceTime)
            {
                Value = 180,
            };

            ResultTimeOut = new Property<ushort>
            {
                Value = 30
            };

            IsEnabledDemo = new Property<bool>
            {
                Value = true,
            };

            IsEnabledRoll = new Property<bool>
            {
                Value = false,
            };

            IsEnabled3D = new Property<bool>
            {
                Value = true,
            };

            // This full-range ushort expression is shared with RollWatchDog below.
            Property<ushort>.ValidExp fDemoTimeOut = x => x >= 0 && x<= ushort.MaxValue;
            DemoTimeOut = new Property<ushort>(fDemoTimeOut)
            {
                Value = 10,
            };

            Property<DemoMode>.ValidExp fDemoMode = x => true;
            // Offers every member of the DemoMode enum, read by reflection through Enum.GetValues,
            // so adding an enum member makes it selectable without changing this code.
            DemoMode = new SelectProperty<DemoMode>(fDemoMode)
            {
                Value = Emuns.DemoMode.Р1,
                GetValues = () => Enum.GetValues(typeof(DemoMode)).Cast<DemoMode>()
            };

            IsRollAfterDemo = new Property<bool>
            {
                Value = true,
            };

            IsRollAfterRace = new Property<bool>
            {
                Value = true,
            };

            RollWatchDog = new Property<ushort>(fDemoTimeOut)
            {
                Value = 40,
            };

            IsSyncStart = new Property<bool>
            {
                Value = true,
            };

            IsClearResult = new Property<bool>
            {
                Value = false
            };

            SyncStartTimeOut = new Property<ushort>
            {
                Value = 5,
            };

            UseLocalComp = new Property<bool>
            {
                Value = true
            };

            // Restricted to 0 or 1, the same two values that GetValues offers.
            Property<ushort>.ValidExp fLocalMode = x => x >= 0 && x<= 1;
            LocalCompMode = new SelectProperty<ushort>(fLocalMode)
                                {
                                    Value = 1,
                                    GetValues = () => new List<ushort> {0,1}
                                };

            Property<ulong>.ValidExp fTokens = x => true;
            // Each counter here receives an EmptyExp that returns false for every value, together
            // with a ValidExp that returns true.
            Property<ulong>.EmptyExp fTokensEmpty = x => false;
            NumberOfTokens = new Property<ulong>(fTokens, fTokensEmpty)
            {
                Value = 0,
            };
            // Starting from 0 means a first token whose id is 0 is treated as a repeat and is not
            // counted.
            _previousToken = 0;
            
            Property<ulong>.ValidExp fComps = x => true;
            Property<ulong>.EmptyExp fCompsEmpty = x => false;
            NumberOfComps = new Property<ulong>(fComps, fCompsEmpty)
            {
                Value = 0,
            };

            // Version parts are read from the entry assembly. Only Major, Minor and Revision are
            // kept, and Build is skipped. Each part must fit 0–65535, or Convert.ToUInt16 throws
            // from inside the constructor.
            Version paVersion = Assembly.GetEntryAssembly().GetName().Version;

            Property<AppVersion>.ValidExp fVersion = x => true;
            Property<AppVersion>.EmptyExp fVersionEmpty = x => false;
            Version = new Property<AppVersion>(fVersion, fVersionEmpty)
                          {
                              Value =
                                  new AppVersion(Convert.ToUInt16(paVersion.Major),
                                  Convert.ToUInt16(paVersion.Minor), Convert.ToUInt16(paVersion.Revision))
                          };

            FullTimeComp = new Property<ushort>
            {
                Value = 180
            };
        }

        #endregion

        #region Properties

        public Property<string> PortName{get;set;}

        public SelectProperty<int> BaudRate { get; set; }
        
        public Property<System.IO.Ports.Parity> Parity { get; set; }
        
        public Property<int> DataBits { get; set; }
        
        public Property<System.IO.Ports.StopBits> StopBits{ get; set; }
        
        public Property<int> RepeatDelay { get; set; }

        public Property<string> SerialKey { get; set; }
        
        public Property<int> OpenTab { get; set; }


        public Property<TerminalMode> TerminalMode { get; set; }
        
        public Property<bool> RunPreviousMode { get; set; }
        
        public Property<bool> AutoChoisePort { get; set; }
        
        public Property<TimeSpan> TimeLeft { get; set; }
        
        public Property<DateTime> StartTime { get; set; }

        public SelectProperty<LogLevel> AppLogLevel { get; set; }


        public Property<ushort> CoinZerosFilter { get; set; }
    
        public Property<ushort> CoinOnesFilter { get; set; }
        
        public Property<bool> CoinSignalInvert { get; set; }
        
        public Property<bool> VirtualCoin { get; set; }
        
        public Property<ushort> SensZerosFilter { get; set; }
        
        public Property<ushort> SensOnesFilter { get; set; }
        
        public Property<bool> SensSignalInvert { get; set; }
       
        public Property<bool> GarageSens { get; set; }
        
        public SelectProperty<ushort> TrackCount { get; set; }


        public Property<ushort> RaceTime { get; set; }
        
        public Property<ushort> ResultTimeOut { get; set; }
        
        public Property<bool> IsEnabledDemo { get; set; }
        
        public Property<bool> IsEnabledRoll { get; set; }
        
        public Property<bool> IsEnabled3D { get; set; }


        public Property<ushort> DemoTimeOut { get; set; }
        

        public SelectProperty<DemoMode> DemoMode { get; set; }
        
        public Property<bool> IsRollAfterDemo { get; set; }
        
        public Property<bool> IsRollAfterRace { get; set; }
        
        public Property<ushort> RollWatchDog { get; set; }
        
        public Property<bool> IsSyncStart { get; set; }
               
        public Property<bool> IsClearResult { get; set; }
        
        public Property<ushort> SyncStartTimeOut { get; set; }
        
        public Property<bool> UseLocalComp { get; set; }
        
        public SelectProperty<ushort> LocalCompMode { get; set; }


        public Property<ulong> NumberOfTokens { get; set; }
        
        public Property<ulong> NumberOfComps { get; set; }
        
        public Property<AppVersion> Version { get; set; }


        public List<uint> DisplayScreens { get; set; }
        
        public Property<ushort> FullTimeComp { get; set; }
        
        #endregion

        #region Methods

        #region Save / Load

        /// <summary>
        /// Counts a token only when its id differs from the previous one, so repeated reports of
        /// the same id are counted once. For example, the ids 7, 7, 8, 7 add 3. The new count
        /// reaches disk only on the next SaveTerminal.
        /// </summary>
        public void AddToken(int token)
        {
            if (token == _previousToken)
                return;
            NumberOfTokens.Value++;
            _previousToken = token;
        }

        /// <summary>
        /// Passes the lock object, a callback and 10000 to ThreadHelper.SuspendProcess. The
        /// callback sets _timer to fire at once and then every 60000 ms.
        /// </summary>
        public void Save()
        {
            ThreadHelper.SuspendProcess(_saveLock, () => _timer.Change(0, 60000),10000);
        }

        /// <summary>
        /// Reads Terminal.dat through LoadTerminal with no alternate path, and ignores its success
        /// flag.
        /// </summary>
        public void Load()
        {
            LoadTerminal();
        }

        /// <summary>
        /// The object parameter lets this method match the TimerCallback delegate. It writes every
        /// current value to Terminal.dat, replacing the previous file content.
        /// </summary>
        public void SaveTerminal(object o)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // The whole tree lives under one Settings root. doc.FirstChild is that root
                // because nothing else is added to the document before it.
                XmlNode settings = doc.AppendChild(doc.CreateElement("Settings"));
                XmlNode child;

                //Сom params
                child = settings.AppendChild(doc.CreateElement("ComParams"));
                // Values are written with ToString. Enums are written by member name and bools as
                // True or False, which the TryParse calls in LoadTerminal read back.
                child.AppendChild(doc.CreateElement("PortName")).AppendChild(doc.CreateTextNode(PortName.Value.ToString()));
                child.AppendChild(doc.CreateElement("BaudRate")).AppendChild(doc.CreateTextNode(BaudRate.Value.ToString()));
                child.AppendChild(doc.CreateElement("Parity")).AppendChild(doc.CreateTextNode(Parity.Value.ToString()));
                child.AppendChild(doc.CreateElement("DataBits")).AppendChild(doc.CreateTextNode(DataBits.Value.ToString()));
                child.AppendChild(doc.CreateElement("StopBits")).AppendChild(doc.CreateTextNode(StopBits.Value.ToString()));
                child.AppendChild(doc.CreateElement("RepeatDelay")).AppendChild(doc.CreateTextNode(RepeatDelay.Value.ToString()));

                //Controller params
                child = settings.AppendChild(doc.CreateElement("ConlrollerParams"));
                // The section name ConlrollerParams is matched letter for letter in LoadTerminal.
                // Changing the spelling in only one place would make every controller value load
                // as its default.
                child.AppendChild(doc.CreateElement("CoinZerosFilter")).AppendChild(doc.CreateTextNode(CoinZerosFilter.Value.ToString()));
                child.AppendChild(doc.CreateElement("CoinOnesFilter")).AppendChild(doc.CreateTextNode(CoinOnesFilter.Value.ToString()));
                child.AppendChild(doc.CreateElement("CoinSignalInvert")).AppendChild(doc.CreateTextNode(CoinSignalInvert.Value.ToString()));
                child.AppendChild(doc.CreateElement("VirtualCoin")).AppendChild(doc.CreateTextNode(VirtualCoin.Value.ToString()));
                child.AppendChild(doc.CreateElement("SensZerosFilter")).AppendChild(doc.CreateTextNode(SensZerosFilter.Value.ToString()));
                child.AppendChild(doc.CreateElement("SensOnesFilter")).AppendChild(doc.CreateTextNode(SensOnesFilter.Value.ToString()));
                child.AppendChild(doc.CreateElement("SensSignalInvert")).AppendChild(doc.CreateTextNode(SensSignalInvert.Value.ToString()));
                child.AppendChild(doc.CreateElement("GarageSens")).AppendChild(doc.CreateTextNode(GarageSens.Value.ToString()));
                child.AppendChild(doc.CreateElement("TrackCount")).AppendChild(doc.CreateTextNode(TrackCount.Value.ToString()));

                //Terminal params
                child = settings.AppendChild(doc.CreateElement("TerminalParams"));
                child.AppendChild(doc.CreateElement("SerialKey")).AppendChild(doc.CreateTextNode(SerialKey.Value.ToString()));
                child.AppendChild(doc.CreateElement("OpenTab")).AppendChild(doc.CreateTextNode(OpenTab.Value.ToString()));
                child.AppendChild(doc.CreateElement("TerminalMode")).AppendChild(doc.CreateTextNode(TerminalMode.Value.ToString()));
                child.AppendChild(doc.CreateElement("RunPreviousMode")).AppendChild(doc.CreateTextNode(RunPreviousMode.Value.ToString()));
                child.AppendChild(doc.CreateElement("AutoChoisePort")).AppendChild(doc.CreateTextNode(AutoChoisePort.Value.ToString()));
                // The value written is the accumulated time, not TimeLeft itself. For example,
                // TimeLeft 01:00:00 with StartTime 30 minutes ago writes 01:30:00. TimeLeft is not
                // updated in memory, so a second save in the same run adds the longer elapsed time
                // to the same base and counts nothing twice.
                child.AppendChild(doc.CreateElement("TimeLeft")).AppendChild(doc.CreateTextNode((TimeLeft.Value + (DateTime.Now - StartTime.Value)).ToString()));
                child.AppendChild(doc.CreateElement("AppLogLevel")).AppendChild(doc.CreateTextNode(AppLogLevel.Value.ToString()));

                //Attr mode params
                child = settings.AppendChild(doc.CreateElement("AttrModeParams"));
                child.AppendChild(doc.CreateElement("RaceTime")).AppendChild(doc.CreateTextNode(RaceTime.Value.ToString()));
                child.AppendChild(doc.CreateElement("ResultTimeOut")).AppendChild(doc.CreateTextNode(ResultTimeOut.Value.ToString()));
                child.AppendChild(doc.CreateElement("IsEnabledDemo")).AppendChild(doc.CreateTextNode(IsEnabledDemo.Value.ToString()));
                child.AppendChild(doc.CreateElement("IsEnabledRoll")).AppendChild(doc.CreateTextNode(IsEnabledRoll.Value.ToString()));
                child.AppendChild(doc.CreateElement("IsEnabled3D")).AppendChild(doc.CreateTextNode(IsEnabled3D.Value.ToString()));
                child.AppendChild(doc.CreateElement("DemoTimeOut")).AppendChild(doc.CreateTextNode(DemoTimeOut.Value.ToString()));
                child.AppendChild(doc.CreateElement("DemoMode")).AppendChild(doc.CreateTextNode(DemoMode.Value.ToString()));
                child.AppendChild(doc.CreateElement("IsRollAfterDemo")).AppendChild(doc.CreateTextNode(IsRollAfterDemo.Value.ToString()));
                child.AppendChild(doc.CreateElement("IsRollAfterRace")).AppendChild(doc.CreateTextNode(IsRollAfterRace.Value.ToString()));
                child.AppendChild(doc.CreateElement("RollWatchDog")).AppendChild(doc.CreateTextNode(RollWatchDog.Value.ToString()));
                child.AppendChild(doc.CreateElement("IsSyncStart")).AppendChild(doc.CreateTextNode(IsSyncStart.Value.ToString()));
                child.AppendChild(doc.CreateElement("IsClearResult")).AppendChild(doc.CreateTextNode(IsClearResult.Value.ToString()));
                child.AppendChild(doc.CreateElement("SyncStartTimeOut")).AppendChild(doc.CreateTextNode(SyncStartTimeOut.Value.ToString()));
                child.AppendChild(doc.CreateElement("UseLocalComp")).AppendChild(doc.CreateTextNode(UseLocalComp.Value.ToString()));
                child.AppendChild(doc.CreateElement("LocalCompMode")).AppendChild(doc.CreateTextNode(LocalCompMode.Value.ToString()));
                // The token counter is saved inside AttrModeParams, and LoadTerminal reads it from
                // the same section.
                child.AppendChild(doc.CreateElement("NumberOfTokens")).AppendChild(doc.CreateTextNode(NumberOfTokens.Value.ToString()));

                //Comp mode params
                child = settings.AppendChild(doc.CreateElement("CompModeParams"));
                child.AppendChild(doc.CreateElement("NumberOfComps")).AppendChild(doc.CreateTextNode(NumberOfComps.Value.ToString()));
                
                // A null second argument selects this terminal's own file, unlike ImportTerminal,
                // which passes another path when reading.
                using (FileStream fStream = AltFileHelper.OpenFileWrite("Terminal.dat", null))
                {
                    // Only the encrypted bytes of the Settings element are written, with no XML
                    // wrapper. DecryptByte must therefore rebuild the EncryptedData description
                    // itself.
                    byte[] b = EncryptByte(doc.FirstChild as XmlElement, _key);
                    fStream.Write(b, 0, b.Length);
                    fStream.Close();
                }

                // Releases the lock passed to SuspendProcess. It is reached only after the file
                // has been written.
                ThreadHelper.ResumeProcess(_saveLock);
            }
            catch (Exception ex)
            {
                // Every failure, whether building the XML, opening the file or encrypting, is
                // logged and swallowed, so the caller never sees an exception.
                LogManager.Log(LogLevel.Warning, "Сохранение параметров", "Ошибка: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when the file decrypts into a Settings element and no exception
        /// occurs. Values are applied one at a time, so a failure partway keeps those already
        /// applied. A non-null exeFile reads another installation's file.
        /// </summary>
        public bool LoadTerminal(string exeFile = null)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // Creates a temporary Settings element that DecryptByte replaces with the
                // decrypted element. FirstChild is therefore the node that gets swapped.
                doc.AppendChild(doc.CreateElement("Settings"));
                byte[] data;
                using (FileStream fStream = AltFileHelper.OpenFileRead("Terminal.dat", exeFile))
                {
                    data = new byte[fStream.Length];
                    // The whole file is read as one ciphertext block. Its length is converted with
                    // Convert.ToInt32, which throws for files over int.MaxValue bytes.
                    fStream.Read(data, 0, Convert.ToInt32(fStream.Length));
                    fStream.Close();

                    // A wrong key or a damaged file makes DecryptData throw, which leads to the
                    // catch block below.
                    DecryptByte(doc.FirstChild as XmlElement, data, _key);
                }

                XmlElement settings = doc["Settings"];
                // Reached when the decrypted element is not named Settings. It returns false
                // without the BaudRate and TrackCount assignments that the other exits make.
                if (settings == null)
                    return false;
                XmlNode child;

                //Com params
                child = settings["ComParams"];
                if (child != null)
                {
                    XmlElement portName = child["PortName"];
                    // An element with no text, such as an empty PortName tag, has a null
                    // FirstChild. Reading .Value then throws, and the catch path ends the whole
                    // load at that point.
                    if (portName != null)
                        PortName.Value = portName.FirstChild.Value;

                    XmlElement baudRate = child["BaudRate"];
                    int i;
                    // Each value is applied only when its element exists and parses. Otherwise the
                    // default from InitializeProperties, or an earlier loaded value, stays.
                    if (baudRate != null && int.TryParse(baudRate.FirstChild.Value, out i))
                        BaudRate.Value = i;

                    System.IO.Ports.Parity parity;
                    XmlElement xmlParity = child["Parity"];
                    // Enum.TryParse accepts the member names that SaveTerminal writes through
                    // ToString, such as None or One.
                    if (xmlParity != null && Enum.TryParse(xmlParity.FirstChild.Value, out parity))
                        Parity.Value = parity;

                    XmlElement dataBits = child["DataBits"];
                    if (dataBits != null && int.TryParse(dataBits.FirstChild.Value, out i))
                        DataBits.Value = i;

                    System.IO.Ports.StopBits stopBits;
                    XmlElement xmlStopBits = child["StopBits"];
                    if (xmlStopBits != null && Enum.TryParse(xmlStopBits.FirstChild.Value, out stopBits))
                        StopBits.Value = stopBits;

                    XmlElement repeatDelay = child["RepeatDelay"];
                    if (repeatDelay != null && int.TryParse(repeatDelay.FirstChild.Value, out i))
                        RepeatDelay.Value = i;
                }

                //Controller params
                child = settings["ConlrollerParams"];
                if (child != null)
                {
                    XmlElement coinZerosFilter = child["CoinZerosFilter"];
                    ushort j;
                    if (coinZerosFilter != null && ushort.TryParse(coinZerosFilter.FirstChild.Value, out j))
                        CoinZerosFilter.Value = j;

                    XmlElement coinOnesFilter = child["CoinOnesFilter"];
                    if (coinOnesFilter != null && ushort.TryParse(coinOnesFilter.FirstChild.Value, out j))
                        CoinOnesFilter.Value = j;

                    XmlElement coinSignalInvert = child["CoinSignalInvert"];
                    bool d;
                    if (coinSignalInvert != null && bool.TryParse(coinSignalInvert.FirstChild.Value, out d))
                        CoinSignalInvert.Value = d;
                    XmlElement virtualCoin = child["VirtualCoin"];
                    if (virtualCoin != null && bool.TryParse(virtualCoin.FirstChild.Value, out d))
                        VirtualCoin.Value = d;

                    XmlElement sensZerosFilter = child["SensZerosFilter"];
                    if (sensZerosFilter != null && ushort.TryParse(sensZerosFilter.FirstChild.Value, out j))
                        SensZerosFilter.Value = j;

                    XmlElement sensOnesFilter = child["SensOnesFilter"];
                    if (sensOnesFilter != null && ushort.TryParse(sensOnesFilter.FirstChild.Value, out j))
                        SensOnesFilter.Value = j;

                    XmlElement sensSignalInvert = child["SensSignalInvert"];
                    if (sensSignalInvert != null && bool.TryParse(sensSignalInvert.FirstChild.Value, out d))
                        SensSignalInvert.Value = d;

                    XmlElement garageSens = child["GarageSens"];
                    if (garageSens != null && bool.TryParse(garageSens.FirstChild.Value, out d))
                        GarageSens.Value = d;

                    XmlElement trackCount = child["TrackCount"];
                    // TrackCount is applied here on success. It is set to 5 only in the catch
                    // path.
                    if (trackCount != null && ushort.TryParse(trackCount.FirstChild.Value, out j))
                        TrackCount.Value = j;
                }

                //App params
                child = settings["TerminalParams"];
                if (child != null)
                {
                    XmlElement serialKey = child["SerialKey"];
                    if (serialKey != null)
                        SerialKey.Value = serialKey.FirstChild.Value;

                    XmlElement openTab = child["OpenTab"];
                    int i;
                    if (openTab != null && int.TryParse(openTab.FirstChild.Value, out i))
                        OpenTab.Value = i;

                    XmlElement terminalMode = child["TerminalMode"];
                    TerminalMode terminalModeValue;
                    if (terminalMode != null && Enum.TryParse(terminalMode.FirstChild.Value, out terminalModeValue))
                        TerminalMode.Value = terminalModeValue;

                    XmlElement runPreviousMode = child["RunPreviousMode"];
                    bool b;
                    if (runPreviousMode != null && bool.TryParse(runPreviousMode.FirstChild.Value, out b))
                        RunPreviousMode.Value = b;

                    XmlElement autoChoisePort = child["AutoChoisePort"];
                    if (autoChoisePort != null && bool.TryParse(autoChoisePort.FirstChild.Value, out b))
                        AutoChoisePort.Value = b;

                    XmlElement timeLeft = child["TimeLeft"];
                    TimeSpan timeSpan;
                    // Loads the accumulated time saved by SaveTerminal. StartTime stays at
                    // construction time, so the next save adds only this run's elapsed time.
                    if (timeLeft != null && TimeSpan.TryParse(timeLeft.FirstChild.Value, out timeSpan))
                        TimeLeft.Value = timeSpan;

                    XmlElement appLogLevel = child["AppLogLevel"];
                    LogLevel appLogLevelValue;
                    if (appLogLevel != null && Enum.TryParse(appLogLevel.FirstChild.Value, out appLogLevelValue))
                        AppLogLevel.Value = appLogLevelValue;
                }

                //Attr mode params
                child = settings["AttrModeParams"];
                if (child != null)
                {
                    XmlElement raceTime = child["RaceTime"];
                    ushort j;
                    if (raceTime != null && ushort.TryParse(raceTime.FirstChild.Value, out j))
                        RaceTime.Value = j;

                    XmlElement resultTimeOut = child["ResultTimeOut"];
                    if (resultTimeOut != null && ushort.TryParse(resultTimeOut.FirstChild.Value, out j))
                        ResultTimeOut.Value = j;

                    XmlElement isEnabledDemo = child["IsEnabledDemo"];
                    bool b;
                    if (isEnabledDemo != null && bool.TryParse(isEnabledDemo.FirstChild.Value, out b))
                        IsEnabledDemo.Value = b;

                    XmlElement isEnabledRoll = child["IsEnabledRoll"];
                    if (isEnabledRoll != null && bool.TryParse(isEnabledRoll.FirstChild.Value, out b))
                        IsEnabledRoll.Value = b;

                    XmlElement isEnabled3D = child["IsEnabled3D"];
                    if (isEnabled3D != null && bool.TryParse(isEnabled3D.FirstChild.Value, out b))
                        IsEnabled3D.Value = b;

                    XmlElement demoTimeOut = child["DemoTimeOut"];
                    if (demoTimeOut != null && ushort.TryParse(demoTimeOut.FirstChild.Value, out j))
                        DemoTimeOut.Value = j;

                    XmlElement demoMode = child["DemoMode"];
                    DemoMode demoModeValue;
                    if (demoMode != null && Enum.TryParse(demoMode.FirstChild.Value, out demoModeValue))
                        DemoMode.Value = demoModeValue;

                    XmlElement isRollAfterDemo = child["IsRollAfterDemo"];
                    if (isRollAfterDemo != null && bool.TryParse(isRollAfterDemo.FirstChild.Value, out b))
                        IsRollAfterDemo.Value = b;

                    XmlElement isRollAfterRace = child["IsRollAfterRace"];
                    if (isRollAfterRace != null && bool.TryParse(isRollAfterRace.FirstChild.Value, out b))
                        IsRollAfterRace.Value = b;

                    XmlElement rollWatchDog = child["RollWatchDog"];
                    if (rollWatchDog != null && ushort.TryParse(rollWatchDog.FirstChild.Value, out j))
                        RollWatchDog.Value = j;

                    XmlElement isSyncStart = child["IsSyncStart"];
                    if (isSyncStart != null && bool.TryParse(isSyncStart.FirstChild.Value, out b))
                        IsSyncStart.Value = b;

                    XmlElement isClearResult = child["IsClearResult"];
                    if (isClearResult != null && bool.TryParse(isClearResult.FirstChild.Value, out b))
                        IsClearResult.Value = b;

                    XmlElement syncStartTimeOut = child["SyncStartTimeOut"];
                    if (syncStartTimeOut != null && ushort.TryParse(syncStartTimeOut.FirstChild.Value, out j))
                        SyncStartTimeOut.Value = j;

                    XmlElement useLocalComp = child["UseLocalComp"];
                    if (useLocalComp != null && bool.TryParse(useLocalComp.FirstChild.Value, out b))
                        UseLocalComp.Value = b;

                    XmlElement localCompMode = child["LocalCompMode"];
                    if (localCompMode != null && ushort.TryParse(localCompMode.FirstChild.Value, out j))
                        LocalCompMode.Value = j;

                    XmlElement numberOfTokens = child["NumberOfTokens"];
                    ulong numberOfTokensValue;
                    // The token counter is read from AttrModeParams, matching where SaveTerminal
                    // writes it.
                    if (numberOfTokens != null && ulong.TryParse(numberOfTokens.FirstChild.Value, out numberOfTokensValue))
                        NumberOfTokens.Value = numberOfTokensValue;
                }

                //Comp mode params
                child = settings["CompModeParams"];
                if (child != null)
                {
                    XmlElement numberOfComps = child["NumberOfComps"];
                    if (numberOfComps != null)
                    {
                        ulong j;
                        // A value that fails to parse leaves NumberOfComps unchanged rather than
                        // raising an error.
                        if (ulong.TryParse(numberOfComps.FirstChild.Value, out j))
                        {
                            NumberOfComps.Value = j;
                        }
                    }
                }

                // Every successful load ends by setting BaudRate to 115200, whatever the file
                // held, so the saved BaudRate never takes effect after loading.
                BaudRate.Value = 115200;

                return true;
            }
            catch (Exception ex)
            {
                // Reached on a missing file, failed decryption or an empty element. Values already
                // applied are kept, BaudRate and TrackCount are set, and false is returned.
                LogManager.Log(LogLevel.Warning, "Загрузка параметров", "Ошибка: {0}", ex.Message);
                BaudRate.Value = 115200;
                TrackCount.Value = 5;
                return false;
            }
            
        }

        /// <summary>
        /// Reads settings from the path given as exeFile. On success it writes them straight back
        /// to this terminal's own Terminal.dat. On failure nothing is saved, though values read
        /// before the error stay in memory.
        /// </summary>
        public void ImportTerminal(string exeFile)
        {
            if(LoadTerminal(exeFile))
            {
                LogManager.Log(LogLevel.Debug, "Импорт параметров", "Импорт выполнен успешно");
                // SaveTerminal receives null because it ignores its argument.
                SaveTerminal(null);
            }
            else
            {
                LogManager.Log(LogLevel.Debug, "Импорт параметров", "Импорт не выполнен. Ошибка формата.");
            }
        }
        #endregion

        #region Encryption
        /// <summary>
        /// Encrypts the element inside its own document and replaces it with an EncryptedData
        /// element that names AES-256. A null element leaves the document untouched.
        /// </summary>
        public static void Encrypt(XmlElement element, SymmetricAlgorithm key)
        {
            if (element == null)
                return;
            EncryptedXml exml = new EncryptedXml();
            // Passing false encrypts the whole element, including its tag, rather than only its
            // content. The returned bytes carry the IV ahead of the ciphertext.
            byte[] rgbsoutput = exml.EncryptData(element, key, false);
            EncryptedData ed = new EncryptedData
                         {
                             Type = EncryptedXml.XmlEncElementUrl,
                             EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256Url),
                             CipherData = {CipherValue = rgbsoutput}
                         };
            // Passing false replaces the whole element, mirroring the false used above.
            EncryptedXml.ReplaceElement(element, ed, false);
        }

        /// <summary>
        /// Reverses Encrypt. The element must be an EncryptedData element; its cipher value is
        /// decrypted and the original element is put back in its place.
        /// </summary>
        public static void Decrypt(XmlElement element, SymmetricAlgorithm key)
        {
            if (element == null)
                return;
            EncryptedData data = new EncryptedData();
            data.LoadXml(element);
            EncryptedXml exml = new EncryptedXml();
            byte[] rgbsoutput = exml.DecryptData(data, key);
            // ReplaceData parses the decrypted bytes as XML and swaps them in where the
            // EncryptedData element stood.
            exml.ReplaceData(element, rgbsoutput);
        }

        /// <summary>
        /// Same encryption as Encrypt, but only the raw bytes are returned and the document is left
        /// unchanged. A null element gives an empty array.
        /// </summary>
        public static byte[] EncryptByte(XmlElement element, SymmetricAlgorithm key)
        {
            if (element == null)
                return new byte[0];
            EncryptedXml exml = new EncryptedXml();
            return exml.EncryptData(element, key, false);
        }

        /// <summary>
        /// Rebuilds the EncryptedData description around raw bytes from EncryptByte, decrypts them,
        /// and replaces element with the result. Unlike the other three methods, it has no null
        /// check.
        /// </summary>
        public static void DecryptByte(XmlElement element, byte[] data, SymmetricAlgorithm key)
        {
            // Type and EncryptionMethod must match what EncryptByte produced. The AES-256 method
            // tells DecryptData the IV size to read from the front of data.
            EncryptedData ed = new EncryptedData
                               {
                                   Type = EncryptedXml.XmlEncElementUrl,
                                   EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256Url),
                                   CipherData = {CipherValue = data}
                               };
            EncryptedXml exml = new EncryptedXml();
            // The IV comes from the start of data, not from key.IV, so this works even though a
            // new IV was generated for each encryption.
            byte[] rgbsoutput = exml.DecryptData(ed, key);
            exml.ReplaceData(element, rgbsoutput);
        }

        #endregion
        #endregion
    }
}
