/*
 * Reads, inserts and updates practice rows, and keeps each practice's Id in step with its row.
 */
using System.Collections.Generic;
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    public class PracticeManager: BaseManager<PracticeManager, Practice>
    {       
        public List<Practice> Select()
        {
            return Table.ToList();
        }
        public int Create(Practice practice)
        {
            // The identity from the insert is written back to the practice, so later saves take
            // the update path.
            practice.Id = Insert(practice);
            return practice.Id;
        }

        public int Save(Practice practice)
        {
            Update(practice);
            return practice.Id;
        }
    }
}
