namespace GardeRio.TrackController.Driver
{
	/// <summary>
	/// Команда для каждой дорожки
	/// </summary>
	public enum TrackCmd
	{
		/// <summary>
		/// Сигнал о начале заезда
		/// </summary>
		OST_Start__ = 0,
		/// <summary>
		/// Финиш заезда
		/// </summary>
		OST_Finish_ = 1,
		/// <summary>
		/// Прохождение 1 датчика на заезде
		/// </summary>
		OST_Sens_1_ = 2,
		/// <summary>
		/// Прохождение 2 датчика на заезде
		/// </summary>
		OST_Sens_2_ = 3,

		/// <summary>
		/// Очистка табло дорожки
		/// </summary>
		OST_ClrScr_ = 4,

		/// <summary>
		/// Информация по дорожке
		/// </summary>
		OST_Info___ = 5,

		/// <summary>
		/// Сигнал финиша укатки
		/// </summary>
		OST_Rolling = 6,

		/// <summary>
		/// Передача времени старта
		/// </summary>
		OAT_GreenLt = 8,
		/// <summary>
		/// Передача оставшегося времени заезда
		/// </summary>
		OAT_TimeLft = 9,
	}
}
