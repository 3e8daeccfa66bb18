/*
 * Manages a stage's racers: FillStage clears a stage and lays out its grid, ResultStage numbers
 * the finishing order, and the getters re-read racers sorted by start, track or result.
 */
using System.Collections.Generic;
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;
using BLToolkit.Data.Linq;

namespace GardeRio.RaceManager.Core.ObjectManager
{
	public class StageRacerManager : AnyBaseManager<StageRacerManager, StageRacer>
	{
		public void Update(StageRacer stageRacer)
		{
			base.Update(stageRacer);
		}

		public List<StageRacer> FillStage(CompStage compStage, IEnumerable<Racer> racers)
		{
			// The stage's laps, result laps, items and racers are all removed first, so a rebuilt
			// grid keeps no earlier data; an empty racer list leaves the stage empty.
			LapManager.Table.SelectByStage(compStage).Delete();
			ResultLapManager.Table.SelectByStage(compStage).Delete();
			StageItemManager.Table.SelectByStage(compStage).Delete();
			StageRacerManager.Table.Racers(compStage).Delete();

			var start = 0;
			foreach (var racer in racers)
			{
				var stageRacer = StageRacer.New(compStage, racer);
				// Positions follow the racers' order from 1: three racers get 1, 2 and 3.
				stageRacer.StartPosition = ++start;
				Insert(stageRacer);
			}

			return Table.Racers(compStage).OrderBy(sr => sr.StartPosition).Fill().ToList();
		}

		public List<StageRacer> ResultStage(CompStage compStage, IEnumerable<Racer> racers)
		{
			var result = 0;
			foreach (var racer in racers)
			{
				var stageRacer = Table.Racers(compStage).Where(sr => sr.RacerId == racer.Id).FirstOrDefault();
				// A racer not entered in the stage uses no number: for A, an unentered X, then B,
				// A gets 1 and B gets 2; racers not passed keep their old position.
				if (stageRacer != null)
				{
					stageRacer.ResultPosition = ++result;
					Update(stageRacer);
				}
			}
			return Table.Racers(compStage).OrderBy(sr => sr.ResultPosition).Fill().ToList();
		}

		public List<StageRacer> GetRacers(CompStage compStage)
		{
			return Table.Racers(compStage).OrderBy(sr => sr.StartPosition).Fill().ToList();
		}

		public List<StageRacer> GetRacers(StageItem stageItem)
		{
			var list = Table.Racers(stageItem).OrderBy(sr => sr.StartTrack).Fill(stageItem).ToList();
			list.ForEach(sr => sr.Set(stageItem));
			return list;
		}

		public List<StageRacer> GetResult(CompStage compStage, int with = 0, int count = int.MaxValue)
		{
			// With 3 and a count of 3 this returns the fourth to sixth by result position; the
			// defaults return all.
			return Table.Racers(compStage).OrderBy(sr => sr.ResultPosition).Skip(with).Take(count).Fill().ToList();
		}

		public StageRacer Refresh(StageRacer stageRacer)
		{
			var refreshed = Table.Where(sr => sr.CompId == stageRacer.CompId && sr.Stage == stageRacer.Stage && sr.RacerId == stageRacer.RacerId).FirstOrDefault();
			if (refreshed != null)
			{
				refreshed.CopyTo(stageRacer);
			}
			return stageRacer;
		}
	}
}
