/*
 * General lifecycle states with the same members and codes as StageStatus, stored one above each
 * value, so Отменен (5) is stored as 6.
 */
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public enum Status
    {
        [MapValue(1)] Создан = 0,
        [MapValue(2)] Подготовка = 1,
        [MapValue(3)] Выполняется = 2,
        [MapValue(4)] Подведение = 3,
        [MapValue(5)] Завершен = 4,
        [MapValue(6)] Отменен = 5
    }
}
