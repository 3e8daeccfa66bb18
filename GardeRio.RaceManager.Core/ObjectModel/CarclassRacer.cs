/*
 * Maps one row of CM1CARCLASSRACERS, which records that a racer takes part in one car class of one
 * championship. The row also holds an optional team netting and the results of each race stage.
 * The key is the three columns champ, car class and racer, so a racer has at most one row per car
 * class per championship. The association properties are filled by loading queries or by the
 * chainable Set methods. TeamNetting and the *Sort properties are derived in memory and never
 * mapped to columns.
 */
namespace GardeRio.RaceManager.Core.ObjectModel
{
    using System.Linq;
    using GardeRio.RaceManager.Core.Core;
    using BLToolkit.DataAccess;
    using BLToolkit.Mapping;
    
    [TableName("CM1CARCLASSRACERS")]
    public abstract class CarclassRacer : AutoSaveEntity<CarclassRacer>
    {
        /// <summary>
        /// The key properties have protected internal setters, so code outside this assembly cannot
        /// change which row an object refers to.
        /// </summary>
        [PrimaryKey(0), MapField("CCR_CHAMP")]
        public abstract int ChampId { get; protected internal set; }
        [PrimaryKey(1), MapField("CCR_CARCLASS")]
        public abstract int CarclassId { get; protected internal set; }
        [PrimaryKey(2), MapField("CCR_RACER")]
        public abstract int RacerId { get; protected internal set; }
        /// <summary>
        /// Nullable, because a racer need not belong to any team netting.
        /// </summary>
        [MapField("CCR_TEAM")]
        public abstract int? TeamNettingId { get; set; }
        [MapField("CCR_QUAL")]
        public abstract decimal? QualResult { get; set; }
        [MapField("CCR_PREP")]
        public abstract decimal? PrepResult { get; set; }
        [MapField("CCR_SEMI")]
        public abstract decimal? SemiResult { get; set; }
        [MapField("CCR_JUNIFINAL")]
        public abstract decimal? JuniFinalResult { get; set; }
        [MapField("CCR_FINAL")]
        public abstract decimal? FinalResult { get; set; }

        [Association(ThisKey = "CarclassId", OtherKey = "Id")]
        public Carclass Carclass { get; set; }
        [Association(ThisKey = "RacerId", OtherKey = "Id")]
        public Racer Racer { get; set; }
        [Association(ThisKey = "ChampId,RacerId", OtherKey = "ChampId,RacerId")]
        public ChampRacer ChampRacer { get; set; }
        [Association(ThisKey = "ChampId,CarclassId", OtherKey = "ChampId,CarclassId")]
        public ChampCarclass ChampCarclass { get; set; }

        /// <summary>
        /// Each Set returns this, so the calls can be chained, for example
        /// cr.Set(carclass).Set(racer).
        /// </summary>
        public CarclassRacer Set(Carclass carclass)
        {
            this.Carclass = carclass;
            return this;
        }
        public CarclassRacer Set(Racer racer)
        {
            this.Racer = racer;
            return this;
        }
        public CarclassRacer Set(ChampRacer champRacer)
        {
            this.ChampRacer = champRacer;
            return this;
        }
        /// <summary>
        /// Looks up TeamNettingId among the championship's nettings through ChampRacer.Champ. It
        /// returns null when ChampRacer or its Champ is not loaded, or when no netting has that Id,
        /// including when TeamNettingId is null.
        /// </summary>
        public INetting TeamNetting
        {
            get
            {
                if ((ChampRacer != null) && (ChampRacer.Champ != null))
                {
                    return ChampRacer.Champ.Nettings.FirstOrDefault(n => (n.Id == TeamNettingId));
                }
                return null;
            }
        }


        /// <summary>
        /// A missing qualifying result becomes decimal.MaxValue, so racers without a time sort
        /// after everyone in ascending order. For example, 61.2 and null sort as 61.2 first, then
        /// null.
        /// </summary>
        [MapIgnore()]
        public decimal? QualResultSort => QualResult ?? decimal.MaxValue;
        /// <summary>
        /// The other stages map a missing result to 0 instead, so in descending order a racer
        /// without a result comes after every positive result.
        /// </summary>
        [MapIgnore()]
        public decimal? PrepResultSort => PrepResult ?? 0;
        [MapIgnore()]
        public decimal? SemiResultSort => SemiResult ?? 0;
        [MapIgnore()]
        public decimal? JuniFinalResultSort => JuniFinalResult ?? 0;
        [MapIgnore()]
        public decimal? FinalResultSort => FinalResult ?? 0;
    }
}
