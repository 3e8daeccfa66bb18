/*
 * Team validity is stored as code 1 or 2, one above each member's value.
 */
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public enum TeamStatus
    {
        [MapValue(1)] Действителен = 0,
        [MapValue(2)] Недействителен = 1
    }
}
