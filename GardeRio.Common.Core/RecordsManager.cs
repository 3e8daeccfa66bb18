/*
 * Keeps the best lap time and the most laps for one model class, logs each new best with the
 * moment it was set, and stores both in Records.xml. Lap times are filed under the model class
 * alone, and lap counts under the model class and the race time, which follows the race time
 * setting. The Add methods accept only an improvement and save at once; the Del methods drop the
 * newest record, save, and reload so the current best falls back to the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GardeRio.Common.Log;

namespace GardeRio.Common.Core
{
    public class RecordsManager
    {
        #region Свойства

        public string ModelClass { get; set; }
        public uint RaceTime { get; set; }
        /// <summary>
        /// Record history keyed by the moment each record was set; the current bests in NumLaps and
        /// LapTime are derived from these.
        /// </summary>
        public Dictionary<DateTime, int> NumLapsRecords { get; set; }
        public Dictionary<DateTime, TimeSpan> LapTimeRecords { get; set; }

        public Property<int> NumLaps { get; set; }
        public Property<TimeSpan> LapTime { get; set; }

        #endregion

        #region Конструктор

        public RecordsManager()
        {
            InitializeProperties();
            // Subscribing before Refresh lets any notification Refresh raises reach this handler,
            // so RaceTime takes the setting's present value at once.
            SettingsManager.Current.RaceTime.ValueChanged += time => RaceTime = time;
            SettingsManager.Current.RaceTime.Refresh();
        }

        public void InitializeProperties()
        {
            NumLapsRecords = new Dictionary<DateTime, int>();
            LapTimeRecords = new Dictionary<DateTime, TimeSpan>();
            NumLaps = new Property<int>() { Value = 0 };
            // 59.999 seconds is the starting best lap time, so only a faster lap counts as a first
            // record; Load falls back to the same value when no lap times are stored.
            LapTime = new Property<TimeSpan>() { Value = new TimeSpan(0, 0, 0, 59, 999) };
        }

        #endregion

        #region DeleteLaptime/NumLaps_Records

        /// <summary>
        /// Удаление рекорда времени круга.
        /// </summary>
        public void DelLapTime()
        {
            if (LapTimeRecords.Count > 0)
            {
                // The newest record is removed, not the best one; the reload then sets LapTime to
                // the fastest remaining time, e.g. records of 40 s at 10:00 and 38 s at 10:05
                // leave 40 s.
                var last = LapTimeRecords.OrderByDescending(r => r.Key).FirstOrDefault();
                LapTimeRecords.Remove(last.Key);
                this.Save();
                this.Load();
            }
        }

        /// <summary>
        /// Добавление рекорда времени круга.
        /// </summary>
        /// <param name="lapTime">Время круга.</param>
        public void AddLapTime(TimeSpan lapTime)
        {
            // Only a strictly faster time counts; an equal time is not a new record.
            if (lapTime < LapTime.Value)
            {
                LapTimeRecords.Add(DateTime.Now, lapTime);
                LapTime.Value = lapTime;
                this.Save();
            }
        }

        /// <summary>
        /// Удаление рекорда количества кругов.
        /// </summary>
        public void DelNumLaps()
        {
            if (NumLapsRecords.Count > 0)
            {
                var last = NumLapsRecords.OrderByDescending(r => r.Key).FirstOrDefault();
                NumLapsRecords.Remove(last.Key);
                this.Save();
                this.Load();
            }
        }

        /// <summary>
        /// Добавление рекорда количества кругов.
        /// </summary>
        /// <param name="numLaps">Количество кругов.</param>
        public void AddNumLaps(int numLaps)
        {
            // Only strictly more laps count; NumLaps starts at 0, so any positive count is a first
            // record.
            if (numLaps > NumLaps.Value)
            {
                NumLapsRecords.Add(DateTime.Now, numLaps);
                NumLaps.Value = numLaps;
                this.Save();
            }
        }

        #endregion

        #region Сохранение/Загрузка Рекордов

        /// <summary>
        /// Запись рекордов в файл Records.xml.
        /// </summary>
        public void Save()
        {
            // Failures are logged, not thrown, so callers get no sign that the file was not
            // written.
            try
            {
                // The file is read first, so the records of other model classes and race times
                // are kept.
                var doc = new XmlDocument();
                if (System.IO.File.Exists("Records.xml"))
                    doc.Load("Records.xml");
                var records = doc["Records"] ?? doc.AppendChild(doc.CreateElement("Records"));
                var modelClass = (XmlElement)records.SelectSingleNode("ModelClass[@value='" + ModelClass + "']");
                if (modelClass == null)
                {
                    modelClass = (XmlElement)records.AppendChild(doc.CreateElement("ModelClass"));
                    modelClass.Attributes.Append(doc.CreateAttribute("value")).Value =
                        ModelClass;
                }
                var lapTimes = modelClass["LapTimes"] ?? modelClass.AppendChild(doc.CreateElement("LapTimes"));
                lapTimes.RemoveAll();
                foreach (var lt in LapTimeRecords)
                {
                    // Dates are written in the round-trip format, so records set within one second
                    // keep distinct keys and Load parses them back in any culture.
                    var lTime = lapTimes.PrependChild(doc.CreateElement("LapTime"));
                    lTime.Attributes.Append(doc.CreateAttribute("date")).Value = lt.Key.ToString("o");
                    lTime.Attributes.Append(doc.CreateAttribute("time")).Value = lt.Value.ToString();
                }
                var raceTime = modelClass.SelectSingleNode("RaceTime[@value='" + RaceTime + "']") ??
                                  modelClass.AppendChild(doc.CreateElement("RaceTime"));
                raceTime.RemoveAll();
                raceTime.Attributes.Append(doc.CreateAttribute("value")).Value =
                    RaceTime.ToString();
                foreach (var nl in NumLapsRecords)
                {
                    var nLaps = raceTime.PrependChild(doc.CreateElement("NumLaps"));
                    nLaps.Attributes.Append(doc.CreateAttribute("date")).Value = nl.Key.ToString("o");
                    nLaps.Attributes.Append(doc.CreateAttribute("laps")).Value = nl.Value.ToString();
                }
                // Records.xml is a relative path, so the file is written to the process's current
                // directory.
                doc.Save("Records.xml");
            }
            catch (Exception ex)
            {
                LogManager.Log(LogLevel.Error, "Сохранение рекордов", "Ошибка: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Чтение рекордов из файла Records.xml.
        /// </summary>
        public void Load()
        {
            try
            {
                var doc = new XmlDocument(); //loading the doc "records.xml
                doc.Load("Records.xml");
                // Lap counts are read only for the current ModelClass and RaceTime, so records
                // from another race length are not loaded.
                var nodes =
                    doc.SelectNodes("Records/ModelClass[@value='" + ModelClass +
                                     "']/RaceTime[@value='" + RaceTime + "']/NumLaps");
                if (nodes == null) return;
                // An entry that does not parse is skipped and a repeated date keeps the last one,
                // so the other records still load and the next Save keeps them.
                NumLapsRecords.Clear();
                foreach (XmlNode node in nodes)
                    if (DateTime.TryParse(node.Attributes["date"]?.Value, out var date) &&
                        Int32.TryParse(node.Attributes["laps"]?.Value, out var laps))
                        NumLapsRecords[date] = laps;
                // The best count is the largest stored value, or 0 when there are none.
                NumLaps.Value = NumLapsRecords.Count > 0 ? NumLapsRecords.Max(nl => nl.Value) : 0;
                var ltNodes = doc.SelectNodes("Records/ModelClass[@value='" + ModelClass + "']/LapTimes/LapTime");
                if (ltNodes == null) return;
                LapTimeRecords.Clear();
                foreach (XmlNode ltNode in ltNodes)
                    if (DateTime.TryParse(ltNode.Attributes["date"]?.Value, out var date) &&
                        TimeSpan.TryParse(ltNode.Attributes["time"]?.Value, out var time))
                        LapTimeRecords[date] = time;
                LapTime.Value = LapTimeRecords.Count > 0 ? LapTimeRecords.Min(lt => lt.Value) : new TimeSpan(0,0,0,59,999);
            }
            catch (Exception ex)
            {
                LogManager.Log(LogLevel.Error, "Загрузка рекордов", "Ошибка: {0}", ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Shared instance created on first use of the type; creating it also subscribes to the
        /// race time setting.
        /// </summary>
        public static RecordsManager Current = new RecordsManager();
    }
}
