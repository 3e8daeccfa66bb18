/*
 * Manages the heats (stage items) of one competition stage. GetItems lists a stage's heats by
 * number. AutoGenerate asks the stage schema for heat sizes, deletes the existing heats, inserts
 * new ones numbered from 1 and assigns racers to tracks in list order. AddRacer and DelRacer shift
 * the other racers' start tracks to open or close a gap before saving the moved racer. The public
 * entry points run inside a DbManager transaction that rolls back on any exception and rethrows
 * it, so callers get the error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BLToolkit.Data.Linq;

using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    internal static class StageItemManagerExtended
    {
        /// <summary>
        /// A heat belongs to the stage only when both the competition id and the stage match.
        /// </summary>
        public static IQueryable<StageItem> SelectByStage(this IQueryable<StageItem> table, CompStage compStage)
        {
            return from qr in table where 
                                          qr.CompId == compStage.CompId && 
                                          qr.Stage == compStage.Stage select qr;
        }
    }

    public class StageItemManager : AnyBaseManager<StageItemManager, StageItem>
    {
        /// <summary>
        /// Hides the base Update and discards its result. A call made through the base type still
        /// reaches the base method.
        /// </summary>
        public new void Update(StageItem stageItem)
        {
            base.Update(stageItem);
        }

        public void Delete(StageItem stageItem)
        {
            base.Delete(stageItem);
        }

        public List<StageItem> GetItems(CompStage compStage)
        {
            var q = from si in Table.SelectByStage(compStage)
                    orderby si.Item
                    select si;
            return q.ToList();
        }

        public void AutoGenerate(CompStage compStage, IList<StageRacer> stageRacers)
        {
            // A single enumerator is shared across all heats, so each racer is placed exactly
            // once, in list order.
            var racer = stageRacers.GetEnumerator();
            var genItems = compStage.Schema.GetGenerateItemsRule(stageRacers.Count);
            // If the sizes do not sum to the racer count, nothing is changed. For example, 10
            // racers with sizes {4,4} return before any delete.
            if(genItems.Sum() != stageRacers.Count)
                return;
                
            // This overload opens no transaction of its own. Only the overload below wraps it in
            // one.
            Table.SelectByStage(compStage).Delete();
            
            compStage.Items = null;
            int item = 0;
            foreach (var i in genItems)
            {
                var stageItem = StageItem.New(compStage, ++item);
                stageItem.Status = StageItemStatus.Создан;
                stageItem.RacePart = 1;
                stageItem.RaceTime = new TimeSpan();
                Insert(stageItem);
                // Tracks run from 1 within each heat. With sizes {3,2}, racers one to three go to
                // heat 1 on tracks 1 to 3, and racers four and five go to heat 2 on tracks 1 and
                // 2. The MoveNext check stops the loop if the list runs out.
                for (int j = 0; j < i && racer.MoveNext(); j++)
                {
                    racer.Current.Item = stageItem.Item;
                    racer.Current.StartTrack = j + 1;
                    racer.Current.Save();
                }
            }
        }

        /// <summary>
        /// Loads the stage's racers and regenerates inside a transaction. Any failure is rolled
        /// back and rethrown.
        /// </summary>
        public void AutoGenerate(CompStage compStage)
        {
            try
            {
                GlobalContext.Instance.DbManager.BeginTransaction();

                AutoGenerate(compStage, compStage.GetRacers());

                GlobalContext.Instance.DbManager.CommitTransaction();
            }
            catch (Exception)
            {
                GlobalContext.Instance.DbManager.RollbackTransaction();
                throw;
            }
        }
        
        public void AddRacer(StageItem stageItem, StageRacer stageRacer, int? startTrack = null)
        {
            try
            {
                GlobalContext.Instance.DbManager.BeginTransaction();
            
                if(startTrack == null)
                {
                    // With no track given, the racer is appended after the highest track in the
                    // heat. For tracks 1, 2 and 3 that gives track 4, and for an empty heat Max
                    // yields null, which gives track 1.
                    int? max = StageRacerManager.Table.Racers(stageItem).Max(sr => sr.StartTrack);
                    startTrack = (max ?? 0) + 1;
                }

                StageRacerManager.Table.Racers(stageItem).
                    Where(sr => sr.StartTrack >= startTrack).
                    Set(sr => sr.StartTrack, sr => sr.StartTrack + 1).Update();

                // By now every racer at or after startTrack has moved up one. Inserting at track 2
                // among tracks 1, 2 and 3 makes them 1, 3 and 4, and the new racer takes 2.
                stageRacer.Item = stageItem.Item;
                stageRacer.StartTrack = startTrack;
                stageRacer.Save();

                GlobalContext.Instance.DbManager.CommitTransaction();
            }
            catch (Exception)
            {
                GlobalContext.Instance.DbManager.RollbackTransaction();
                throw;
            }
        }

        public void DelRacer(StageItem stageItem, StageRacer stageRacer)
        {
            try
            {
                GlobalContext.Instance.DbManager.BeginTransaction();

                StageRacerManager.Table.Racers(stageItem).
                    Where(sr => sr.StartTrack > stageRacer.StartTrack).
                    Set(sr => sr.StartTrack, sr => sr.StartTrack-1).Update();

                // The racers behind the removed one have already moved down one, so removing track
                // 2 from tracks 1 to 4 leaves 1 to 3. The racer is then detached from any heat and
                // track.
                stageRacer.Item = null;
                stageRacer.StartTrack = null;

                stageRacer.Save();

                GlobalContext.Instance.DbManager.CommitTransaction();
            }
            catch (Exception)
            {
                GlobalContext.Instance.DbManager.RollbackTransaction();
                throw;
            }
        }
    }
}
