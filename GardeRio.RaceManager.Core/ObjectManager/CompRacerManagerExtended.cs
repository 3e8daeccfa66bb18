/*
 * Query extensions over competition racers that filter by competition, keep only
 * CompRacerStatus.Верифицирован entries, and project each row through Set with its Racer. They
 * compose on one IQueryable, which runs only when enumerated.
 */
using BLToolkit.DataAccess;
using BLToolkit.Data.Linq;
using System.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
  internal static class CompRacerManagerExtended
  {
    public static IQueryable<CompRacer> Racers(this IQueryable<CompRacer> table, Competition comp)
    {
      return table.Where(qr => qr.CompId == comp.Id);
    }
    public static IQueryable<CompRacer> Approve(this IQueryable<CompRacer> table)
    {
      return table.Where(qr => qr.Status == CompRacerStatus.Верифицирован);
    }
    public static IQueryable<CompRacer> Fill(this IQueryable<CompRacer> table)
    {
      return table.Select(qr => qr.Set(qr.Racer));
    }
  }
}
