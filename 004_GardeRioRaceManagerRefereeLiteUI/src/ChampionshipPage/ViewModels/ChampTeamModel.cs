namespace GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.ViewModels
{
    using GardeRio.Common.Log;
    using GardeRio.Common.UI;
    using GardeRio.RaceManager.Core.Core;
    using GardeRio.RaceManager.Core.ObjectLogic;
    using GardeRio.RaceManager.Core.ObjectModel;
    using System;
    using System.Collections.Generic;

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
    }
}
