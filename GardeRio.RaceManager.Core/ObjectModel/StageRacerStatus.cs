/*
 * Racer states within a stage are stored as codes 1–3, one above each member's value.
 */
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public enum StageRacerStatus
    {
        [MapValue(1)] Ожидает = 0,
        [MapValue(2)] Едет = 1,
        [MapValue(3)] Проехал = 2
    }
}
