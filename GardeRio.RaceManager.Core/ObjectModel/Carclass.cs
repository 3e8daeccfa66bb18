/*
 * Maps a car class row, a code with a description, and routes creation, lookup and saving through
 * CarclassManager.
 */
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;
using BLToolkit.Data.Linq;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	[MapField("CRC_ID", "Id")]
	[TableName("CM1CARCLASS")]
	public abstract class Carclass : Entity
	{
		#region Fields
		[MapField("CRC_CODE")]
		public abstract string Code { get; set; }

		[MapField("CRC_DESC")]
		public abstract string Desc { get; set; }
		#endregion

		#region Constructors
		public static Carclass New()
		{
			return CarclassManager.Instance.CreateInstance();
		}
		#endregion

		/// <summary>
		/// Gives null when no class has this code.
		/// </summary>
		public static Carclass GetByCode(string code)
		{
			return CarclassManager.Instance.GetByCode(code);
		}
	}

	public static class CarclassHelper
	{
		public static int Save(this Carclass obj)
		{
			return CarclassManager.Instance.Save(obj);
		}

		/// <summary>
		/// Unlike Save, this does not assign the returned Id to obj.
		/// </summary>
		public static int Create(this Carclass obj)
		{
			return CarclassManager.Instance.Insert(obj);
		}
	}
}
