/*
 * C4 competitions with their schema's stages and nettings, C5 stages (start, heats, laps, ranking,
 * closing, results per netting) and C7 the lane-change order.
 */
using System;
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectLogic;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.ObjectModel;
using Xunit;
using ChampionshipSchema = GardeRio.RaceManager.RefereeLiteUI.Schema.Championship;

namespace GardeRio.Tests.Core
{
    /// <summary>
    /// These tests share the database, so every competition and racer they make has a unique name.
    /// </summary>
    public class CompetitionTests
    {
        /// <summary>
        /// The constructor runs before each test. Each run puts a fresh Championship schema in slot
        /// 2, next to the GrandPrixCompetition that CoreDb puts in slot 1.
        /// </summary>
        public CompetitionTests()
        {
            CoreDb.Start();
            // the program's second schema, whose nettings take racers (GrandPrixCompetition's take none)
            SchemaRegistrator.Schemas[2] = new ChampionshipSchema();
        }

        /// <summary>
        /// S turns seconds into a TimeSpan for lap times and moments.
        /// </summary>
        private static TimeSpan S(double seconds) => TimeSpan.FromSeconds(seconds);

        /// <summary>
        /// Create returns the saved competition with its Id. Its stages and nettings come from the
        /// schema chosen by schemaId.
        /// </summary>
        private static Competition NewComp(int schemaId)
        {
            var comp = Competition.New();
            comp.SchemaId = schemaId;
            comp.Desc = CoreDb.Unique("Comp");
            comp.Date = DateTime.Today;
            return comp.Create();
        }

        /// <summary>
        /// Closing takes two steps: save the status Подведение, then call Result. The stage is
        /// expected to end as Завершен.
        /// </summary>
        private static void Close(CompStage stage)
        {
            stage.Status = StageStatus.Подведение;
            stage.Save();
            stage.Result();
            Assert.Equal(StageStatus.Завершен, stage.Status);
        }

        /// <summary>
        /// Ids keeps the order the racers come in, so the asserts check the ranking order.
        /// </summary>
        private static int[] Ids(System.Collections.Generic.IEnumerable<StageRacer> racers) => racers.Select(sr => sr.RacerId).ToArray();

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void CreatedCompetitionGetsItsSchemasStagesAndNettings(int schemaId)
        {
            // A new competition uses schema 1 unless it is told otherwise.
            Assert.Equal(1, Competition.New().SchemaId);
            var comp = NewComp(schemaId);
            Assert.NotEqual(0, comp.Id);
            Assert.Contains(Competition.SelectActive(), c => c.Id == comp.Id && c.Date == DateTime.Today);
            // There is one stage for each schema stage, in key order, and each starts with that
            // stage's DefaultRaceTime.
            Assert.Equal(comp.Schema.Stages.Keys, comp.Stages.Select(s => s.Stage));
            Assert.Equal(comp.Schema.Stages.Values.Select(s => s.DefaultRaceTime), comp.Stages.Select(s => s.RaceTime));
            Assert.All(comp.Stages, s => Assert.Equal(StageStatus.Создан, s.Status));
            Assert.Equal(comp.Schema.Nettings.Select(n => n.Id), comp.Nettings.Select(n => n.NettingId));
        }

        [Fact]
        public void StagesRunFromRegistrationToResultsPerNetting()
        {
            var comp = NewComp(2);
            var nettings = comp.Schema.Nettings;
            // ratings rise in creation order; the fourth racer is registered but not approved
            var racers = Enumerable.Range(0, 4).Select(i => CoreDb.NewRacer()).ToArray();
            int a = racers[0].Id, b = racers[1].Id, c = racers[2].Id;
            // The first racer goes to the first netting and the other three to the second. A
            // repeated AddRacer for racer 0 returns null.
            var entries = racers.Select((r, i) => comp.AddRacer(r, nettings[i == 0 ? 0 : 1])).ToList();
            Assert.Null(comp.AddRacer(racers[0], nettings[0]));
            foreach (var entry in entries.Take(3))
            {
                entry.Status = CompRacerStatus.Верифицирован;
                entry.Save();
            }
            // Only the three verified racers are approved. The fourth is left out. They come back
            // as c, b, a, the reverse of creation order.
            Assert.Equal(new[] { c, b, a }, comp.GetApproveRacers().Select(cr => cr.RacerId));
            var reg = comp.Stages[0];
            var qual = comp.Stages[1];
            var fin = comp.Stages[2];
            var res = comp.Stages[3];

            // a stage does not start before the stages that fill it are closed
            comp.StartStage(Stage.Квалификация);
            Assert.Equal(StageStatus.Создан, qual.Status);

            // Registration takes the three approved racers. The order is not fixed, so the assert
            // sorts their ids.
            comp.StartComp(reg);
            Assert.Equal(new[] { a, b, c }, Ids(reg.GetRacers()).OrderBy(i => i));
            Close(reg);
            Assert.Equal(new[] { c, b, a }, Ids(reg.GetResult()));

            // qualification: filled from the registration's result, one racer per heat
            comp.StartStage(Stage.Квалификация);
            Assert.Equal(StageStatus.Подготовка, qual.Status);
            var q = qual.GetRacers();
            // Qualification gets the registration's order, c, b, a, in heats 1 to 3, each on track
            // 1.
            Assert.Equal(new[] { c, b, a }, Ids(q));
            Assert.Equal(new int?[] { 1, 2, 3 }, q.Select(sr => sr.Item));
            Assert.All(q, sr => Assert.Equal(1, sr.StartTrack));
            Assert.Equal(3, qual.GetItems().Count);

            // The laps of c (q[0]) are 5.2 then 4.9. For b they are 5.0 then 5.1. For a, a 5.9 lap
            // is replaced by 5.3 at the same moment, which leaves one lap.
            q[0].AddLap(S(5.2), 1, S(5.2));
            q[0].AddLap(S(4.9), 1, S(10.1));
            q[1].AddLap(S(5.0), 1, S(5.0));
            q[1].AddLap(S(5.1), 1, S(10.1));
            q[2].AddLap(S(5.9), 1, S(5.3));
            q[2].AddLap(S(5.3), 1, S(5.3)); // replaces the lap at the same moment
            Assert.Equal(new TimeSpan?[] { S(4.9), S(5.2), S(4.9) }, new[] { q[0].BestTime, q[0].SecondTime, q[0].LastTime });
            Assert.Equal(new int?[] { 2, 2, 1 }, q.Select(sr => sr.NumLaps));
            // With a limit of 60 s all laps count, and best times rank c (4.9), b (5.0), a (5.3).
            // With 6 s the order b, c, a fits counting only laps set by then: c's 4.9 came at
            // 10.1, leaving its 5.2.
            Assert.Equal(new[] { c, b, a }, Ids(qual.SetPosition(q, S(60), 1)));
            Assert.Equal(new[] { b, c, a }, Ids(qual.SetPosition(q, S(6), 1)));
            // Deleting c's 4.9 makes 5.2 its best lap, so even with 60 s, b's 5.0 now ranks ahead
            // of c.
            Assert.True(q[0].DelBestLap());
            Assert.Equal(S(5.2), q[0].BestTime);
            Assert.Equal(new[] { b, c, a }, Ids(qual.SetPosition(q, S(60), 1)));
            Close(qual);
            // The closed qualification gives positions 1, 2 and 3 in ranking order.
            Assert.Equal(new int?[] { 1, 2, 3 }, qual.GetResult().Select(sr => sr.ResultPosition));

            // final: heats of up to eight, lanes changed in the schema's order
            comp.StartStage(Stage.Финал);
            var f = fin.GetRacers();
            Assert.Equal(new[] { a, b, c }, Ids(f).OrderBy(i => i));
            // All three racers share heat 1 on tracks 1 to 3. With eight tracks set by CoreDb, the
            // lane order is the eight-track row of the last theory.
            Assert.All(f, sr => Assert.Equal(1, sr.Item));
            Assert.Equal(new int?[] { 1, 2, 3 }, f.Select(sr => sr.StartTrack));
            Assert.Equal(SchemaRegistrator.GetTransRule(8), fin.GetTransRule);
            var heat = fin.Items.Single();
            // After the first racer is removed, the others move down to tracks 1 and 2. Adding
            // that racer back on track 1 restores the first order.
            heat.DelRacer(f[0]);
            Assert.Equal(new int?[] { 1, 2 }, heat.GetRacers().Select(sr => sr.StartTrack));
            heat.AddRacer(f[0], 1);
            Assert.Equal(Ids(f), Ids(heat.GetRacers()));
            // AddItem makes heat 2, and DelItem removes it again, leaving a single heat.
            Assert.Equal(2, fin.AddItem().Item);
            fin.DelItem(fin.Items[1]);
            Assert.Single(fin.GetItems());
            var byId = f.ToDictionary(sr => sr.RacerId);
            // Racer a gets three laps: two with second argument 1 and one with 2. Racer b gets two
            // laps, both at 5 s. Racer c gets two laps, both at 6 s.
            byId[a].AddLap(S(5), 1, S(5));
            byId[a].AddLap(S(5), 1, S(10));
            byId[a].AddLap(S(5), 2, S(5));
            byId[b].AddLap(S(5), 1, S(5));
            byId[b].AddLap(S(5), 2, S(5));
            byId[c].AddLap(S(5), 1, S(6));
            byId[c].AddLap(S(5), 2, S(6));
            // by laps; a tie goes to the racer whose last lap came first
            Assert.Equal(new[] { a, b, c }, Ids(fin.SetPosition(f)));
            // Racer b gets Dec 150 and racer a gets Fine 2. Then b, c, a fits 2 + 150/100 = 3.5
            // for b, 2 for c and 3 − 2 = 1 for a.
            byId[b].SetResultLap(150, 0);
            byId[a].SetResultLap(0, 2);
            Assert.Equal(new[] { b, c, a }, Ids(fin.SetPosition(f)));
            byId[b].SetResult();
            Assert.Equal(new decimal?[] { 2, 150, 0, 3.5m }, new decimal?[] { byId[b].NumLaps, byId[b].Dec, byId[b].Fine, byId[b].TotalResult });
            Close(fin);
            Assert.Equal(new[] { b, c, a }, Ids(fin.GetResult()));

            comp.StartStage(Stage.Результат);
            Close(res);
            Assert.Equal(new[] { b, c, a }, Ids(res.GetResult()));
            // ResultComp writes the results for each netting. The first netting lists all three
            // with positions 1 to 3. The second lists only b and c, the racers entered in it.
            comp.ResultComp(res);
            Assert.Equal(new[] { b, c, a }, comp.GetResultComp(nettings[0]).Select(r => r.Racer.Id));
            Assert.Equal(new[] { 1, 2, 3 }, comp.GetResultComp(nettings[0]).Select(r => r.ResultPosition));
            Assert.Equal(new[] { b, c }, comp.GetResultComp(nettings[1]).Select(r => r.RacerId));
            // RacerResult.New takes the competition and racer ids from the entry and the netting
            // id from the netting passed in.
            var made = RacerResult.New(entries[1], nettings[1]);
            Assert.Equal((comp.Id, b, nettings[1].Id), (made.CompId, made.RacerId, made.NettingId));
        }

        [Fact]
        public void StageThatFailsToCloseTellsTheCallerAndStaysOpen()
        {
            var comp = NewComp(2);
            // read without its competition's schema, the stage can't rank its racers
            var stage = CompStage.SelectActive().First(s => s.CompId == comp.Id);
            stage.Status = StageStatus.Подведение;
            stage.Save();
            Assert.ThrowsAny<Exception>(() => stage.Result());
            // The status is read again from the database, so the failed Result has left the stored
            // stage in Подведение.
            Assert.Equal(StageStatus.Подведение, CompStageManager.Instance.GetFromComp(comp).First(s => s.Stage == stage.Stage).Status);
        }

        /// <summary>
        /// The expected order goes up through the odd lanes and back down through the even ones.
        /// For 5 tracks that is 1, 3, 5, then 4, 2.
        /// </summary>
        [Theory]
        [InlineData(1, new[] { 1 })]
        [InlineData(4, new[] { 1, 3, 4, 2 })]
        [InlineData(5, new[] { 1, 3, 5, 4, 2 })]
        [InlineData(8, new[] { 1, 3, 5, 7, 8, 6, 4, 2 })]
        public void LaneChangeOrderRisesByOddsAndFallsByEvens(int trackCount, int[] order)
        {
            Assert.Equal(order, SchemaRegistrator.GetTransRule(trackCount));
        }
    }
}
