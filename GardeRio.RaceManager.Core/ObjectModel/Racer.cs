/*
 * Describes a racer record on the CM1RACERS table, with the inherited Id bound to the RAC_ID
 * column. Static and extension methods forward to RacerManager. New makes an empty instance, and
 * SelectActive and AllRacers read lists. Save chooses between update and create by looking at Id,
 * and create assigns the next rating when none is set.
 */
namespace GardeRio.RaceManager.Core.ObjectModel
{
    using System;
    using System.Collections.Generic;
    using BLToolkit.DataAccess;
    using BLToolkit.Mapping;
    using GardeRio.RaceManager.Core.Core;
    using GardeRio.RaceManager.Core.ObjectManager;
        /// <summary>   Райдер. </summary>
    [MapField("RAC_ID", "Id"), TableName("CM1RACERS")]
    public abstract class Racer : AutoSaveIdEntity<Racer>
    {
        /// <summary>   Никнейм. </summary>
        [MapField("RAC_NICK")]
        public abstract string Nick { get; set; }

        /// <summary>   Имя. </summary>
        [MapField("RAC_NAME")]
        public abstract string Name { get; set; }
        
        /// <summary>   Дата рождения. </summary>
        [MapField("RAC_BIRTHDAY")]
        public abstract DateTime? Birthday { get; set; }
        
        /// <summary>   Статус. </summary>
        [MapField("RAC_STATUS")]
        public abstract RacerStatus Status { get; set; }
        
        /// <summary>   Номер памятной карты. </summary>
        [MapField("RAC_NUMPASS")]
        public abstract int? NumPass { get; set; }

        /// <summary>   Рейтинг. </summary>
        [MapField("RAC_RATING")]
        public abstract int? Rating { get; set; }

        #region Класс-помощник
        /// <summary>   Создает пустого райдера. </summary>
        ///
        /// <returns>   Пустой райдер. </returns>
        public static Racer New()
        {
            return RacerManager.Instance.CreateInstance();
        }

        /// <summary>   Выбрать действующих райдеров. </summary>
        ///
        /// <returns>   Список выбраных райдеров. </returns>
        public static List<Racer> SelectActive()
        {
            // Active means Status equals RacerStatus.Действителен, the same filter
            // RacerManager.Create uses to pick a rating.
            return RacerManager.Instance.SelectActive();
        }

        /// <summary>   Выбирает всех райдеров. </summary>
        ///
        /// <returns>   Список выбраных райдеров. </returns>
        public static List<Racer> AllRacers()
        {
            return RacerManager.Instance.SelectAll();
        }
        #endregion
    }

    /// <summary>
    /// Extension methods that persist a Racer through RacerManager.Instance.
    /// </summary>
    public static class RacerHelper
    {
        /// <summary>   Create Racer. </summary>
        ///
        /// <param name="racer">    The racer. </param>
        public static int Create(this Racer racer)
        {
            // RacerManager.Create picks a rating only when Rating is null, so a preset rating is
            // kept.
            return racer.Id = RacerManager.Instance.Create(racer);
        }

        /// <summary>   Сохранить racer. </summary>
        ///
        /// <param name="racer">    The racer. </param>
        public static int Save(this Racer racer)
        {
            // An Id of 0 sends the racer to Create, which inserts it and sets its Id; any other Id
            // updates the stored record, so after a first Save later calls update.
            return racer.Id != 0 ? RacerManager.Instance.Update(racer) : racer.Create();
        }
    }
}
