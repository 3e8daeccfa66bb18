/*
 * Generic base for managers: a singleton per manager type, plus table access and CRUD calls on the
 * shared DbManager.
 */
using BLToolkit.Data.Linq;
using BLToolkit.Reflection;
using BLToolkit.EditableObjects;

namespace GardeRio.RaceManager.Core.Core
{
	public class AnyBaseManager<TM, TE> where TM : class, new() where TE : class
	{
		#region Singleton
		/// <summary>
		/// Created once when the closed generic type is first used.
		/// </summary>
		public static TM Instance = new TM();
		#endregion

		/// <summary>
		/// Fetched anew from the global DbManager on every access, so queries follow whichever
		/// connection that context holds.
		/// </summary>
		internal static Table<TE> Table { get { return GlobalContext.Instance.DbManager.GetTable<TE>(); } }
		
		#region CRUD methods
		internal void Insert(TE item)
		{
			GlobalContext.Instance.DbManager.Insert<TE>(item);
		}

		internal int Update(TE item)
		{
			return GlobalContext.Instance.DbManager.Update<TE>(item);
		}

		internal int Delete(TE item)
		{
			return GlobalContext.Instance.DbManager.Delete<TE>(item);
		}
		#endregion

		public TE CreateInstance()
		{
			// TE types are abstract, so TypeAccessor builds the generated concrete type.
			return TypeAccessor<TE>.CreateInstanceEx();
		}
	}
}
