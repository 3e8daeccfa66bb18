/*
 * Generic data access for join tables keyed by two entity ids: Table exposes the join rows, Insert
 * and Update write single rows, and the Set methods make the stored links for one side equal a
 * given id set.
 */
using System;
using System.Linq;
using BLToolkit.Reflection;
using BLToolkit.Data.Linq;

namespace GardeRio.RaceManager.Core.Core
{
	public class BaseManager<TM, TJE, TFE, TSE> 
		where TM : class, new()
		where TJE : JoinEntitys<TFE, TSE>
		where TFE : Entity
		where TSE : Entity
	{
		internal static Table<TJE> Table
		{
			get
			{
				return GlobalContext.Instance.DbManager.GetTable<TJE>();
			}
		}

		internal void Insert(TJE item)
		{
			GlobalContext.Instance.DbManager.InsertWithIdentity(item);
		}

		internal int Update(TJE item)
		{
			return GlobalContext.Instance.DbManager.Update(item);
		}

		/// <summary>
		/// Deletes links not in secondsId, then inserts missing ones; e.g. stored {1,2,3} and
		/// secondsId {2,4} delete 1 and 3 and insert 4.
		/// </summary>
		internal void SetSecondsForFirst(int firstId, int[] secondsId)
		{
			int[] setSeconds = BaseManager<TM, TJE, TFE, TSE>.Table.SelectByFirst<TJE, TFE, TSE>(firstId).Select(j => j.ScnId).ToArray();
			foreach (int e in setSeconds.Where(id => (!secondsId.Contains(id))))
			{
				BaseManager<TM, TJE, TFE, TSE>.Table.Select<TJE, TFE, TSE>(firstId, e).Delete();
			}
			foreach (int s in secondsId.Where(id => (!setSeconds.Contains(id))))
			{
				BaseManager<TM, TJE, TFE, TSE>.Table.Value(firstId, s).Insert();
			}
		}

		/// <summary>
		/// Mirror of SetSecondsForFirst with the sides swapped.
		/// </summary>
		internal void SetFirstsForSecond(int secondId, int[] firstsId)
		{
			int[] setFirsts = BaseManager<TM, TJE, TFE, TSE>.Table.SelectBySecond<TJE, TFE, TSE>(secondId).Select(j => j.FrsId).ToArray();
			foreach (int e in setFirsts.Where(id => (!firstsId.Contains(id))))
			{
				BaseManager<TM, TJE, TFE, TSE>.Table.Select<TJE, TFE, TSE>(e, secondId).Delete();
			}
			foreach (int s in firstsId.Where(id => (!setFirsts.Contains(id))))
			{
				BaseManager<TM, TJE, TFE, TSE>.Table.Value(s, secondId).Insert();
			}
		}

		public TJE CreateInstance()
		{
			return TypeAccessor<TJE>.CreateInstanceEx();
		}

		/// <summary>
		/// One shared instance per closed generic type.
		/// </summary>
		public static TM Instance = new TM();

	}
}
