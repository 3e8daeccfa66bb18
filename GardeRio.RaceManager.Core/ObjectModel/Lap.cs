/*
 * Maps the lap entity to table CM1LAPS. It holds a racer's overall race time, the stage part and
 * the single lap time, together with the racer it belongs to.
 */
using System;

using BLToolkit.Mapping;
using BLToolkit.DataAccess;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    #region LAPS
    
    /// <summary>
    /// At class level, this maps the inherited Id member to column LAP_ID, because Id is declared
    /// on the base entity rather than here.
    /// </summary>
    [MapField("LAP_ID", "Id")]
    [TableName("CM1LAPS")]
    public abstract class Lap : Core.Entity
    {
        [MapField("LAP_COMP")]
        public abstract int CompId { get; protected internal set; }

        [MapField("LAP_RACER")]
        public abstract int RacerId { get; protected internal set; }

        [MapField("LAP_STAGE")]
        public abstract Stage Stage { get; protected internal set; }

        /// <summary>
        /// Результат участника в целом
        /// </summary>
        [MapField("LAP_RACETIME")]
        public abstract TimeSpan RaceTime { get; protected internal set; }

        /// <summary>
        /// Результат участника, этапа целом
        /// </summary>
        [MapField("LAP_RACEPART")]
        public abstract int RacePart { get; protected internal set; }

        /// <summary>
        /// Результат участника, этапа, круга
        /// </summary>
        [MapField("LAP_TIME")]
        public abstract TimeSpan LapTime { get; protected internal set; }

        /// <summary>
        /// A plain field, not a mapped column. The association joins this row's RacerId to
        /// Racer.Id, so the racer can be loaded alongside the lap.
        /// </summary>
        [Association(ThisKey = "RacerId", OtherKey = "Id")]
        public Racer Racer;
    }
    #endregion
}
