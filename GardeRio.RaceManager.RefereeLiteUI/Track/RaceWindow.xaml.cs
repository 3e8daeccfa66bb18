/*
 * Окно заезда: реализует ITrackEvent, TrackHandler передаёт ему события контроллера (круги по дорожкам,
 * оставшееся время, светофор, начало и остановка заезда). Кнопки посылают контроллеру команды старта,
 * паузы, продолжения и остановки заезда.
 */
namespace GardeRio.RaceManager.RefereeLiteUI.Track
{
    using GardeRio.Common.Core;
    using GardeRio.TrackController.Driver;
    using System;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;

    public partial class RaceWindow : Window, ITrackEvent
    {
        /// <summary>
        /// One grid row: Track is 1-based and LastTime holds the last lap in seconds as text.
        /// </summary>
        public class TrackRow
        {
            public int Track { get; set; }
            public int Lap { get; set; }
            public string LastTime { get; set; }
        }

        private readonly ObservableCollection<TrackRow> _tracks = new ObservableCollection<TrackRow>();

        public RaceWindow()
        {
            InitializeComponent();
            ClearTracks();
            tracks.ItemsSource = _tracks;
        }

        /// <summary>
        /// Builds one empty row per configured track. It runs on construction and at every race
        /// start, so a changed track count takes effect at those points.
        /// </summary>
        private void ClearTracks()
        {
            _tracks.Clear();
            for (int i = 0; i < SettingsManager.Current.TrackCount.Value; i++)
            {
                _tracks.Add(new TrackRow { Track = i + 1 });
            }
        }

        // События приходят в потоке чтения драйвера, поэтому в окно попадают через Dispatcher
        private void OnUi(Action action)
        {
            // BeginInvoke queues the action and returns at once, so driver events are not held up
            // by the UI.
            Dispatcher.BeginInvoke(action);
        }

        // Команда заезда ждёт подтверждения, поэтому посылается не из потока окна
        private void Send(Action command)
        {
            Task.Run(() =>
            {
                try
                {
                    // Only SyncTimeoutException is caught, and its message is shown in the status
                    // text on the UI thread.
                    command();
                }
                catch (SyncTimeoutException ex)
                {
                    OnUi(() => status.Text = ex.Message);
                }
            });
        }

        public void SetLapData(int track, int lap, ushort lastTime, ushort raceTime)
        {
            OnUi(() =>
            {
                // track is a 0-based index; events for tracks beyond the existing rows are
                // dropped.
                if (track < _tracks.Count)
                {
                    // The row is replaced, not edited, because TrackRow has no change
                    // notification. lastTime is in milliseconds, so 12345 shows as 12.345 with the
                    // current culture's decimal separator.
                    _tracks[track] = new TrackRow { Track = track + 1, Lap = lap, LastTime = (lastTime / 1000.0).ToString("0.000") };
                }
            });
        }

        public void TimeLeftComp(ushort raceTime)
        {
            // raceTime is in seconds, so 75 shows as 1:15; the format has no hours part.
            OnUi(() => timeLeft.Text = TimeSpan.FromSeconds(raceTime).ToString(@"m\:ss"));
        }

        public void StartedComp()
        {
            OnUi(() =>
            {
                ClearTracks();
                status.Text = "Заезд начат";
            });
        }

        public void StopedComp()
        {
            OnUi(() => status.Text = "Заезд остановлен");
        }

        public void GreenLightComp(ushort light)
        {
            OnUi(() =>
            {
                var state = (LightState)light;
                lampText.Text = state.ToString();
                // Values other than Red and Green, including ones outside the enum, show a gray
                // lamp.
                lamp.Fill = state == LightState.Red ? Brushes.Red : state == LightState.Green ? Brushes.LimeGreen : Brushes.Gray;
            });
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            // The setting is read on the UI thread before the command moves to a pool thread.
            var raceTime = SettingsManager.Current.RaceTime.Value;
            Send(() => CommandFactory.StartComp(raceTime, 0, false, false, null, null, null));
        }

        private void Pause_Click(object sender, RoutedEventArgs e)
        {
            Send(() => CommandFactory.PauseComp(null, null));
        }

        private void Resume_Click(object sender, RoutedEventArgs e)
        {
            Send(() => CommandFactory.ResumeComp(null, null));
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            Send(() => CommandFactory.StopComp(null, null));
        }
    }
}
