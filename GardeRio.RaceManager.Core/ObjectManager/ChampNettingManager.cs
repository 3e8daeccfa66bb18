/*
 * Reads and writes the links between championships and nettings, stored as ChampNetting rows.
 * GetFromChamp reads one championship's rows in NettingId order. GetNettings turns those rows into
 * INetting objects from the championship's schema. AddNettingToChamp inserts a link only when it
 * is missing and then reads it back. All of them work through the inherited Table query.
 */
namespace GardeRio.RaceManager.Core.ObjectManager
{
    using System.Collections.Generic;
    using System.Linq;
    using GardeRio.RaceManager.Core.Core;
    using BLToolkit.Data.Linq;
    using GardeRio.RaceManager.Core.ObjectModel;
    
    

    /// <summary>   Менеджер сопоставлений. </summary>

    public class ChampNettingManager : AnyBaseManager<ChampNettingManager, ChampNetting>
    {
        /// <summary>   Получить список сопоставлений привязанных к чемпионату. </summary>
        ///
        /// <param name="champ">    Чемпионат. </param>

        public List<ChampNetting> GetFromChamp(Championship champ)
        {
            // A championship Id of 0 returns an empty list without querying Table.
            if (champ.Id == 0)
            {
                return new List<ChampNetting>();
            }

            return Table.OrderBy(p => p.NettingId).GetFromChamp(champ).ToList();
        }

        /// <summary>   Получить сопоставления для списка сопоставлений чемпионата. </summary>
        ///
        /// <param name="champ">    Чемпионат. </param>

        public List<INetting> GetNettings(Championship champ)
        {
            if (champ.Id == 0)
            {
                return new List<INetting>();
            }

            // Each row is matched by NettingId against champ.Schema.Nettings; rows without a match
            // give null and are dropped, so the result can be shorter than GetFromChamp but keeps
            // its order.
            return
                GetFromChamp(champ).Select(
                    c => champ.Schema.Nettings.FirstOrDefault(n => n.Id == c.NettingId))
                    .Where(n => n != null).ToList();
        }
        
        /// <summary>   Добавить сопоставление к чемпионату. </summary>
        ///
        /// <param name="champ">    Чемпионат. </param>
        /// <param name="netting">  Сопоставление. </param>

        public ChampNetting AddNettingToChamp(Championship champ, INetting netting)
        {
            // The check stops the (NettingId, ChampId) pair, which is ChampNetting's primary key,
            // from being inserted twice, so a repeat call writes nothing.
            if (!Table.GetFromChamp(champ).SelectByNetting(netting).Any())
            {
                Table.Value(cs => cs.ChampId, champ.Id).Value(cs => cs.NettingId, netting.Id).Insert();
            }
           
            // The row is read back in both cases, so the caller gets the stored link whether it
            // was just inserted or already there.
            return Table.SelectByNetting(netting).GetFromChamp(champ).FirstOrDefault();
        }
    }

}
