/*
 * C6 qualification: racers entered with their starting order, the next racer to drive, laps kept
 * as best and second best time, and the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeRio.RaceManager.Core.ObjectLogic;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.ObjectModel;
using Xunit;

namespace GardeRio.Tests.Core
{
    public class QualificationTests
    {
        public QualificationTests()
        {
            CoreDb.Start();
        }

        /// <summary>
        /// Lap times in these tests are whole or fractional seconds, so S turns each one into the
        /// TimeSpan that AddLap and the time properties use.
        /// </summary>
        private static TimeSpan S(double seconds) => TimeSpan.FromSeconds(seconds);

        [Fact]
        public void RacersDriveInStartingOrderAndRankByBestThenSecondTime()
        {
            // The competition is created first because the qualification is linked to it through
            // CompId, and Create on the qualification needs that Id.
            var comp = Competition.New();
            comp.Desc = CoreDb.Unique("Qual");
            comp.Create();
            var qual = QualificationManager.Instance.CreateInstance();
            qual.CompId = comp.Id;
            qual.Create();
            Assert.Equal(qual.Id, QualificationManager.Instance.GetFromComp(comp).Id);
            Assert.Contains(Qualification.SelectActive(), q => q.Id == qual.Id);

            // The racers are added out of order, with starting positions 3, 1 and 2. The start
            // lines come back sorted by position: racers[1] (1), racers[2] (2), racers[0] (3).
            var racers = Enumerable.Range(0, 3).Select(i => CoreDb.NewRacer()).ToArray();
            qual.AddRacer(racers[0], 3);
            qual.AddRacer(racers[1], 1);
            qual.AddRacer(racers[2], 2);
            // Setting a racer who is already entered returns false. The order asserted next still
            // has racers[1] first, so its position stays 1 and does not become 5.
            Assert.False(QualRacerManager.Instance.SetRacerForQual(qual, racers[1], 5));
            Assert.Equal(new[] { racers[1].Name, racers[2].Name, racers[0].Name }, qual.GetStartLines().Select(qr => qr.Racer.Name));

            // racer 1 drives 62 and 65 s, racer 2 61 and 70 s, racer 0 62 and 64 s
            foreach (var (index, laps) in new[] { (1, new[] { 62.0, 65 }), (2, new[] { 61.0, 70 }), (0, new[] { 62.0, 64 }) })
            {
                // GetNextRacer follows the start lines. Each racer is marked Проехал and saved
                // before the next call, and after the third racer no one is left, so the next call
                // returns null.
                var next = qual.GetNextRacer();
                Assert.Equal(racers[index].Id, next.ScnId);
                foreach (var lap in laps)
                    next.AddLap(S(lap));
                next.Status = QualRacerStatus.Проехал;
                next.Save();
            }
            Assert.Null(qual.GetNextRacer());

            var results = qual.GetResults();
            // The best laps are racers[2] 61, racers[0] 62 and racers[1] 62. The tie at 62 is
            // settled by the second time, 64 against 65, so racers[0] ranks ahead of racers[1].
            Assert.Equal(new[] { racers[2].Id, racers[0].Id, racers[1].Id }, results.Select(qr => qr.Racer.Id));
            // The second time is the second-best lap, not a lap that improved on another. The
            // winner's 70 is kept because that racer drove only two laps.
            Assert.Equal(new TimeSpan?[] { S(61), S(70) }, new[] { results[0].BestTime, results[0].SecondTime });
            Assert.All(results, qr => Assert.Equal(2m, qr.NumLaps));
        }

        [Fact]
        public void ListenersOfAQualRacerHearItsEditsAndDirtyFlag()
        {
            // An unsaved instance already raises PropertyChanged: setting Starting reports IsDirty
            // first and then Starting, in that order.
            var qualRacer = QualRacerManager.Instance.CreateInstance();
            var heard = new List<string>();
            qualRacer.PropertyChanged += (o, e) => heard.Add(e.PropertyName);
            qualRacer.Starting = 2;
            Assert.Equal(new[] { "IsDirty", "Starting" }, heard);
        }

        /// <summary>
        /// Worked rows: with 62, 65 and 61, the 61 becomes best and 62 moves to second. With 62, 65
        /// and 63, the 63 replaces 65 as second. A 70 beats neither, so AddLap returns false. With
        /// a single lap there is no second time.
        /// </summary>
        [Theory]
        [InlineData(new[] { 62, 65, 61 }, 61, 62, true)]
        [InlineData(new[] { 62, 65, 63 }, 62, 63, true)]
        [InlineData(new[] { 62, 65, 70 }, 62, 65, false)]
        [InlineData(new[] { 62 }, 62, null, true)]
        public void AddLapKeepsBestAndSecondTime(int[] laps, int best, int? second, bool lastKept)
        {
            var qualRacer = QualRacerManager.Instance.CreateInstance();
            // kept holds only the result of the last AddLap call, and that result is what lastKept
            // checks.
            bool kept = false;
            foreach (var lap in laps)
                kept = qualRacer.AddLap(S(lap));
            Assert.Equal(lastKept, kept);
            Assert.Equal(S(best), qualRacer.BestTime);
            Assert.Equal(second.HasValue ? S(second.Value) : (TimeSpan?)null, qualRacer.SecondTime);
            // NumLaps and LastTime count every lap, including laps that became neither best nor
            // second.
            Assert.Equal(laps.Length, qualRacer.NumLaps);
            Assert.Equal(S(laps.Last()), qualRacer.LastTime);
        }
    }
}
