/*
 * Hosts the championship page and previews or prints the championship protocol. Both output paths
 * load the "champ" flow document from a new PrintPage window and give that page this view's data
 * context. One path shows the page as a modal preview and the other sends the document through a
 * print dialog. The list refresh handler asks the sender's tagged model factory to rebuild.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Printing;
using GardeRio.Common.UI.Core;

namespace GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.Views
{
    /// <summary>
    /// Interaction logic for ChampionshipView.xaml
    /// </summary>
    public partial class ChampionshipView : UserControl
    {
        public ChampionshipView()
        {
            InitializeComponent();
        }       

        /// <summary>
        /// The page window is shown so the document sits in a live window with its data context
        /// before printing. It is closed on every path, including when the template is missing or
        /// the dialog is cancelled.
        /// </summary>
        internal void Print_Click(object sender, RoutedEventArgs e)
        {
            var print = new PrintPage();
            var doc = print.FindResource("champ") as FlowDocument;
            if (doc != null)
            {
                print.Visibility = System.Windows.Visibility.Hidden;
                print.document.Document = doc;
                print.DataContext = this.DataContext;
                print.Show();

                var dia = new PrintDialog();
                // Documents whose minimum page width is above 1000 print landscape, so
                // MinPageWidth 1100 gives landscape and 800 gives portrait.
                dia.PrintTicket.PageOrientation = doc.MinPageWidth > 1000 ? PageOrientation.Landscape : PageOrientation.Portrait;

                if (dia.ShowDialog() == true)
                {
                    // Page size and column width are set to the printable area chosen in the
                    // dialog, with no gap, so the flow document lays out as one full-width column
                    // per page.
                    doc.PageHeight = dia.PrintableAreaHeight;
                    doc.PageWidth = dia.PrintableAreaWidth;
                    doc.ColumnGap = 0;
                    doc.ColumnWidth = dia.PrintableAreaWidth;
                    dia.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, "Протокол");
                }
            }
            print.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var print = new PrintPage();
            var doc = print.FindResource("champ") as FlowDocument;
            if (doc == null)
                return;

            print.document.Document = doc;
            print.DataContext = this.DataContext;
            
            // Preview path: the page opens modally and this handler returns only after it is
            // closed.
            print.ShowDialog();
        }

        // Список зачётов класса (CarclassNettings[код]) строится заново при показе и раскрытии списка
        private void Nettings_Refresh(object sender, System.EventArgs e)
        {
            // Only a Tag holding an IModelFactory triggers a refresh; any other Tag, or none, is
            // ignored.
            var factory = ((FrameworkElement)sender).Tag as IModelFactory;
            if (factory != null)
                factory.Refresh();
        }
    }
}
