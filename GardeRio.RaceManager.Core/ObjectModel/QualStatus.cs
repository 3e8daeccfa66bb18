/*
 * Maps qualification states to stored codes 1–4, so Отменен (3) is stored as 4.
 */
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public enum QualStatus
    {
        [MapValue(1)] Создан = 0,
        [MapValue(2)] Выполняется = 1,
        [MapValue(3)] Завершен = 2,
        [MapValue(4)] Отменен = 3
    }
}
