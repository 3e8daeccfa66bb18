/*
 * K2: lap-time and lap-count records per model class and race time in Records.xml.
 */
using System;
using System.IO;
using GardeRio.Common.Core;
using Xunit;

namespace GardeRio.Tests.Common
{
    public class RecordsTests
    {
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
            var records = Loaded("K2");
            records.AddLapTime(TimeSpan.FromSeconds(40));
            records.AddNumLaps(12);
            records.AddLapTime(TimeSpan.FromSeconds(45));
            records.AddNumLaps(10);

            var back = Loaded("K2");
            Assert.Equal((TimeSpan.FromSeconds(40), 12), (back.LapTime.Value, back.NumLaps.Value));
            Assert.Equal((1, 1), (back.LapTimeRecords.Count, back.NumLapsRecords.Count));

            // deleting drops the newest record, here the faster one
            records.AddLapTime(TimeSpan.FromSeconds(38));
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
            Loaded("A").AddLapTime(TimeSpan.FromSeconds(30));
            Loaded("B").AddNumLaps(5);
            Loaded("B", 240).AddNumLaps(7);
            Loaded("B").AddLapTime(TimeSpan.FromSeconds(35));

            Assert.Equal(TimeSpan.FromSeconds(30), Loaded("A").LapTime.Value);
            Assert.Equal((TimeSpan.FromSeconds(35), 5), (Loaded("B").LapTime.Value, Loaded("B").NumLaps.Value));
            Assert.Equal(7, Loaded("B", 240).NumLaps.Value);
        }
    }
}
