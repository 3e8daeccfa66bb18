/*
 * C2 championships, racers, teams, car classes and nettings.
 */
using System.Linq;
using GardeRio.RaceManager.Core.ObjectLogic;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.ObjectModel;
using Xunit;

namespace GardeRio.Tests.Core
{
    /// <summary>
    /// xUnit makes a new instance for each test, so CoreDb.Start runs before every test in this
    /// class.
    /// </summary>
    public class ChampionshipTests
    {
        public ChampionshipTests()
        {
            CoreDb.Start();
        }

        [Fact]
        public void NewChampionshipIsSavedWithEveryCarclassLinked()
        {
            // NewChamp saves through ChampionshipHelper, so the championship already has a
            // database Id.
            var champ = CoreDb.NewChamp();
            Assert.NotEqual(0, champ.Id);
            Assert.Contains(Championship.SelectActive(), c => c.Id == champ.Id && c.Desc == champ.Desc);
            // A new championship links every car class, and Carclasses lists them in id order.
            Assert.Equal(CarclassManager.Instance.SelectAll().Select(c => c.Id).OrderBy(i => i), champ.Carclasses.Select(c => c.Id));
            // GetChampCarclasses returns the link rows in the same order as Carclasses.
            Assert.Equal(champ.Carclasses.Select(c => c.Code), champ.GetChampCarclasses().Select(cc => cc.Carclass.Code));
            Assert.Equal(4, champ.Nettings.Count);
            var netting = champ.Nettings[1];
            // Adding the same netting twice still leaves a single link.
            ChampNettingManager.Instance.AddNettingToChamp(champ, netting);
            ChampNettingManager.Instance.AddNettingToChamp(champ, netting);
            Assert.Equal(new[] { netting }, ChampNettingManager.Instance.GetNettings(champ));
        }

        [Fact]
        public void RacerRegisteredOnceWithCarclassesAndNettingsDeletedWithThem()
        {
            var champ = CoreDb.NewChamp();
            var racer = CoreDb.NewRacer();
            // The first AddRacer returns the new entry with status Зарегистрирован. A second
            // AddRacer for the same racer returns null.
            var champRacer = champ.AddRacer(racer);
            Assert.Equal(ChampRacerStatus.Зарегистрирован, champRacer.Status);
            Assert.Equal(racer.Name, champRacer.Racer.Name);
            Assert.Null(champ.AddRacer(racer));

            // The racer's netting is set and saved before the car classes are added, because the
            // fallback below reads it.
            champRacer.SetNetting(2);
            champRacer.Save();
            var es32 = champ.Carclasses.Single(c => c.Code == "ES32");
            var f132 = champ.Carclasses.Single(c => c.Code == "F132");
            var es32Row = champRacer.AddCarclass(es32);
            champRacer.AddCarclass(f132).TeamNettingId = 3;
            Assert.Equal(new[] { "ES32", "F132" }, champRacer.Carclasses.Keys.OrderBy(k => k));
            // a class without a team netting falls back to the racer's netting
            var nettings = CarclassRacerManager.Instance.GetNettings(champRacer);
            // ES32 has no team netting, so it gets the racer's 2. F132 has its own 3. Prod32 was
            // never added, so its value is null.
            Assert.Equal(2, nettings[es32]);
            Assert.Equal(3, nettings[f132]);
            Assert.Null(nettings[champ.Carclasses.First(c => c.Code == "Prod32")]);
            // The link is also visible from the car class side: F132's racers are exactly this
            // racer.
            var f132Racers = champ.GetChampCarclasses().Single(c => c.CarclassId == f132.Id).GetRacers();
            Assert.Equal(new[] { racer.Id }, f132Racers.Select(r => r.Racer.Id));

            // DelCarclass removes only the ES32 row, and F132 stays.
            champRacer.DelCarclass(es32Row);
            Assert.Equal(new[] { f132.Id }, champRacer.GetCarclasses().Select(c => c.CarclassId));

            var netting = champ.Nettings[0];
            var nettingRacer = champRacer.GetNettingRacer(netting);
            // A second call for the same netting returns the same object instead of making another
            // link, so the racer has one team.
            Assert.Same(nettingRacer, champRacer.GetNettingRacer(netting));
            Assert.Single(NettingRacerManager.Instance.GetTeamsByRacer(champRacer));

            // DelRacer also removes the racer's car class rows and netting links. A second delete
            // of the same entry returns false.
            Assert.True(champ.DelRacer(champRacer));
            Assert.Empty(ChampRacerManager.Instance.GetRacers(champ));
            Assert.Empty(champRacer.GetCarclasses());
            Assert.Empty(NettingRacerManager.Instance.GetTeamsByRacer(champRacer));
            Assert.False(champ.DelRacer(champRacer));
        }

        [Fact]
        public void TeamIsAddedOnceSavedAndDeleted()
        {
            var champ = CoreDb.NewChamp();
            var team = Team.New();
            team.Desc = CoreDb.Unique("Team");
            // Create returns the new id. Save returns 1 and leaves the id unchanged.
            int id = TeamHelper.Create(team);
            team.Comment = "saved";
            Assert.Equal(1, TeamHelper.Save(team));
            Assert.Equal(id, team.Id);
            Assert.Contains(Team.SelectActive(), t => t.Id == id && t.Comment == "saved");

            var champTeam = champ.AddTeam(team);
            Assert.Equal(team.Desc, champTeam.Team.Desc);
            // Adding the same team again returns a row with the same TeamId, and no second row is
            // added.
            Assert.Equal(id, champ.AddTeam(team).TeamId);
            Assert.Single(champ.GetChampTeams());
            Assert.Equal(new[] { id }, champ.Teams.Select(t => t.Team.Id));

            // DelTeam returns true the first time and false once the row is gone.
            Assert.True(champ.DelTeam(champTeam));
            Assert.Empty(champ.GetChampTeams());
            Assert.False(champ.DelTeam(champTeam));
        }
    }
}
