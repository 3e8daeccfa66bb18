/*
 * Generic base for the managers. Each manager type TM gets one static Instance, and all access to
 * rows of entity type TE goes through the table from the shared GlobalContext DbManager.
 */
using System.Collections.Generic;
using System.Linq;
using BLToolkit.Data.Linq;
using BLToolkit.Reflection;

namespace GardeRio.RaceManager.Core.Core
{
    public class BaseManager<TM, TE>
        where TM : class , new()
        where TE : Entity
    {
        /// <summary>
        /// Created once per closed generic type, so each manager class has its own single instance.
        /// </summary>
        public static TM Instance = new TM();

        internal static BLToolkit.Data.Linq.Table<TE> Table
        {
            // The table is requested again on every access, so queries always use the current
            // DbManager and its open transaction.
            get { return GlobalContext.Instance.DbManager.GetTable<TE>(); }
        }

        public List<TE> SelectAll()
        {
            return Table.ToList();
        }

        public TE SelectById(int id)
        {
            return Table.Select(id).FirstOrDefault();
        }

        internal int Insert(TE item)
        {
            // Both Insert and Update clear the entity's change tracking before writing.
            item.AcceptChanges();
            // The identity comes back boxed as a long and is unboxed to long before it is narrowed
            // to int.
            return (int)(long)GlobalContext.Instance.DbManager.InsertWithIdentity(item);
        }

        internal int Update(TE item)
        {
            item.AcceptChanges();
            return GlobalContext.Instance.DbManager.Update(item);
        }

        internal int DeleteByKey(int id)
        {
            return Table.Select(id).Delete();
        }

        public TE CreateInstance()
        {
            // Uses TypeAccessor so the abstract entity classes get a concrete instance.
            return TypeAccessor<TE>.CreateInstanceEx();
        }
    }
}
