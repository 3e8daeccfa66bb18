/*
 * Contract for an untyped property: read or set the value as object and check whether it is valid
 * or empty.
 */
namespace GardeRio.Common.Core
{
    public interface IProperty
    {
        /// <summary>
        /// Значение свойства
        /// <remarks>Может раизводить уведомление об изменении значения
        /// свойства даже когда значение не изменилось</remarks>
        /// </summary>
        object Value { get; set; }
        /// <summary>
        /// Признак, задает продлопусимое значение
        /// </summary>
        bool Valid { get; }
        /// <summary>
        /// Признак, задает пустое значение
        /// </summary>
        bool Empty { get; }
    }
}
