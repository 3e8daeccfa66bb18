/*
 * Maps a practice session's settings: automatic mode, the time before the session, ride and wait
 * durations, and the number of rides. New builds an unsaved instance filled with default timings.
 * Reads and saves go through PracticeManager. The Save extension inserts a practice that has no Id
 * yet and updates one that has, so the same call works before and after the first store.
 */
using System.Collections.Generic;
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    [MapField("PRA_ID", "Id")]
    [TableName("CM1PRACTICIES")]
    public abstract class Practice : AutoSaveIdEntity<Practice>
    {
        [MapField("PRA_AUTOMATIC")]
        public abstract bool Automatic { get; set; }

        [MapField("PRA_BEFORE")]
        public abstract System.TimeSpan BeforeTime { get; set; }

        [MapField("PRA_RIDE")]
        public abstract System.TimeSpan RideTime { get; set; }

        [MapField("PRA_WAIT")]
        public abstract System.TimeSpan WaitTime { get; set; }

        [MapField("PRA_RIDES")]
        public abstract int NumberOfRides { get; set; }


        public static Practice New()
        {
            var c = PracticeManager.Instance.CreateInstance();
            c.Automatic = false;
            // TimeSpan(days, hours, minutes, seconds): this gives 30 seconds before the ride, a
            // 3-minute ride, a 1-minute wait, and 5 rides.
            c.BeforeTime = new System.TimeSpan(0, 0, 0, 30);
            c.RideTime = new System.TimeSpan(0, 0, 3, 0);
            c.WaitTime = new System.TimeSpan(0, 0, 1, 0);
            c.NumberOfRides = 5;
            return c;
        }

        public static List<Practice> Select()
        {
            return PracticeManager.Instance.Select();
        }

        /// <summary>
        /// Returns the same rows as Select, through the base SelectAll.
        /// </summary>
        public static List<Practice> AllPracticies()
        {
            return PracticeManager.Instance.SelectAll();
        }
    }

    public static class PracticeHelper
    {
        public static int Save(this Practice practice)
        {
            // With Id 0 the practice is inserted and receives its new Id; any other Id updates the
            // row. Both paths return the Id.
            return practice.Id != 0 ? PracticeManager.Instance.Save(practice) : PracticeManager.Instance.Create(practice);
        }
    }
}
