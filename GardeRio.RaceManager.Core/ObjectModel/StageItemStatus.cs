/*
 * Stage item states are stored as codes 1–6, one above each value, so Завершен is 4 in code and 5
 * when stored.
 */
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public enum StageItemStatus
    {
        [MapValue(1)] Создан = 0,
        [MapValue(2)] Подготовка = 1,
        [MapValue(3)] Выполняется = 2,
        [MapValue(4)] Подведение = 3,
        [MapValue(5)] Завершен = 4,
        [MapValue(6)] Отменен = 5
    }
}
