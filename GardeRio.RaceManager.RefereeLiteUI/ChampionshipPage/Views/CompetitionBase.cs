/*
 * Base for competition result views. It narrows a shared collection view of racers to one netting,
 * sorts it through an overridable hook, numbers or clears places, and prints the list through a
 * named flow-document template. Setting Netting rebinds the view's source to the data context's
 * NettingRacers entry for that key and copies the matching netting into NettingData. The data
 * context may arrive after Netting is set from markup, so every data-context change reapplies the
 * current value. Subclasses supply the template name and the sort order.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using GardeRio.RaceManager.Core.Core;
using GardeRio.Common.Core;
using GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.ViewModels;
using GardeRio.Common.Log;

namespace GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.Views
{
    public class CompetitionBase : UserControl
    {
        /// <summary>
        /// The setter also rebinds the view: the old source binding is cleared and a new one uses
        /// the path DataContext.NettingRacers[value] with this control as source, so value 3 binds
        /// DataContext.NettingRacers[3]. NettingData keeps its previous value when the data context
        /// is not a CompetitionModel or its Nettings has no such key.
        /// </summary>
        public int Netting { 
            get { return _netting; } 
            set {
                _netting = value;
                var model = DataContext as CompetitionModel;
                if (model != null)
                {
                    if (model.Nettings.ContainsKey(_netting))
                        this.NettingData.Value = model.Nettings[_netting];
                }

                BindingOperations.ClearBinding(RacersView, CollectionViewSource.SourceProperty);
                BindingOperations.SetBinding(RacersView, CollectionViewSource.SourceProperty,
                    new Binding(string.Format("DataContext.NettingRacers[{0}]", value)) { Source = this });
             } 
        }
        private int _netting;

        public int Carclass
        { get;
            set; }

        public CollectionViewSource RacersView { get; set; }
        public Property<INetting> NettingData { get; set; }

        /// <summary>
        /// Resource key of the flow document used both for preview and for printing.
        /// </summary>
        private string PrintTemplate { get; set; }

        protected CompetitionBase(string printTemplate)
        {
            PrintTemplate = printTemplate;            
            RacersView = new CollectionViewSource();
            RacersView.Filter += CollectionViewSource_Filter;            
            NettingData = new Property<INetting>();

            // The base Sort_Click does nothing, so the order changes here only through an
            // override.
            this.Loaded += (o, e) => Sort_Click(null, null);            
            this.DataContextChanged += (o, e) => Netting = _netting; // NettingData по модели, пришедшей после Netting из разметки
        }

        void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // Items that are not CompRacerModel are rejected. All others pass only when
            // NoneNetting.IsNetting accepts the racer's championship racer for the current
            // netting.
            var racer = e.Item as CompRacerModel;
            if (racer == null)
            {
                e.Accepted = false;
            }
            else
                e.Accepted = NoneNetting.IsNetting(racer.CarclassRacer.ChampRacer, Netting);
        }

        internal void Button_Click(object sender, RoutedEventArgs e)
        {
            var print = new PrintPage();
            var doc = print.FindResource(PrintTemplate) as FlowDocument;
            if (doc == null)
                return;

            print.document.Document = doc;
            print.DataContext = this;
            print.ShowDialog();
        }


        internal virtual void Sort_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Places follow the view's current sort and filter, and each visible racer gets 1, 2, 3 in
        /// order. Team places are counted separately over only those racers whose TeamNettingId
        /// equals the current netting. With four visible racers where the second and fourth
        /// qualify, they get team places 1 and 2. Refresh then makes the view re-sort and re-filter
        /// with the new values.
        /// </summary>
        internal virtual void SetPositions_Click(object sender, RoutedEventArgs e)
        {
            if (RacersView.View != null)
            {
                var pos = 0;
                RacersView.View.Cast<CompRacerModel>().ToList().ForEach(r => r.Position = ++pos);

                var teamPos = 0;
                RacersView.View.Cast<CompRacerModel>().Where(m => m.CarclassRacer.TeamNettingId == Netting && m.CarclassRacer.TeamNettingId != null).ToList().ForEach(r => r.TeamPosition = ++teamPos);

                RacersView.View.Refresh();
            }
        }
        /// <summary>
        /// Clears both place numbers on the same racers that SetPositions_Click numbers.
        /// </summary>
        internal virtual void ClearPositions_Click(object sender, RoutedEventArgs e)
        {
            if (RacersView.View != null)
            {
                RacersView.View.Cast<CompRacerModel>().ToList().ForEach(r => r.Position = null);
                RacersView.View.Cast<CompRacerModel>().Where(m => m.CarclassRacer.TeamNettingId == Netting && m.CarclassRacer.TeamNettingId != null).ToList().ForEach(r => r.TeamPosition = null);

                RacersView.View.Refresh();
            }
        }

        internal void document_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Zoom is a percentage that scales the document's minimum page width to the viewer
            // width, minus 1.5. A width of 800 with MinPageWidth 1000 gives 100*800/1000 - 1.5 =
            // 78.5. A zero width is skipped.
            var scroll = sender as FlowDocumentScrollViewer;
            if (scroll != null && scroll.ActualWidth > 0)
                scroll.Zoom = 100 * scroll.ActualWidth / scroll.Document.MinPageWidth - 1.5;
        }

        internal void document_Loaded(object sender, RoutedEventArgs e)
        {
            // Reuses the size handler, which never reads its event args, to set the first zoom.
            document_SizeChanged(sender, null);
        }

        internal void Print_Click(object sender, RoutedEventArgs e)
        {
            // Places are recomputed first so the printed protocol shows the current numbering.
            SetPositions_Click(null, null);

            var print = new PrintPage();
            var doc = print.FindResource(PrintTemplate) as FlowDocument;
            if (doc != null)
            {
                print.Visibility = System.Windows.Visibility.Hidden;
                print.document.Document = doc;
                // Here the data context is this control rather than the model, so the template
                // binds to view properties such as RacersView and NettingData.
                print.DataContext = this;
                print.Show();

                var dia = new PrintDialog();
                // Same orientation rule: MinPageWidth above 1000 prints landscape.
                dia.PrintTicket.PageOrientation = doc.MinPageWidth > 1000 ? System.Printing.PageOrientation.Landscape : System.Printing.PageOrientation.Portrait;

                if (dia.ShowDialog() == true)
                {
                    doc.PageHeight = dia.PrintableAreaHeight;
                    doc.PageWidth = dia.PrintableAreaWidth;
                    doc.ColumnGap = 0;
                    doc.ColumnWidth = dia.PrintableAreaWidth;

                    dia.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, "Протокол");
                }
            }
            print.Close();
        }
    }
}
