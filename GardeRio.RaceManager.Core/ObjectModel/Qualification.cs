/*
 * Maps a qualification row belonging to a competition, with its status.
 */
using System.Collections.Generic;
using System.Linq;
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    [TableName("CM1QUALIFICATIONS")]
    [MapField("QUA_ID", "Id")]
    public abstract class Qualification : Entity
    {
        [MapField("QUA_COMP")]
        public abstract int CompId { get; set; }

        [MapField("QUA_STATUS")]
        public abstract QualStatus Status { get; set; }

        /// <summary>
        /// Returns only qualifications whose status is QualStatus.Создан.
        /// </summary>
        public static List<Qualification> SelectActive()
        {
            return QualificationManager.Table.SelectByStatus(QualStatus.Создан).ToList();
        }
    }
}
