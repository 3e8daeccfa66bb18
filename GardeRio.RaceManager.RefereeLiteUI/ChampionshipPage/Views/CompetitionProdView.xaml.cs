/*
 * Production-class competition view that prints with the "compProd" template. Racers are sorted by
 * final result descending, then qualifying result ascending, then rating ascending.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.Views
{
    /// <summary>
    /// Interaction logic for CompetitionProdView.xaml
    /// </summary>
    public partial class CompetitionProdView : CompetitionBase
    {
        public CompetitionProdView()
            : base("compProd")
        {
            // Runs before InitializeComponent and works on the RacersView the base constructor
            // created. This method hides the base hook with new, so it runs only from here; the
            // base Loaded handler calls the base version.
            Sort_Click(null, null);
            InitializeComponent();
        }

        private new void Sort_Click(object sender, RoutedEventArgs e)
        {
            RacersView.SortDescriptions.Clear();
            RacersView.SortDescriptions.Add(new SortDescription("CarclassRacer.FinalResultSort", ListSortDirection.Descending));
            RacersView.SortDescriptions.Add(new SortDescription("CarclassRacer.QualResultSort", ListSortDirection.Ascending)); 
            RacersView.SortDescriptions.Add(new SortDescription("Racer.Rating", ListSortDirection.Ascending));
        }
    }
}
