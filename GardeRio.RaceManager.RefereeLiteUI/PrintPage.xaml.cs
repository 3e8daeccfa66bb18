/*
 * Shows a flow document in a viewer named document and prints it. On load the zoom is set so the
 * document's minimum page width fits the viewer; on print the page is sized to the chosen
 * printer's printable area.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using System.Windows.Documents;
using GardeRio.Common.Core;

namespace GardeRio.RaceManager.RefereeLiteUI
{
    /// <summary>
    /// Interaction logic for PrintPage.xaml
    /// </summary>
    public partial class PrintPage : Window
    {
        public Property<System.Double> FlowWidth { get; set; }

        public PrintPage()
        {
            FlowWidth = new Property<Double>();
            InitializeComponent();
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            var printDlg = new PrintDialog
            {
                PrintTicket = { PageOrientation = document.Document.MinPageWidth > 1000 ? PageOrientation.Landscape : PageOrientation.Portrait }
            };
            if (printDlg.ShowDialog() == true)
            {
                document.Document.PageHeight = printDlg.PrintableAreaHeight;
                document.Document.PageWidth = printDlg.PrintableAreaWidth;
                // A zero gap and a column as wide as the page give one column per printed page.
                document.Document.ColumnGap = 0;
                document.Document.ColumnWidth = printDlg.PrintableAreaWidth;
                printDlg.PrintDocument(((IDocumentPaginatorSource)document.Document).DocumentPaginator, "Протокол");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // For example, width 800 and minimum page width 1000 give 100·800/1000 − 1.5 = 78.5
            // percent.
            document.Zoom = 100 * document.ActualWidth / document.Document.MinPageWidth-1.5;
        }
    }
}
