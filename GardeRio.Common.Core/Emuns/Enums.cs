/*
 * Names the modes and run states of terminals, control consoles and the track, plus the player
 * choice for demo mode.
 */
namespace GardeRio.Common.Core.Emuns
{
    /// <summary>
    /// Терминал игрового комплекса.
    /// </summary>
    public enum TerminalMode
    {
        /// <summary>
        /// Each enum's first member is 0, which is the default value of a new field of that type.
        /// </summary>
        Выключен = 0,
        Атракцион,
        Соревнование,
        Тест,
        // Имена, которыми пользуется драйвер контроллера (CommandFactory).
        None = Выключен,
        Active = Атракцион,
        Passive = Соревнование
    }
    /// <summary>
    /// Состояние работы терминала.
    /// </summary>
    public enum TerminalState
    {
        Инициализация = 0,
        Остановлен,
        Запушен,
        // Имена драйвера: в RunMode (Запушен) проходят кадры заезда и кругов.
        None = Инициализация,
        ConfigMode = Остановлен,
        RunMode = Запушен
    }
    /// <summary>
    /// Пульт игрового комплекса.
    /// </summary>
    public enum DisplayMode
    {
        Выключен = 0,
        Атракцион2D,
        Атракцион3D,
        Соревнование
    }
    /// <summary>
    /// Состояние работы пульта.
    /// </summary>
    public enum LpcState : byte
    {
        /// <summary>
        /// The byte backing keeps each state to one byte.
        /// </summary>
        Инициализация = 0,
        Остановлен,
        Аттракцион,
        Соревнование
    }
    /// <summary>
    /// Состояние игрового трека.
    /// </summary>
    public enum TrackState
    {
        Выключена = 0,
        Готовность,
        Синхростарт,
        Светофор,
        Заезд,
        Выключается,
        Пауза,
        None = Выключена
    }
    /// <summary>
    /// Аттракцион для одного игрока или в полиплейере.
    /// </summary>
    public enum DemoMode : ushort
    {
        /// <summary>
        /// Backed by ushort, so each value takes two bytes.
        /// </summary>
        Р1 = 0,
        Р2
    }
}
