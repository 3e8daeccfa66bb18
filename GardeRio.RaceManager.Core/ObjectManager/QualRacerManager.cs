/*
 * Manages racers entered in a qualification as QualRacer rows. Extensions narrow rows to one
 * qualification, separate waiting racers from those with a result, and attach the racer entity;
 * the manager chains them to build the start list, the ranked results and the next racer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;
using BLToolkit.Data.Linq;
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.ObjectManager
{
	internal static class QualRacerManagerExtended
	{
		public static IQueryable<QualRacer> Racers(this IQueryable<QualRacer> table, Qualification qual)
		{
			return table.Where((qr) => (qr.FrsId == qual.Id));
		}
		public static IQueryable<QualRacer> IsResult(this IQueryable<QualRacer> table, bool isResult)
		{
			// Waiting means status Ожидает; any other status counts as a result.
			if (!isResult)
			{
				return table.Where(qr => (qr.Status == QualRacerStatus.Ожидает));
			}
			else
			{
				return table.Where(qr => (qr.Status != QualRacerStatus.Ожидает));
			}
		}

		public static IQueryable<QualRacer> Fill(this IQueryable<QualRacer> table)
		{
			// Copies the loaded ScnEntity association into the Racer property, which is not mapped
			// to a column.
			return table.Select(qr => qr.Set(qr.ScnEntity));
		}
	}

	public class QualRacerManager : BaseManager<QualRacerManager, QualRacer, Qualification, Racer>
	{
		public bool SetRacerForQual(Qualification qual, Racer racer, int starting)
		{
			// False if the racer is already entered or the insert affects no rows; new entries
			// start as Ожидает.
			if (Table.Count(qr => (qr.FrsId == qual.Id && qr.ScnId == racer.Id)) == 0)
			{
				int inserted = BaseManager<QualRacerManager, QualRacer, Qualification, Racer>.Table.Value(qual.Id, racer.Id).Value(qr => qr.Starting, starting).Value(qr => qr.Status, QualRacerStatus.Ожидает).Insert();
				if (inserted <= 0)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		public void Update(QualRacer qualRacer)
		{
			base.Update(qualRacer);
		}

		public List<QualRacer> GetStartLines(Qualification qual)
		{
			return QualRacerManager.Table.Racers(qual).IsResult(false).OrderBy(qr => qr.Starting).Fill().ToList();
		}

		public List<QualRacer> GetResults(Qualification qual)
		{
			// Ranked by best lap, with ties broken by second best lap.
			return QualRacerManager.Table.Racers(qual).IsResult(true).OrderBy(qr => qr.BestTime).ThenBy(qr => qr.SecondTime).Fill().ToList();
		}

		public QualRacer GetNextRacer(Qualification qual)
		{
			// Lowest Starting among waiting racers, or null when none wait.
			return QualRacerManager.Table.Racers(qual).IsResult(false).OrderBy(qr => qr.Starting).Fill().FirstOrDefault();
		}
	}
}
