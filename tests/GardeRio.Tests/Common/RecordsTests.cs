/*
 * K2: lap-time and lap-count records per model class and race time in Records.xml.
 */
using System;
using System.IO;
using GardeRio.Common.Core;
using Xunit;

namespace GardeRio.Tests.Common
{
    /// <summary>
    /// Each test first deletes Records.xml in the working folder, so it starts without saved
    /// records.
    /// </summary>
    public class RecordsTests
    {
        /// <summary>
        /// ModelClass and RaceTime are set before Load, so Load reads the section for that class
        /// and time. The race time defaults to 180.
        /// </summary>
        private static RecordsManager Loaded(string modelClass, uint raceTime = 180)
        {
            var records = new RecordsManager { ModelClass = modelClass, RaceTime = raceTime };
            records.Load();
            return records;
        }

        [Fact]
        public void BetterRecordsAreKeptAndSavedWorseAreNot()
        {
            File.Delete("Records.xml");
            // 45 s is slower than 40 s, and 10 laps are fewer than 12. So only the first time and
            // the first count become records.
            var records = Loaded("K2");
            records.AddLapTime(TimeSpan.FromSeconds(40));
            records.AddNumLaps(12);
            records.AddLapTime(TimeSpan.FromSeconds(45));
            records.AddNumLaps(10);

            // A second manager loaded from the file shows that the records were saved, not only
            // kept in memory.
            var back = Loaded("K2");
            Assert.Equal((TimeSpan.FromSeconds(40), 12), (back.LapTime.Value, back.NumLaps.Value));
            Assert.Equal((1, 1), (back.LapTimeRecords.Count, back.NumLapsRecords.Count));

            // deleting drops the newest record, here the faster one
            records.AddLapTime(TimeSpan.FromSeconds(38));
            // 38 s beats 40 s and is added. DelLapTime then removes it and 40 s is the best again.
            // 14 laps and DelNumLaps do the same for the lap count.
            records.DelLapTime();
            records.AddNumLaps(14);
            records.DelNumLaps();
            back = Loaded("K2");
            Assert.Equal((TimeSpan.FromSeconds(40), 12), (back.LapTime.Value, back.NumLaps.Value));
        }

        [Fact]
        public void ModelClassesAndRaceTimesSurviveEachOthersSaves()
        {
            File.Delete("Records.xml");
            // Each Loaded call makes a new manager, so each save has to keep the sections written
            // by the calls before it.
            Loaded("A").AddLapTime(TimeSpan.FromSeconds(30));
            Loaded("B").AddNumLaps(5);
            // Class B at race time 240 has its own records, apart from class B at 180.
            Loaded("B", 240).AddNumLaps(7);
            Loaded("B").AddLapTime(TimeSpan.FromSeconds(35));

            Assert.Equal(TimeSpan.FromSeconds(30), Loaded("A").LapTime.Value);
            // B's lap time and lap count at 180 come from two separate saves, so the later save
            // must not wipe out the earlier one.
            Assert.Equal((TimeSpan.FromSeconds(35), 5), (Loaded("B").LapTime.Value, Loaded("B").NumLaps.Value));
            Assert.Equal(7, Loaded("B", 240).NumLaps.Value);
        }

        [Fact]
        public void RecordsOfOneSecondAndUnreadableEntriesLoseNoOtherRecord()
        {
            File.Delete("Records.xml");
            var records = Loaded("C");
            records.AddLapTime(TimeSpan.FromSeconds(40));
            records.AddLapTime(TimeSpan.FromSeconds(38));
            // 38 s after 40 s is kept as a second record. LapTime shows the best, 38 s, and the
            // count is 2.
            Assert.Equal((TimeSpan.FromSeconds(38), 2), (Loaded("C").LapTime.Value, Loaded("C").LapTimeRecords.Count));

            // an entry that does not parse is skipped; the others load and are saved again
            File.WriteAllText("Records.xml", "<Records><ModelClass value='D'><LapTimes>" +
                "<LapTime date='never' time='00:00:30' /><LapTime date='2026-01-02T10:00:00' time='00:00:41' />" +
                "</LapTimes></ModelClass></Records>");
            // The date 'never' does not parse, so only the 41 s entry loads.
            records = Loaded("D");
            Assert.Equal(TimeSpan.FromSeconds(41), records.LapTime.Value);
            records.AddLapTime(TimeSpan.FromSeconds(39));
            // Adding 39 s saves the file. Reloading finds two records, 41 s and 39 s.
            Assert.Equal(2, Loaded("D").LapTimeRecords.Count);
        }
    }
}
