/*
 * Identifies a stage within a competition by its Stage value and its competition id.
 */
namespace GardeRio.RaceManager.Core.ObjectModel
{
    public interface ICompStage
    { 
        Stage Stage { get; }

        int CompId { get; }
    }
}
