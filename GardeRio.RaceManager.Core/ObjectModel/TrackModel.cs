/*
 * Maps a track row of CM1TRACKS and its lanes. New builds a track with default name and owner,
 * length 2500, and eight lanes numbered 1 to 8 that all have colour "#FF000000". Lanes loads from
 * TrackLaneManager on first read and keeps that same collection afterwards. TrackHelper.Save
 * chooses insert or update by the id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    [TableName("CM1TRACKS")]
    [MapField("TRA_ID", "Id")]
    public abstract class Track : AutoSaveIdEntity<Track>
    {
        #region Fields

        [MapField("TRA_NAME")]
        public abstract string Name { get; set; }
        [MapField("TRA_OWNER")]
        public abstract string Owner { get; set; }
        [MapField("TRA_LENGTH")]
        public abstract int Length { get; set; }
        [MapField("TRA_LANES")]
        public abstract int NumberOfLanes { get; set; }

        /// <summary>
        /// Cached lane list; it stays null until Lanes is first read.
        /// </summary>
        private ObservableCollection<TrackLane> _lanes;
        #endregion
        #region Constructor

        public static Track New()
        {
            Track track = BaseManager<TrackManager, Track>.Instance.CreateInstance();
            track.Owner = "Owner";
            track.Name = "Name";
            track.Length = 2500;
            track.NumberOfLanes = 8;
            // The loop count is fixed at 8 and does not read NumberOfLanes.
            for ( int laneIndex = 0; laneIndex < 8; ++laneIndex )
                track.Lanes.Add(TrackLane.New(track, laneIndex + 1, "#FF000000"));

            return track;
        }

        public static List<Track> Select()
        {
            return BaseManager<TrackManager, Track>.Instance.Select();
        }

        public static List<Track> AllTracks()
        {
            return BaseManager<TrackManager, Track>.Instance.SelectAll();
        }

        #endregion

        public ObservableCollection<TrackLane> Lanes
        {
            // Once loaded, the collection is never reloaded, so its current contents are what
            // TrackManager.Create or Save pass on as lane colours.
            get { return _lanes != null ? _lanes : _lanes = new ObservableCollection<TrackLane>(TrackLaneManager.Instance.GetForTrack(this)); }
        }
    }

    public static class TrackHelper
    {
        /// <summary>
        /// Сохранить трэк
        /// </summary>
        public static int Save(this Track track)
        {
            // A zero id means the track was never inserted, so Create is used; any other id goes
            // to Save.
            if (track.Id != 0)
                return TrackManager.Instance.Save(track);
            else
                return TrackManager.Instance.Create(track);
        }
    }
}
