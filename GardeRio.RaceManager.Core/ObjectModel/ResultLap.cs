/*
 * Maps one lap record to CM1RESULTLAPS. It holds the competition, racer and stage, a decimal value
 * and an integer fine. Racer is a field linked by association on RacerId. No primary key is
 * declared on this class.
 */
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    [TableName("CM1RESULTLAPS")]
    public abstract class ResultLap : EditableEntity
    {
        [MapField("RLP_COMP")]
        public abstract int CompId { get; protected internal set; }

        [MapField("RLP_RACER")]
        public abstract int RacerId { get; protected internal set; }

        [MapField("RLP_STAGE")]
        public abstract Stage Stage { get; protected internal set; }

        [MapField("RLP_DEC")]
        public abstract decimal Dec { get; protected internal set; }

        [MapField("RLP_FINE")]
        public abstract int Fine { get; protected internal set; }

        /// <summary>
        /// A public field, not a property, joined to Racer.Id through RacerId.
        /// </summary>
        [Association(ThisKey = "RacerId", OtherKey = "Id")]
        public Racer Racer;
    }
}
