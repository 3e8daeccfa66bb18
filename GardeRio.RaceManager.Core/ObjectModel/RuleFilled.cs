/*
 * Plain data holder pairing a competition stage with two integer values, With and Count. It has no
 * behaviour or mapping of its own.
 */
using BLToolkit.DataAccess;
using BLToolkit.Mapping;
using BLToolkit.Data.Linq;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
  public class RuleFilled
  {
    public CompStage CompStage { get; set; }
    public int With { get; set; }
    public int Count { get; set; }
  }
}
