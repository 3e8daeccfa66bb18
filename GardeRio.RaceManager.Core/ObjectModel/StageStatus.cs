/*
 * Stage states are stored as codes 1–6, so casting a stored 2 straight to the enum gives
 * Выполняется instead of Подготовка.
 */
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public enum StageStatus
    {
        [MapValue(1)] Создан = 0,
        [MapValue(2)] Подготовка = 1,
        [MapValue(3)] Выполняется = 2,
        [MapValue(4)] Подведение = 3,
        [MapValue(5)] Завершен = 4,
        [MapValue(6)] Отменен = 5
    }
}
