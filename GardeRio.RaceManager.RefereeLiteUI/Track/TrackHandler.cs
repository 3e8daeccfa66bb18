/*
 * Relays track controller events from CommandFactory's static events to the ITrackEvent held in
 * TrackEvent, and does nothing for an event while TrackEvent is null. The static Instance
 * subscribes once when the type is initialized, and Dispose unsubscribes; any other instance
 * created would subscribe as well. Lap reports are filtered per track so that a lap number
 * repeated on the same track is forwarded only once, and starting a competition clears that
 * memory.
 */
namespace GardeRio.RaceManager.RefereeLiteUI.Track
{
    using GardeRio.RaceManager.Core.Core;
    using GardeRio.TrackController.Driver;
    using System;

    public class TrackHandler : IDisposable, ITrackEvent
    {
        /// <summary>
        /// Holds the last lap number seen on each of 8 tracks, indexed by track number; it is reset
        /// to 0 at construction and at each start.
        /// </summary>
        private readonly int[] _laps;

        public static TrackHandler Instance = new TrackHandler();

        public ITrackEvent TrackEvent { get; set; }

        public TrackHandler()
        {
            _laps = new int[8];
            for (int i = 0; i < _laps.Length; i++)
            {
                _laps[i] = 0;
            }
            CommandFactory.SetLapData += SetLapData;
            CommandFactory.TimeLeftComp += TimeLeftComp;
            CommandFactory.StartedComp += StartedComp;
            CommandFactory.StopedComp += StopedComp;
            CommandFactory.GreenLightComp += GreenLightComp;
        }

        public void Dispose()
        {
            CommandFactory.SetLapData -= SetLapData;
            CommandFactory.TimeLeftComp -= TimeLeftComp;
            CommandFactory.StartedComp -= StartedComp;
            CommandFactory.StopedComp -= StopedComp;
            CommandFactory.GreenLightComp -= GreenLightComp;
        }

        public void SetLapData(int track, int lap, ushort lastTime, ushort raceTime)
        {
            // Tracks 8 and up are ignored, and a report equal to the stored lap is dropped: with
            // lap 3 stored, a second lap 3 is skipped, while lap 4 is forwarded and stored.
            // Because the reset value is 0, a lap 0 report right after a start is also dropped.
            if(track >= _laps.Length || _laps[track] == lap)
            {
                return;
            }
            if (TrackEvent != null)
            {
                TrackEvent.SetLapData(track, lap, lastTime, raceTime);
            }
            // The lap is stored even when no TrackEvent is attached, so a listener attached later
            // does not receive a lap that was already seen.
            _laps[track] = lap;
        }

        public void TimeLeftComp(ushort raceTime)
        {
            if (TrackEvent != null)
            {
                TrackEvent.TimeLeftComp(raceTime);
            }
        }

        public void StartedComp()
        {
            // The laps are cleared before the listener is notified, so lap 1 of the new run is
            // forwarded even if the previous run also reported lap 1.
            for (int i = 0; i < _laps.Length; i++)
            {
                _laps[i] = 0;
            }
            if (TrackEvent != null)
            {
                TrackEvent.StartedComp();
            }
        }

        public void StopedComp()
        {
            if (TrackEvent != null)
            {
                TrackEvent.StopedComp();
            }
        }

        public void GreenLightComp(ushort light)
        {
            if (TrackEvent != null)
            {
                TrackEvent.GreenLightComp(light);
            }
        }
    }
}
