/*
 * Presents one racer's entry in one competition and netting as a row. It takes the racer, the
 * carclass entry and the netting, and fetches the matching netting entry through ChampRacerHelper.
 * From these it derives a team score, a result rank and a one-letter netting marker. Position and
 * TeamPosition are set from outside, and the derived values follow them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using GardeRio.RaceManager.Core.ObjectModel;
using GardeRio.RaceManager.Core.ObjectLogic;
using System.Collections.ObjectModel;
using GardeRio.Common.UI.Core;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.ViewModels
{
    public class CompRacerModel : GardeRio.Common.UI.IViewModel
    {
        public event Action Refresh;
        public event Action Finished;

        public int? Position { get; set; }
        public int? TeamPosition { get; set; }

        /// <summary>
        /// Team points by finishing place, index 0 being first place; 20 places score.
        /// </summary>
        protected readonly List<int> TeamScoresMap = new List<int> { 400, 300, 225, 169, 127, 96, 71, 53, 40, 30, 22, 17, 13, 9, 7, 5, 4, 3, 2, 1 };
        /// <summary>
        /// For example, TeamPosition 1 gives 400, 3 gives 225, 20 gives 1; above 20, or null, gives
        /// null.
        /// </summary>
        public int? TeamScore
        {
            get
            {
                return TeamPosition != null
                           ? (TeamPosition > TeamScoresMap.Count ? (int?)null : TeamScoresMap[TeamPosition.Value - 1])
                           : null;
            }
        }
        protected readonly List<string> ResultRanksMap = new List<string> { "", "" };
        /// <summary>
        /// Only positions 1 and 2 have table entries; higher positions or a null position give
        /// null.
        /// </summary>
        public string ResultRank
        {
            get
            {
                return Position != null
                            ? (Position > ResultRanksMap.Count ? null : ResultRanksMap[Position.Value - 1])
                            : null;
            }
        }

        public string NetDesc
        {
            get
            {
                // Returns one letter when the racer's team netting id differs from this netting's
                // id, and the other when they match.
                if (CarclassRacer.TeamNettingId != Netting.Id)
				{
					return "Л";
				}
				else
				{
                    return "К";
				}
            }
        }

        public Championship Champ { get; set; }
        public ObservableCollection<Team> AllowTeams { get; set; }

        public Racer Racer { get; set; }
        public CarclassRacer CarclassRacer { get; set; }
        public INetting Netting { get; set; }
        public NettingRacer NettingRacer { get; set; }


        public CompRacerModel(Championship champ, CarclassRacer carclassRacer, INetting netting)
        {
            // A null championship leaves every property null.
            if (champ == null)
                return;

            champ.Carclasses.ToDictionary(c => c.Id, c => c.Code);
            Champ = champ;
            Racer = carclassRacer.Racer;
            CarclassRacer = carclassRacer;
            Netting = netting;
            // Looks up the netting entry through the championship racer behind the carclass entry,
            // so carclassRacer must not be null.
            NettingRacer = ChampRacerHelper.GetNettingRacer(CarclassRacer.ChampRacer, netting);
            NettingRacer.AutoSave = true;
            
            // для Combo в \ChampionshipPage\Views\TeamsView.xaml
            AllowTeams = new ObservableCollection<Team>(champ.Teams.Select(t => t.Team));

            CarclassRacer.AutoSave = true;

        }

    }
}
