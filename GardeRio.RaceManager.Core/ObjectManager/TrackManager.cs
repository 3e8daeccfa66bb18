/*
 * Writes tracks together with their lane colours. After the track row is inserted or updated, the
 * colours of its Lanes are handed to TrackLaneManager in the collection's order.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GardeRio.RaceManager.Core.ObjectModel;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    public class TrackManager : BaseManager<TrackManager, Track>
    {
        public List<Track> Select()
        {
            return Table.ToList();
        }

        public int Create(Track track)
        {
            // Insert runs first and its id is stored on the track before the track is passed on
            // with its lanes.
            track.Id = Insert(track);
            TrackLaneManager.Instance.SetForTrack(track,
                track.Lanes.Select(l => l.Color).ToList()
                );

            return track.Id;
        }

        public int Save(Track track)
        {
            Update(track);
            TrackLaneManager.Instance.SetForTrack(track,
                track.Lanes.Select(l => l.Color).ToList()
                );

            return track.Id;
        }
    }
}
