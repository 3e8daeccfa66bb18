/*
 * Shows a competition list under the key "compJuni" and, on sort, replaces any existing sort of
 * RacersView with a fixed multi-key order.
 */
using GardeRio.Common.UI;
using System.Windows;
using System.ComponentModel;

namespace GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.Views
{
    /// <summary>
    /// Interaction logic for CompetitionJuniView.xaml
    /// </summary>
    public partial class CompetitionJuniView : CompetitionBase
    {
        public CompetitionJuniView()
            : base("compJuni")
        {
            InitializeComponent();
        }

        internal override void Sort_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first stops earlier sort keys from taking priority; later descriptions only
            // break ties, so JuniFinalResultSort decides first and Racer.Rating last.
            RacersView.SortDescriptions.Clear();

            RacersView.SortDescriptions.Add(new SortDescription("CarclassRacer.JuniFinalResultSort", ListSortDirection.Descending));
            RacersView.SortDescriptions.Add(new SortDescription("CarclassRacer.PrepResultSort", ListSortDirection.Descending));
            RacersView.SortDescriptions.Add(new SortDescription("CarclassRacer.QualResultSort", ListSortDirection.Ascending));
            RacersView.SortDescriptions.Add(new SortDescription("Racer.Rating", ListSortDirection.Ascending));
        }
    }
}
