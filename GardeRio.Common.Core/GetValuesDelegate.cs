using System.Collections.Generic;

namespace GardeRio.Common.Core
{
    /// <summary>
    /// Делегат функции для вывода списка значений
    /// </summary>
    /// <typeparam name="T">Тип значений списка</typeparam>
    /// <returns>Список значений типа T</returns>
    public delegate IEnumerable<T> GetValuesDelegate<out T>();
}
