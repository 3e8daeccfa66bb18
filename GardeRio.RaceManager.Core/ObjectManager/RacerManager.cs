/*
 * Queries and creates racer records. RacerManagerExtended adds query filters by status and by
 * exclusion on Id. RacerManager uses the status filter to list active racers and to pick the
 * rating for a new racer before inserting it through the inherited Insert.
 */
namespace GardeRio.RaceManager.Core.ObjectManager
{
    using System.Collections.Generic;
    using System.Linq;    
    using GardeRio.RaceManager.Core.Core;
    using BLToolkit.Data.Linq;
    using GardeRio.RaceManager.Core.ObjectModel;
    
    

    /// <summary>   Менеджер райдеров. </summary>
    internal static class RacerManagerExtended
    {
        /// <summary>   Фильтрует по статусу. </summary>
        /// 
        /// <param name="table">    Таблица. </param>
        /// <param name="status">   Статус. </param>
        /// 
        /// <returns>   Отфильтрованная таблица. </returns>
        public static IQueryable<Racer> SelectByStatus(this IQueryable<Racer> table, RacerStatus status)
        {
            return table.Where(e => e.Status == status);
        }

        /// <summary>   Возвращает райдеров, которые не содержатся в переданом запросе. </summary>
        /// 
        /// <param name="table">    Таблица. </param>
        /// <param name="notIn">    Запрос. </param>
        /// 
        /// <returns>   Список выбранных райдеров. </returns>
        public static IQueryable<Racer> NotIn(this IQueryable<Racer> table, IQueryable<Racer> notIn)
        {
            // A racer is kept when its Id differs from every Id in notIn; an empty notIn keeps all
            // racers, since All over an empty sequence is true.
            return table.Where(e => notIn.All(n => n.Id != e.Id));
        }
    }
    /// <summary>   Менеджер райдеров.</summary>
    public class RacerManager : BaseManager<RacerManager, Racer>
    {
        /// <summary>   Выбрать действующих райдеров. </summary>
        /// 
        /// <returns>   Список выбраных райдеров. </returns>
        public List<Racer> SelectActive()
        {
            return Table.SelectByStatus(RacerStatus.Действителен).ToList();
        }

        /// <summary>   Создать экземпляр Racer.</summary>
        /// 
        /// <param name="racer">    Объект райдера. </param>
        /// 
        /// <returns>   Идентификатор вновь созданного объекта Racer. </returns>
        public int Create(Racer racer)
        {
            if (!racer.Rating.HasValue)
            {
                // Only a missing rating is filled: it becomes the highest rating among active
                // racers plus one, so active ratings 3 and 7 give 8; with no rated active racers
                // Max yields null and the rating is 1.
                racer.Rating = (Table.SelectByStatus(RacerStatus.Действителен).Max(r => r.Rating) ?? 0) + 1;
            }
                // The value returned by Insert is stored as racer.Id and also returned.
                return racer.Id = Insert(racer);
        }
    }
}
