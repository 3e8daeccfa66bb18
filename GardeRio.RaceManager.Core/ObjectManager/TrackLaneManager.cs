/*
 * Reads and replaces the numbered, coloured lanes of a track.
 */
using System.Collections.Generic;
using System.Linq;
using BLToolkit.Data.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    internal static class TrackLaneManagerExtended
    {
        public static IQueryable<TrackLane> Lanes(this IQueryable<TrackLane> table, Track track)
        {
            return table.Where(tl => tl.TrackId == track.Id);
        }
    }

    public class TrackLaneManager : AnyBaseManager<TrackLaneManager, TrackLane>
    {
        public List<TrackLane> GetForTrack(Track track)
        {
            // A track with Id 0 yields an empty list without a query.
            if (track.Id == 0) return new List<TrackLane>();
            return Table.OrderBy(p => p.Number).Lanes(track).ToList();
        }

        public void SetForTrack(Track track, List<string> lanes)
        {
            // Replaces all lanes: existing rows are deleted, then each colour is inserted with
            // Number = index + 1, e.g. ["red", "blue"] gives lane 1 red and lane 2 blue; an empty
            // list leaves the track with no lanes.
            Table.Lanes(track).Delete();
            for (int i = 0; i < lanes.Count; i++)
            {
                Table.Value(cs => cs.TrackId, track.Id).Value(cs => cs.Number, (i + 1)).Value(cs => cs.Color, lanes[i]).Insert();
            }
        }
    }
}
