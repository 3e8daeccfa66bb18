/*
 * Sets up the referee application. The constructor fixes the track count at 8, registers a
 * grand-prix competition schema under key 1, initialises the database and creates the demo object,
 * all before any window exists. On startup it sets the controller state and opens its port, then
 * shows the main window and a race window that is registered as the receiver of track events. On
 * exit the port is stopped and logging is shut down.
 */
using System.Windows;
using GardeRio.Common.Core;
using GardeRio.RaceManager.Core.Core;
using TController = GardeRio.TrackController.Driver.CommandFactory;
using GardeRio.RaceManager.RefereeLiteUI.Schema;
using TStateCommand = GardeRio.Common.Core.Emuns.TerminalState;
using GardeRio.Common.Log;
using GardeRio.TrackController.Driver;
using GardeRio.RaceManager.RefereeLiteUI.Track;

namespace GardeRio.RaceManager.RefereeLiteUI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static App CurrentApp  
        { 
            get 
            {
                return ((App)App.Current); 
            } 
        }
        public AppDemo Demo { get; set; }

        public Window Display { get; set; }

        public App()
            : base()
        {
            SettingsManager.Current.TrackCount.Value = 8;
            SchemaRegistrator.Schemas[1] = new GrandPrixCompetition();
            GlobalContext.Instance.InitDataBase();      
            Demo = new AppDemo();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            TController.StopPort();
            LogManager.ShutDown();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            TController.CurrentState = TStateCommand.Запушен;
            TController.StartPort(true);

            // Главное окно и рядом с ним окно заезда, которому TrackHandler передаёт события контроллера
            var main = new MainWindow();
            MainWindow = main;
            main.Show();
            // RestoreBounds is read only after main.Show(), because WPF reports it as empty for a
            // window that has not been shown. The race window is placed against the main window's
            // right edge, and Owner keeps it in front of the main window and closes it along with
            // it.
            var display = new RaceWindow { Owner = main, Left = main.RestoreBounds.Right, Top = main.RestoreBounds.Top };
            Display = display;
            TrackHandler.Instance.TrackEvent = display;
            display.Show();
        }
    }
}
