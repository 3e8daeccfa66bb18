/*
 * C1 database init and seed, C3 reference data (racer ratings, tracks and lanes, practice), and
 * AutoSave: entities whose AutoSave is on write their changes themselves.
 */
using System;
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectLogic;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.ObjectModel;
using Xunit;

namespace GardeRio.Tests.Core
{
    /// <summary>
    /// The constructor runs CoreDb.Start before each test, so every test uses the one initialised
    /// database.
    /// </summary>
    public class DatabaseTests
    {
        public DatabaseTests()
        {
            CoreDb.Start();
        }

        [Fact]
        public void InitDataBaseCreatesSchemaAndSeedsOnlyOnce()
        {
            // a second start on the same file: a new context finds the file and seeds nothing
            var second = (GlobalContext)Activator.CreateInstance(typeof(GlobalContext), true);
            // Activator is called with nonPublic true to reach GlobalContext's non-public
            // constructor. NoEmptyBase shows that the database file is already there.
            Assert.True(second.NoEmptyBase);
            second.InitDataBase();
            second.Dispose();
            // The shared Instance is initialised again after the second context is disposed,
            // before the reads below use it.
            GlobalContext.Instance.InitDataBase();

            var seeded = Racer.AllRacers().Where(r => r.Name == "Гонщик " + r.Rating && r.Nick == r.Name);
            // The seed makes racers whose Name and Nick are "Гонщик " plus their rating. Ratings 1
            // to 231, each found exactly once, show that the seed ran only once.
            Assert.Equal(Enumerable.Range(1, 231), seeded.Select(r => r.Rating.Value).OrderBy(i => i));
            var carclasses = CarclassManager.Instance.SelectAll();
            foreach (var code in new[] { "Prod32", "Prod24", "ES32", "F132", "ES24" })
                Assert.Single(carclasses, c => c.Code == code);
            Assert.Equal("Production 1/32", Carclass.GetByCode("Prod32").Desc);
            // the columns the ALTER statements add
            GlobalContext.Instance.DbManager.SetCommand("SELECT CCR_POSITION, CCR_TEAMPOSITION FROM CM1CARCLASSRACERS").ExecuteNonQuery();
        }

        [Fact]
        public void NewRacerWithoutRatingGetsHighestActiveRatingPlusOne()
        {
            // The highest rating among active racers is taken as the base, or 0 when there are no
            // active racers.
            int max = Racer.SelectActive().Max(r => r.Rating) ?? 0;
            var inactive = CoreDb.NewRacer(RacerStatus.Недействителен, max + 100);
            // The inactive racer keeps its given rating. It does not count toward the maximum, so
            // the next racer gets max + 1, not max + 101.
            Assert.Equal(max + 100, inactive.Rating);

            var racer = CoreDb.NewRacer();
            Assert.Equal(max + 1, racer.Rating);
            // Reading the racer back through AllRacers shows the rating was saved and not only set
            // on the object.
            Assert.Equal(max + 1, Racer.AllRacers().Single(r => r.Id == racer.Id).Rating);
            Assert.DoesNotContain(Racer.SelectActive(), r => r.Id == inactive.Id);
        }

        [Fact]
        public void TrackWithLanesAndPracticeAreStored()
        {
            var track = Track.New();
            track.Name = CoreDb.Unique("Track");
            // Lanes[2] is the third lane of a new track, and lanes[2] below reads it back after
            // saving.
            track.Lanes[2].Color = "#FF00FF00";
            TrackHelper.Save(track);
            Assert.NotEqual(0, track.Id);
            var lanes = TrackLaneManager.Instance.GetForTrack(track);
            Assert.Equal(Enumerable.Range(1, 8), lanes.Select(l => l.Number));
            Assert.Equal("#FF00FF00", lanes[2].Color);
            // Removing the eighth lane and saving again leaves seven stored lanes.
            track.Lanes.RemoveAt(7);
            TrackHelper.Save(track);
            Assert.Equal(7, TrackLaneManager.Instance.GetForTrack(track).Count);
            Assert.Equal(track.Name, Track.AllTracks().Single(t => t.Id == track.Id).Name);

            var practice = Practice.New();
            // The first save returns the new id, and saving again returns the same id.
            int id = PracticeHelper.Save(practice);
            Assert.NotEqual(0, id);
            practice.RideTime = TimeSpan.FromMinutes(4);
            Assert.Equal(id, PracticeHelper.Save(practice));
            var saved = Practice.Select().Single(p => p.Id == id);
            Assert.Equal(TimeSpan.FromMinutes(4), saved.RideTime);
            // BeforeTime and NumberOfRides were never set here, so 30 s and 5 are the values a
            // new, saved practice has.
            Assert.Equal(TimeSpan.FromSeconds(30), saved.BeforeTime);
            Assert.Equal(5, saved.NumberOfRides);
        }

        [Fact]
        public void AutoSaveWritesChangesOnlyWhenOn()
        {
            // After these changes nothing calls Save. Only AutoSave can write the netting, the
            // qualification result and the comment.
            var champ = CoreDb.NewChamp();
            var champRacer = champ.AddRacer(CoreDb.NewRacer());
            champRacer.AutoSave = true;
            champRacer.SetNetting(3);
            var carclassRacer = champRacer.AddCarclass(champ.Carclasses[0]);
            carclassRacer.QualResult = 61.25m;
            var team = Team.New();
            team.Desc = CoreDb.Unique("Team");
            TeamHelper.Create(team);
            team.AutoSave = true;
            team.Comment = "auto";

            // The checks read fresh rows from the database, not the objects changed above.
            var saved = ChampRacerManager.Instance.GetRacers(champ).Single();
            Assert.Equal(3, saved.NettingId);
            Assert.Equal(61.25m, saved.GetCarclasses().Single().QualResult);
            Assert.Equal("auto", Team.AllTeams().Single(t => t.Id == team.Id).Comment);

            champRacer.AutoSave = false;
            champRacer.SetNetting(1);
            // With AutoSave off, SetNetting(1) is not written, so the stored netting stays 3.
            Assert.Equal(3, ChampRacerManager.Instance.GetRacers(champ).Single().NettingId);
        }
    }
}
