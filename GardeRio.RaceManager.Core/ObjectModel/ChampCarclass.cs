/*
 * Maps a championship's car class entry, keyed by championship and car class. Extension methods
 * save the entry and list its racers.
 */
using System.Collections.Generic;

using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	[TableName("CM1CHAMPCARCLASSES")]
	public abstract class ChampCarclass : EditableEntity
	{
		[PrimaryKey(0), MapField("CHC_CHAMP")]
		public abstract int ChampId { get; protected internal set; }

		[PrimaryKey(1), MapField("CHC_CARCLASS")]
		public abstract int CarclassId { get; protected internal set; }

		[Association(ThisKey = "CarclassId", OtherKey = "Id")]
		public Carclass Carclass { get; set; }

		public ChampCarclass Set(Carclass carclass)
		{
			Carclass = carclass;
			return this;
		}
	}

	public static class ChampCarclassHelper
	{
		/// <summary>
		/// Update only changes an existing row and returns the affected row count, which is 0 when
		/// the pair is not in the table.
		/// </summary>
		public static int Save(this ChampCarclass champCarclass)
		{
			return ChampCarclassManager.Instance.Update(champCarclass);
		}

		public static List<CarclassRacer> GetRacers(this ChampCarclass champCarclass)
		{
			return CarclassRacerManager.Instance.GetFromChampCarclass(champCarclass);
		}
	}
}
