/*
 * Backs the championship screen by holding the championship's racers and teams, each wrapped in a
 * per-item model, next to pools of active racers and teams not yet entered. The view binds to the
 * add and delete actions set up in the constructor. Each add moves an item from its pool, or a
 * newly created record, into the championship. Each confirmed delete moves the item back into its
 * pool. Competitions maps each carclass code to a factory that builds a CompetitionModel for that
 * championship.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using GardeRio.Common.UI;
using GardeRio.RaceManager.Core.ObjectModel;
using GardeRio.RaceManager.Core.ObjectLogic;
using GardeRio.RaceManager.Core.Core;
using GardeRio.Common.UI.Core;
using GardeRio.Common.Core;
using System.Windows.Data;
using System.Windows;



namespace GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.ViewModels
{
    public class ChampionshipModel : IViewModel
    {
        public event Action Refresh;
        public event Action Finished;
        public ViewCommand<ChampInputEvent> Command { get; set; }
        public ViewAction<CarclassRacer> AddCarclass { get; set; }

        public Championship Champ { get; private set; }
        
       


        public ObservableCollection<Racer> AllRacers { get; set; }
        public ObservableCollection<ChampRacerModel> Racers { get; set; }

        public ObservableCollection<Team> AllTeams { get; set; }
        public ObservableCollection<ChampTeamModel> Teams { get; set; }

        public ObservableCollection<Carclass> Carclasses { get; set; }
        public ObservableCollection<INetting> Nettings { get; set; }
       

        public CollectionViewSource RacersView { get; set; }
        public CollectionViewSource TeamsView { get; set; }

        public Dictionary<string, ModelFactory<ChampCarclass>> Competitions { get; set; }


        public ViewProperty<Racer, ChampAddRacer> AddRacer { get; set; }
        public ViewAction<ChampRacerModel> DelRacer { get; set; }

        public ViewProperty<Team, ChampAddTeam> AddTeam { get; set; }
        public ViewAction<ChampTeamModel> DelTeam { get; set; }

        

        public Property<string> NewRacerName { get; set; }
        public Property<string> NewTeamName { get; set; }
       

        public ChampionshipModel(Championship champ)
        {
            // With a null championship every property, including the commands and collections,
            // stays null, so bindings must cope with an empty model.
            if (champ == null) 
                return;

            Champ = champ;
          

            Competitions = new Dictionary<string, ModelFactory<ChampCarclass>>();
            foreach (var cc in champ.GetChampCarclasses())
            {
                // Dictionary.Add throws on a repeated key, so carclass codes must be unique within
                // one championship.
                Competitions.Add(cc.Carclass.Code, new ModelFactory<ChampCarclass>()
                {
                    Value = cc,
                    CreateModel = c => new CompetitionModel(champ, c)
                });
            }
            

            Command = new ViewCommand<ChampInputEvent>();

            // Maps the Add key to AddRacerFunc, which handles both picking a listed racer and
            // creating one from the typed name.
            AddRacer = new ViewProperty<Racer, ChampAddRacer>
                            {
                                {ChampAddRacer.Add, AddRacerFunc}// нельзя объединить с add, т.к. кнопка add меняется на delete
                            };

            DelRacer = new ViewAction<ChampRacerModel> { Action = TryDelRacerFunc };


            AddTeam = new ViewProperty<Team, ChampAddTeam>
                          {
                              {ChampAddTeam.Add, AddTeamFunc}// нельзя объединить с add, т.к. кнопка add меняется на delete
                          };

            DelTeam = new ViewAction<ChampTeamModel> { Action = TryDelTeamFunc };


            // Starts with every active racer; the loop after the racer models are built removes
            // those already entered, leaving the pool offered for adding.
            AllRacers = new ObservableCollection<Racer>(Racer.SelectActive());
            Racers = new ObservableCollection<ChampRacerModel>();

            Racers.Clear();
            // Wraps each championship racer in a ChampRacerModel, keeping the order of
            // champ.Racers.
            champ.Racers.Select(r => new ChampRacerModel(Champ, r)).ToList().ForEach(Racers.Add);

            // The view sorts and groups through this wrapper, so the order of Racers itself is
            // left untouched.
            RacersView = new CollectionViewSource { Source = Racers };




            foreach (var racerModel in Racers)
            {
                // Matches by Id, not by reference. For example, with active ids 1, 2, 3 and
                // entered id 2, the pool ends as 1 and 3; an entered racer who is not active finds
                // no match and is skipped.
                var racer = AllRacers.FirstOrDefault(r => r.Id == racerModel.ChampRacer.RacerId);
                if (racer != null) AllRacers.Remove(racer);
            }
            

            AllTeams = new ObservableCollection<Team>(Team.SelectActive());
            Teams = new ObservableCollection<ChampTeamModel>();

            Teams.Clear();
            champ.Teams.Select(t => new ChampTeamModel(Champ, t)).ToList().ForEach(Teams.Add);

            TeamsView = new CollectionViewSource { Source = Teams };


            foreach (var teamModel in Teams)
            {
                var team = AllTeams.FirstOrDefault(r => r.Id == teamModel.ChampTeam.TeamId);
                if (team != null) AllTeams.Remove(team);
            }

            // These are the championship's own collection references, so changes made through them
            // change the championship.
            Carclasses = champ.Carclasses;
            Nettings = champ.Nettings;

            NewRacerName = new Property<string>();
            NewTeamName = new Property<string>();
        }


        /// <summary>
        /// Takes one of two paths. If a pool racer is selected, it is entered and removed from the
        /// pool. Otherwise, if a name was typed, a new racer is created and stored with that name
        /// as both Name and Nick, then entered; it was never in the pool, so nothing is removed.
        /// With no selection and an empty name, nothing happens.
        /// </summary>
        public void AddRacerFunc(Property<Racer> propRacer)
        {

            if (propRacer.Value != null)
            {
                var chRacer = ChampionshipHelper.AddRacer(Champ, propRacer.Value);

                chRacer.AutoSave = true;

                // Both paths mark every newly entered racer this way.
                chRacer.IsRussian = true;
                Racers.Add(new ChampRacerModel(Champ, chRacer));

                // Must run before the selection is cleared on the next line, because it removes
                // the racer by that same reference.
                AllRacers.Remove(propRacer.Value);
                propRacer.Value = null;
            }
            else
            {

                if (!string.IsNullOrEmpty(NewRacerName.Value))
                {
                    var racer = Racer.New();
                    racer.Name = racer.Nick = NewRacerName.Value;

                    RacerHelper.Create(racer);

                    racer.AutoSave = true;

                    NewRacerName.Value = null;

                    var chRacer = ChampionshipHelper.AddRacer(Champ, racer);

                    chRacer.AutoSave = true;

                    chRacer.IsRussian = true;

                    Racers.Add(new ChampRacerModel(Champ, chRacer));

                    propRacer.Value = null;
                }
            }

        }

        /// <summary>
        /// Does nothing for null or a declined dialog; the lists change only when
        /// ChampionshipHelper.DelRacer reports success, and the racer goes back to the pool so it
        /// can be entered again.
        /// </summary>
        public void TryDelRacerFunc(ChampRacerModel racerModel)
        {
            if (racerModel != null)
            {
                var result = MessageBox.Show(string.Format("Удалить участника \"{0}\" из списка?", racerModel.ChampRacer.Racer.Name), "Удалить", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    if (ChampionshipHelper.DelRacer(Champ, racerModel.ChampRacer))
                    {
                        Racers.Remove(racerModel);
                        AllRacers.Add(racerModel.ChampRacer.Racer);
                    }
                }
            }
        }


        /// <summary>
        /// Mirrors AddRacerFunc for teams: a selected pool team is entered and leaves the pool,
        /// otherwise a typed name creates a new team whose Desc is that name. Unlike the racer
        /// path, this method also adds the entry to Champ.Teams itself.
        /// </summary>
        public void AddTeamFunc(Property<Team> propTeam)
        {
            if (propTeam.Value != null)
            {
                var chTeam = ChampionshipHelper.AddTeam(Champ, propTeam.Value);

                // Keeps Champ.Teams in step with Teams; TryDelTeamFunc removes the entry again,
                // and CompRacerModel builds its team list from Champ.Teams.
                Champ.Teams.Add(chTeam);
                chTeam.AutoSave = true;

                Teams.Add(new ChampTeamModel(Champ, chTeam));

                AllTeams.Remove(propTeam.Value);
                propTeam.Value = null;
            }
            else
            {
                if (!string.IsNullOrEmpty(NewTeamName.Value))
                {
                    var team = Team.New();
                    team.Desc = NewTeamName.Value;

                    TeamHelper.Create(team);
                    team.AutoSave = true;
                    NewTeamName.Value = null;

                    var chTeam = ChampionshipHelper.AddTeam(Champ, team);

                    Champ.Teams.Add(chTeam);

                    chTeam.AutoSave = true;

                    Teams.Add(new ChampTeamModel(Champ, chTeam));

                    propTeam.Value = null;
                }
            }
        }

        /// <summary>
        /// Only a successful ChampionshipHelper.DelTeam after a Yes answer removes the team from
        /// both lists and returns it to the pool.
        /// </summary>
        public void TryDelTeamFunc(ChampTeamModel teamModel)
        {
            if (teamModel != null)
            {
                var result = MessageBox.Show(string.Format("Удалить команду \"{0}\" из списка?", teamModel.ChampTeam.Team.Desc), "Удалить", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    if (ChampionshipHelper.DelTeam(Champ, teamModel.ChampTeam))
                    {
                        Teams.Remove(teamModel);
                        Champ.Teams.Remove(teamModel.ChampTeam);
                        AllTeams.Add(teamModel.ChampTeam.Team);
                    }
                }
            }
        }

 
    }
}
