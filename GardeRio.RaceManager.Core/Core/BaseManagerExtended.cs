/*
 * Extension methods on the mapping library's tables. They select an entity by id, run a query into
 * a list with the option of swallowing any error, filter link tables by either or both of their
 * two keys, and begin an insert that fills both keys of a link row. Each method except ToList only
 * builds a query. Nothing reaches the database until the caller enumerates the result or finishes
 * the insert.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using BLToolkit.Data.Linq;

#endregion

namespace GardeRio.RaceManager.Core.Core
{
    internal static class BaseManagerExtended
    {
        /// <summary>
        /// The comparison uses a nullable id, so callers can pass an unset id without converting it
        /// first.
        /// </summary>
        public static IQueryable<TE> Select<TE>(this Table<TE> table, int? id) where TE : Entity
        {
            return from e in table where e.Id == id select e;
        }
        /// <summary>
        /// When withoutException is true, any failure during execution returns an empty list, so
        /// callers cannot tell "no rows" from "query failed". When it is false, the exception is
        /// rethrown with its original stack.
        /// </summary>
        public static List<T> ToList<T>(this IQueryable<T> table, bool withoutException)
        {
            try
            {
                return table.ToList();
            }
            catch(Exception)
            {
                if (withoutException)
                    return new List<T>();
                throw;
            }
        }

        public static IQueryable<TJE> Select<TJE, TFE, TSE>(this Table<TJE> table, int fId, int sId)
            where TJE : JoinEntitys<TFE, TSE> where TFE : Entity where TSE : Entity
        {
            // A row matches only when both keys match.
            return table.Where(j => j.FrsId == fId && j.ScnId == sId);
        }
        public static IQueryable<TJE> SelectByFirst<TJE, TFE, TSE>(this Table<TJE> table, int fId)
            where TJE : JoinEntitys<TFE, TSE> where TFE : Entity where TSE : Entity
        {
            return table.Where(j => j.FrsId == fId);
        }
        public static IQueryable<TJE> SelectBySecond<TJE, TFE, TSE>(this Table<TJE> table, int sId)
            where TJE : JoinEntitys<TFE, TSE> where TFE : Entity where TSE : Entity
        {
            return table.Where(j => j.ScnId == sId);
        }
        /// <summary>
        /// Sets FrsId and then ScnId on the insertable. The caller still has to add any other
        /// columns and run the insert.
        /// </summary>
        public static IValueInsertable<TJE> Value<TJE>(this Table<TJE> table, int fId, int sId)
            where TJE : IJoinEntitys
        {
            var q = table.Value(j => j.FrsId, fId);
            return q.Value(j => j.ScnId, sId);
        }
    }
}
