/*
 * Code-behind for the competition view. It passes "comp" to CompetitionBase and replaces the racer
 * sort order when sorting is requested.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GardeRio.RaceManager.Core.ObjectLogic;
using GardeRio.RaceManager.Core.ObjectModel;
using GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.ViewModels;
using GardeRio.Common.Log;

namespace GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.Views
{
    /// <summary>
    /// Interaction logic for CompetitionView.xaml
    /// </summary>
    public partial class CompetitionView : CompetitionBase
    {
        public CompetitionView() : base("comp")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears first so repeated clicks do not stack duplicate keys. Keys apply in order, each
        /// later one only breaking ties: final, semifinal and preliminary results descending, then
        /// qualification result ascending, then rating ascending.
        /// </summary>
        internal override void Sort_Click(object sender, RoutedEventArgs e)
        {
            RacersView.SortDescriptions.Clear();
           
            RacersView.SortDescriptions.Add(new SortDescription("CarclassRacer.FinalResultSort", ListSortDirection.Descending)); // Финал 3
            RacersView.SortDescriptions.Add(new SortDescription("CarclassRacer.SemiResultSort", ListSortDirection.Descending)); // Полуфинал 2
            RacersView.SortDescriptions.Add(new SortDescription("CarclassRacer.PrepResultSort", ListSortDirection.Descending)); // Предварительный этап 1 и 2
            RacersView.SortDescriptions.Add(new SortDescription("CarclassRacer.QualResultSort", ListSortDirection.Ascending)); // Квалификация
            RacersView.SortDescriptions.Add(new SortDescription("Racer.Rating", ListSortDirection.Ascending)); // Рейтинг
        }

    }

}
