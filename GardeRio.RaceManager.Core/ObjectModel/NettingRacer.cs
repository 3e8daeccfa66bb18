/*
 * Maps a row of CM1NETTINGRACERS. Its key is champ, netting and racer in that order, and TeamId
 * holds the racer's team for that netting, or null when none is set. The associations match key
 * columns to reach the racer, the championship's netting and the championship racer, while Netting
 * is excluded from mapping and only filled through Set. Each Set returns the same instance, so it
 * can be used inside a LINQ Select.
 */
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    [TableName("CM1NETTINGRACERS")]
    public abstract class NettingRacer : AutoSaveEntity<NettingRacer>
    {
        [MapField("NER_CHAMP"), PrimaryKey(0)]
        public abstract int ChampId { get; protected internal set; }

        [MapField("NER_NETTING"), PrimaryKey(1)]
        public abstract int NettingId { get; protected internal set; }

        [MapField("NER_RACER"), PrimaryKey(2)]
        public abstract int RacerId { get; protected internal set; }

        [MapField("NER_TEAM")]
        public abstract int? TeamId { get; set; }
        #region эКСПАНСИЯ
        [MapIgnore]
        public INetting Netting { get; set; }
        [Association(ThisKey = "RacerId", OtherKey = "Id")]
        public Racer Racer { get; set; }

        [Association(ThisKey = "ChampId,NettingId", OtherKey = "ChampId,NettingId")]
        public ChampNetting ChampNetting { get; set; }

        [Association(ThisKey = "ChampId,RacerId", OtherKey = "ChampId,RacerId")]
        public ChampRacer ChampRacer { get; set; }

        public NettingRacer Set(INetting netting)
        {
            Netting = netting;
            return this;
        }

        public NettingRacer Set(Racer racer)
        {
            Racer = racer;
            return this;
        }

        public NettingRacer Set(ChampRacer champRacer)
        {
            ChampRacer = champRacer;
            return this;
        }
        #endregion
    }
}
