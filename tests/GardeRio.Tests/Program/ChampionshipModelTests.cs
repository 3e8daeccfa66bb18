/*
 * P3-P7 through the program's view models that touch no WPF type: a registered racer's model (age
 * rule, car classes, allowed nettings), the class protocol's model, the team score and NoneNetting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectLogic;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.ObjectModel;
using GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.ViewModels;
using GardeRio.Tests.Core;
using GrandPrixCompetition = GardeRio.RaceManager.RefereeLiteUI.Schema.GrandPrixCompetition;
using Xunit;

namespace GardeRio.Tests.Program
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose afterwards. Every test therefore
    /// runs with GrandPrixCompetition alone as schema 1, and the previous registry is put back
    /// after it.
    /// </summary>
    public class ChampionshipModelTests : IDisposable
    {
        // The championship's nettings are those of the first registered schema: the program's own,
        // whatever other tests registered (given back after each test).
        private readonly Dictionary<int, ICompSchema> _schemas = SchemaRegistrator.Schemas;

        public ChampionshipModelTests()
        {
            // The schemas are swapped before InitDataBase is called.
            SchemaRegistrator.Schemas = new Dictionary<int, ICompSchema> { { 1, new GrandPrixCompetition() } };
            GlobalContext.Instance.InitDataBase();
        }

        public void Dispose()
        {
            SchemaRegistrator.Schemas = _schemas;
        }

        // A new racer in a new championship, as ChampionshipModel.AddRacerFunc registers it;
        // born today and Russian, so of netting 4 (which grants 1, 2 and 4).
        private static ChampRacerModel Register(out Championship champ)
        {
            champ = Championship.New();
            ChampionshipHelper.Save(champ);
            var racer = Racer.New();
            racer.Name = racer.Nick = CoreDb.Unique("Гонщик");
            RacerHelper.Create(racer);
            var chRacer = ChampionshipHelper.AddRacer(champ, racer);
            // AutoSave is turned on because the tests read edits back through ChampRacerManager
            // without ever calling Save.
            chRacer.AutoSave = true;
            chRacer.IsRussian = true;
            return new ChampRacerModel(champ, chRacer);
        }

        /// <summary>
        /// Traced ages: 13 (birthday tomorrow) and Russian gives 4; 14 and Russian gives 3; 17 and
        /// not Russian gives 2; 17 and Russian gives 3; 18 and not Russian gives 1.
        /// </summary>
        [Theory]
        [InlineData(14, 1, true, 4)]
        [InlineData(14, 0, true, 3)]
        [InlineData(17, 0, false, 2)]
        [InlineData(18, 1, true, 3)]
        [InlineData(18, 0, false, 1)]
        public void BirthdayAndRussianSetTheSavedNetting(int years, int days, bool russian, int netting)
        {
            var model = Register(out var champ);
            // Before any edit the racer is born today and Russian, which is netting 4.
            Assert.Equal(4, model.ChampRacer.NettingId);

            var birthday = DateTime.Today.AddYears(-years).AddDays(days);
            model.IsRussian.Value = russian;
            model.Birthday.Value = birthday;

            var saved = ChampRacerManager.Instance.GetRacers(champ).Single();
            Assert.Equal(model.ChampRacer.RacerId, saved.RacerId);
            Assert.Equal(netting, saved.NettingId);
            Assert.Equal(russian, saved.IsRussian);
            Assert.Equal(birthday, saved.Racer.Birthday);
        }

        [Fact]
        public void CarClassesTickUntickAllAndAllowedNettings()
        {
            var model = Register(out var champ);
            // The test uses the first two classes, so the championship must have at least two.
            var a = champ.Carclasses[0];
            var b = champ.Carclasses[1];
            Func<int[]> saved = () => model.ChampRacer.GetCarclasses().Select(c => c.CarclassId).OrderBy(i => i).ToArray();

            // Ticking a class saves it for the racer. Unticking removes it and also clears the
            // class's CarclassRacer to null.
            model.Carclasses[a.Code].Value = true;
            Assert.Equal(new[] { a.Id }, saved());
            model.Carclasses[a.Code].Value = false;
            Assert.Empty(saved());
            Assert.Null(model.CarclassRacer[a.Code].Value);

            model.AllCarClasses.Value = true;
            Assert.Equal(champ.Carclasses.Select(c => c.Id).OrderBy(i => i), saved());
            Assert.All(model.Carclasses.Values, p => Assert.True(p.Value));

            // class a takes team netting 2: another class is offered Л, 1 and 4; a itself keeps 2
            model.CarclassRacer[a.Code].Value.TeamNettingId = 2;
            var factory = model.CarclassNettings[b.Code];
            factory.Refresh();
            var offered = (ObservableCollection<object>)factory.Model.Value;
            Assert.Same(NoneNetting.L, offered[0]);
            Assert.Equal(new[] { 1, 4 }, offered.Skip(1).Cast<INetting>().Select(n => n.Id));
            Assert.Equal(new[] { 1, 2, 4 }, model.RefreshAllowNettings(a.Code).Skip(1).Cast<INetting>().Select(n => n.Id));

            // unticking one class of all drops that class alone
            model.Carclasses[b.Code].Value = false;
            Assert.Equal(champ.Carclasses.Where(c => c.Id != b.Id).Select(c => c.Id).OrderBy(i => i), saved());
            Assert.False(model.AllCarClasses.Value);
        }

        [Fact]
        public void CompetitionListsClassRacersByNettingWithTeamMark()
        {
            var model = Register(out var champ);
            var cc = champ.GetChampCarclasses().First();
            model.Carclasses[cc.Carclass.Code].Value = true;
            model.CarclassRacer[cc.Carclass.Code].Value.TeamNettingId = 2;

            var comp = new CompetitionModel(champ, cc);

            // The protocol holds nettings 1 to 4 with the racer once under each. NetDesc shows "К"
            // only under netting 2, the team netting chosen for the class.
            Assert.Equal(new[] { 1, 2, 3, 4 }, comp.NettingRacers.Keys.OrderBy(k => k));
            foreach (var kv in comp.NettingRacers)
            {
                var racer = Assert.Single(kv.Value);
                Assert.Equal(model.ChampRacer.RacerId, racer.Racer.Id);
                Assert.Equal(kv.Key, racer.NettingRacer.NettingId);
                Assert.Equal(kv.Key == 2 ? "К" : "Л", racer.NetDesc);
            }
        }

        [Fact]
        public void TeamResultsListTheRacerUnderTheTeamChosenInTheNetting()
        {
            var model = Register(out var champ);
            var code = champ.Carclasses[0].Code;
            model.Carclasses[code].Value = true;
            model.CarclassRacer[code].Value.TeamNettingId = 2;
            var teams = new[] { "А", "Б" }.Select(n =>
            {
                var team = Team.New();
                team.Desc = CoreDb.Unique("Команда " + n);
                TeamHelper.Create(team);
                return ChampionshipHelper.AddTeam(champ, team);
            }).ToList();

            // in the class protocol: team А in netting 2, team Б in netting 1
            var comp = new CompetitionModel(champ, champ.GetChampCarclasses().First(c => c.Carclass.Code == code));
            // Teams are set on the protocol's entries per netting: team А under netting 2, team Б
            // under netting 1.
            comp.NettingRacers[2].Single().NettingRacer.TeamId = teams[0].TeamId;
            comp.NettingRacers[1].Single().NettingRacer.TeamId = teams[1].TeamId;

            // ChampTeamModel lists a team's racers for one netting, keyed by class code.
            Func<ChampTeam, int, Dictionary<string, CarclassRacer>> results =
                (team, netting) => new ChampTeamModel(champ, team, champ.Nettings.Single(n => n.Id == netting)).Racers;
            // Only the team set in netting 2, the racer's team netting, lists the racer. Team Б's
            // entry under netting 1 lists nothing, so a team set outside the team netting does not
            // count.
            var listed = Assert.Single(results(teams[0], 2));
            Assert.Equal(code, listed.Key);
            Assert.Equal(model.ChampRacer.RacerId, listed.Value.Racer.Id);
            Assert.Empty(results(teams[0], 1));
            Assert.Empty(results(teams[1], 2));
            Assert.Empty(results(teams[1], 1));
        }

        [Theory]
        [InlineData(null, null)]
        [InlineData(1, 400)]
        [InlineData(20, 1)]
        [InlineData(21, null)]
        public void TeamScoreFollowsTeamPosition(int? position, int? score)
        {
            // The model is built with nulls, so the score depends on TeamPosition alone: 1 gives
            // 400, 20 gives 1, and both 21 and null give null.
            Assert.Equal(score, new CompRacerModel(null, null, null) { TeamPosition = position }.TeamScore);
        }

        [Theory]
        [InlineData(1, 1, true)]
        [InlineData(1, 2, false)]
        [InlineData(3, 3, true)]
        [InlineData(4, 3, false)]
        [InlineData(4, 2, true)]
        [InlineData(null, 1, false)]
        public void NoneNettingGrantsByAccessMap(int? racerNetting, int netting, bool granted)
        {
            // Rows traced: netting 1 grants 1 but not 2; 3 grants 3; 4 grants 2 but not 3; a racer
            // with no netting is granted none.
            var champRacer = ChampRacerManager.Instance.CreateInstance();
            champRacer.NettingId = racerNetting;
            Assert.Equal(granted, NoneNetting.IsNetting(champRacer, netting));
        }
    }
}
