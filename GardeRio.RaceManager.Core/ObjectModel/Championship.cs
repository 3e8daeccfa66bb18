/*
 * Maps a championship row and exposes its racers, teams, car classes and nettings. Each collection
 * is loaded on first access and kept afterwards. Nettings come from the competition schema, not
 * from the championship's own rows.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using BLToolkit.Data.Linq;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;

using GardeRio.RaceManager.Core.ObjectManager;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.Core.ObjectModel
{
	/// <summary>
	/// Maps the inherited Id to the CMS_ID column.
	/// </summary>
	[MapField("CMS_ID", "Id")]
	[TableName("CM1CHAMPIONSHIPS")]
	public abstract class Championship : Entity
	{
		[MapField("CMS_DESC")]
		public abstract string Desc { get; set; }

		[MapField("CMS_STATUS")]
		public abstract Status Status { get; set; }

		[MapField("CMS_COMMENT")]
		public abstract string Comment { get; set; }

		public static Championship New()
		{ 
			return BaseManager<ChampionshipManager, Championship>.Instance.CreateInstance();
		}

		public static List<Championship> SelectActive()
		{
			return BaseManager<ChampionshipManager, Championship>.Instance.SelectActive();
		}

		ObservableCollection<ChampRacer> _racers;
		public ObservableCollection<ChampRacer> Racers
		{
			// The query runs only on first access. Later reads return the same collection until
			// internal code replaces it.
			get { return _racers ?? (_racers = new ObservableCollection<ChampRacer>(
				ChampRacerManager.Instance.GetRacers(this).ToList())); }
			internal set { _racers = value; }
		}

		ObservableCollection<ChampTeam> _teams;
		public ObservableCollection<ChampTeam> Teams
		{
			get { return _teams ?? (_teams = new ObservableCollection<ChampTeam>(
				ChampTeamManager.Instance.GetTeams(this).ToList())); }
			internal set { _teams = value; }
		}

		public ICompSchema Schema
		{
			// Always uses the value of the first registered schema, whatever the championship.
			// First throws if no schema is registered.
			get { return SchemaRegistrator.Schemas.First().Value; }
		}

		ObservableCollection<Carclass> _carclasses;
		public ObservableCollection<Carclass> Carclasses
		{
			// For an unsaved championship (Id 0) the manager returns an empty list. That empty
			// collection stays cached after the record is saved.
			get { return _carclasses ?? (_carclasses = new ObservableCollection<Carclass>(
				ChampCarclassManager.Instance.GetCarclasses(this).ToList())); }
			internal set { _carclasses = value; }
		}

		ObservableCollection<INetting> _nettings;
		public ObservableCollection<INetting> Nettings
		{
			get { return _nettings ?? (_nettings = new ObservableCollection<INetting>(
				Schema.Nettings)); }
			internal set { _nettings = value; }
		}
	}
}
