/*
 * Stores and updates championships and lists those still running. Create inserts the row and then
 * links every existing car class to the new championship, so car class data is ready at once. Edit
 * only updates rows that already have an Id.
 */
using System.Collections.Generic;
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    internal static class ChampionshipManagerExtended
    {
        /// <summary>
        /// A championship counts as active unless its status is Status.Отменен or Status.Завершен;
        /// this runs in the database as part of the query.
        /// </summary>
        public static IQueryable<Championship> SelectActive(this IQueryable<Championship> table)
        {
            return table.Where(e => (e.Status != Status.Отменен) && (e.Status != Status.Завершен));
        }
    }

    public class ChampionshipManager : BaseManager<ChampionshipManager, Championship>
    {
        public List<Championship> SelectActive()
        {
            return ChampionshipManagerExtended.SelectActive(Table).ToList();
        }

        public Championship Create(Championship champ)
        {
            // A non-zero Id means the championship is already stored, so it is returned unchanged
            // without inserting again or adding more car classes.
            if (champ.Id != 0)
            {
                return champ;
            }

            // The Id must be set before the loop, because AddCarclassToComp links each car class
            // to this championship.
            champ.Id = Insert(champ);
            foreach (var carclass in CarclassManager.Table.ToList())
            {
                ChampCarclassManager.Instance.AddCarclassToComp(champ, carclass);
            }
            return champ;
        }

        public Championship Edit(Championship champ)
        {
            // An unsaved championship is returned as is; use Create or ChampionshipHelper.Save to
            // store it first.
            if (champ.Id == 0)
            {
                return champ;
            }
            Update(champ);
            return champ;
        }
    }
}
