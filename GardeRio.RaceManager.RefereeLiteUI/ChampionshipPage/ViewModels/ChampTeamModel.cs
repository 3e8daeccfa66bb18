/*
 * Wraps one championship team for the championship page and switches AutoSave on for both the team
 * entry and its Team. The netting constructor first runs the basic one, then fills Racers with the
 * team's racers in that netting, keyed by car class code rather than id. TeamsResultView builds
 * one of these per team each time its tab becomes visible.
 */
namespace GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.ViewModels
{
    using GardeRio.Common.Log;
    using GardeRio.Common.UI;
    using GardeRio.RaceManager.Core.Core;
    using GardeRio.RaceManager.Core.ObjectLogic;
    using GardeRio.RaceManager.Core.ObjectModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public  class ChampTeamModel : IViewModel
    {
        public event Action Refresh;

        public event Action Finished;

        public Championship Champ { get; set; }

        public ChampTeam ChampTeam { get; set; }
        
        public Dictionary<string, CarclassRacer> Racers { get; set; }

        public ChampTeamModel(Championship champ, ChampTeam champTeam)
        {
            if(champ == null)
            {
                return;
            }
            Champ = champ;
            ChampTeam = champTeam;
            ChampTeam.AutoSave = true;
            ChampTeam.Team.AutoSave = true;
        }

        /// <summary>
        /// The team in one netting: Racers holds its racer of each car class (by code) in that netting.
        /// </summary>
        public ChampTeamModel(Championship champ, ChampTeam champTeam, INetting netting) : this(champ, champTeam)
        {
            // Each car class id is mapped to its code so that racers can be keyed by code.
            var codes = champ.Carclasses.ToDictionary(c => c.Id, c => c.Code);
            Racers = new Dictionary<string, CarclassRacer>();
            // If two racers share a car class, the later one replaces the earlier under the same
            // code.
            champTeam.GetRacers(netting).ForEach(cr => Racers[codes[cr.CarclassId]] = cr);
        }
    }
}
