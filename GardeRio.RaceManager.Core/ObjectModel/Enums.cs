/*
 * Enumerations stored as integers. The MapValue attribute on each member gives the database value
 * the mapping library converts to and from. Every member's value starts at 1, and no member maps
 * 0.
 */
using BLToolkit.Mapping;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    #region BD
    /// <summary>
    /// Тип мероприятия
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// На товары материально-технического снабжения
        /// </summary>
        [MapValue(1)]
        ТМЦ,


        /// <summary>
        /// На выполнение работ и услуг
        /// </summary>
        [MapValue(2)]
        Услуга,
    }

    /// <summary>
    /// Статус мероприятия
    /// </summary>
    public enum EventStatus
    {
        /// <summary>
        /// Создание мероприятия
        /// </summary>
        [MapValue(1)]
        Незавершено,

        /// <summary>
        /// Регистрация.  
        /// Прием заявок.
        /// </summary>
        [MapValue(2)]
        Регистрация,

        /// <summary>
        /// Stored as 3. It is the only EventStatus member without a doc comment.
        /// </summary>
        [MapValue(3)]
        Завершено
    }

    /// <summary>
    /// Has the same members and values as EventType but is a separate type, so a value of one
    /// converts to the other only by an explicit cast.
    /// </summary>
    public enum CompType
    {
        /// <summary>
        /// Stored as 1, matching EventType's first member.
        /// </summary>
        [MapValue(1)]
        ТМЦ,

        /// <summary>
        /// Stored as 2.
        /// </summary>
        [MapValue(2)]
        Услуга
    }

    /// <summary>
    /// Статус соревнования
    /// </summary>
    public enum CompStatus
    {
        /// <summary>
        /// Stored as 1, the first of six statuses numbered 1 to 6 in order.
        /// </summary>
        [MapValue(1)]
        Создан,

        /// <summary>
        ///      К соревнованию открыта запись.
        /// </summary>
        [MapValue(2)]
        Подготовка,


        /// <summary>
        /// Соревнования проходят в реальном времени.
        /// </summary>
        [MapValue(3)]
        Выполняется,


        /// <summary>
        /// Соревнования уже завершились и идет обработка результата.
        /// </summary>
        [MapValue(4)]
        Подведение,


        /// <summary>
        /// Все расчеты законченны, результаты соревнований сохранены в таблице результатов.
        /// </summary>
        [MapValue(5)]
        Завершен,
        

        /// <summary>
        /// Отменен
        /// </summary>
        [MapValue(6)]
        Отменен
    }

    /// <summary>
    /// Shares its three members and their values 1 to 3 with CompRacerStatus, but remains a
    /// distinct type.
    /// </summary>
    public enum ChampRacerStatus
    { 
        /// <summary>
        /// Зарегистрирован для турнира
        /// </summary>
        [MapValue(1)]
        Зарегистрирован,

        /// <summary>
        /// Верифицирован для турнира
        /// </summary>
        [MapValue(2)]
        Верифицирован,
        
        /// <summary>
        /// отменена регистрация
        /// </summary>            
        [MapValue(3)]
        Отменен
    }

    /// <summary>
    /// The member names and values match ChampRacerStatus, so any conversion between the two has to
    /// go through the underlying number.
    /// </summary>
    public enum CompRacerStatus
    { 
        /// <summary>
        /// Пилот зарегистрирован для участия в гонке
        /// </summary>
        [MapValue(1)]
        Зарегистрирован,

        /// <summary>
        /// Пилот верифицирован для участия в гонке
        /// </summary>
        [MapValue(2)]
        Верифицирован,
        
        /// <summary>
        /// автомобиль снят с гонки, не допущен или отменена регистрация
        /// </summary>            
        [MapValue(3)]
        Отменен
    }
    #endregion
}
