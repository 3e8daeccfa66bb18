/*
 * Builds a racer list per netting for one car class of a championship. Every racer of the class
 * gets one CompRacerModel for each netting, and these are grouped in an ObservableCollection keyed
 * by netting id. Nettings maps the same ids to the netting objects. Everything is computed once in
 * the constructor, and a null championship leaves all properties null.
 */
namespace GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.ViewModels
{
    using GardeRio.Common.Log;
    using GardeRio.Common.UI;
    using GardeRio.RaceManager.Core.Core;
    using GardeRio.RaceManager.Core.ObjectModel;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public  class CompetitionModel : IViewModel
    {
        public event Action Refresh;

        public event Action Finished;

        public Championship Champ { get; private set; }

        public ChampCarclass ChampCarclass { get; private set; }

        public Dictionary<int, ObservableCollection<CompRacerModel>> NettingRacers { get; set; }
        
        public Dictionary<int, INetting> Nettings { get; set; }

        public CompetitionModel(Championship champ, ChampCarclass champCarclass)
        {
            if(champ == null)
            {
                return;
            }
            Champ= champ;
            ChampCarclass = champCarclass;
            // Racers are fetched once and shared across nettings, so each netting's list holds the
            // same racers in the same order; for example, 5 racers and 3 nettings give 15 models.
            var racers = ChampCarclassHelper.GetRacers(champCarclass);
            NettingRacers = new Dictionary<int, ObservableCollection<CompRacerModel>>();
            Nettings = new Dictionary<int, INetting>();
            foreach (var netting in champ.Nettings)
            {
                // A repeated netting id overwrites the earlier entry in both dictionaries.
                Nettings[netting.Id] = netting;
                NettingRacers[netting.Id] = new ObservableCollection<CompRacerModel>(
                    racers.Select(r => new CompRacerModel(champ, r, netting)));
            }
        }
    }
}
