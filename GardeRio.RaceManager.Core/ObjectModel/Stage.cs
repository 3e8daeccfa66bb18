/*
 * Competition stages are stored with codes equal to their numeric values, unlike the status enums,
 * which store value plus one.
 */
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public enum Stage
    {
        [MapValue(0)] Регистрация = 0,
        [MapValue(1)] Квалификация = 1,
        [MapValue(2)] Предварительный = 2,
        [MapValue(3)] Полуфинал = 3,
        [MapValue(4)] Финал = 4,
        [MapValue(5)] Результат = 5
    }
}
