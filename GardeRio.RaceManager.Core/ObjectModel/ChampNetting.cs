/*
 * Maps one championship-to-netting link onto the CM1CHAMPNETTINGS table, with NettingId and
 * ChampId together forming the primary key. The class is abstract, so instances come from New,
 * which delegates to ChampNettingManager instead of a constructor.
 */
namespace GardeRio.RaceManager.Core.ObjectModel
{
    using BLToolkit.DataAccess;
    using BLToolkit.Mapping;
    using GardeRio.RaceManager.Core.Core;
    using GardeRio.RaceManager.Core.ObjectManager;
     /// <summary>
     /// PrimaryKey(0) and PrimaryKey(1) on the two properties below set NettingId as the first key
     /// column and ChampId as the second.
     /// </summary>
     [TableName("CM1CHAMPNETTINGS")]
    public abstract class ChampNetting : EditableEntity
    {
        /// <summary>   Идентификатор сетки. </summary>
        [MapField("CHN_NETTING"), PrimaryKey(0)]
        public abstract int NettingId { get; protected internal set; }
        
        /// <summary>   Идентификатор чемпионата. </summary>
        [MapField("CHN_CHAMP"), PrimaryKey(1)]
        public abstract int ChampId { get; protected internal set; }

        /// <summary>   Сетка. </summary>
        public INetting Netting { get; set; }

        /// <summary>   Создает пустой экземпляр сопоставления. </summary>
        ///
        /// <returns>   Пустое сопоставление. </returns>
        public static ChampNetting New()
        {
            return ChampNettingManager.Instance.CreateInstance();
        }
    }
}
