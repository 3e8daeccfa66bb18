/*
 * Maps qualification racer states to stored codes one above each member's numeric value.
 */
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public enum QualRacerStatus
    {
        [MapValue(1)] Ожидает = 0,
        [MapValue(2)] Едет = 1,
        [MapValue(3)] Проехал = 2
    }
}
