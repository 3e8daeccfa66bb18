namespace GardeRio.TrackController.Driver
{
	/// <summary>
	/// Системные команды
	/// </summary>
	public enum GeneralCmd
	{
		/// <summary>
		/// Проверка наличия системной связи
		/// </summary>
		OS_LPC_Init = 0,
		/// <summary>
		/// Передача кода
		/// </summary>
		OS_Inc_Code = 1,
		/// <summary>
		/// Срабатывание сторожевого таймера
		/// </summary>
		OS_LPC_WDOG = 2,
		/// <summary>
		/// Информация LPC
		/// </summary>
		OS_LPC_Inf1 = 3,
		/// <summary>
		/// Информация LPC
		/// </summary>
		OS_LPC_Inf2 = 4,
		/// <summary>
		/// Информация LPC
		/// </summary>
		OS_LPC_Inf3 = 5,

		/// <summary>
		/// Поступление новой монеты
		/// </summary>
		OS_NewCoin_ = 10,
		/// <summary>
		/// Счетчик светоиндикатора
		/// </summary>
		OA_SS_Count = 11,
		/// <summary>
		/// Очистка светоиндикатора после заезда
		/// </summary>
		OS_SS_Clear = 12,
		/// <summary>
		/// Команда окончания заезда
		/// </summary>
		OS_MC_Stop_ = 15,
		/// <summary>
		/// Передача времени зеленого огня
		/// </summary>
		OA_MC_Green = 16,
		/// <summary>
		/// Запрос оставшегося времени заезда
		/// </summary>
		OA_MC_TimeL = 17,

		/// <summary>
		/// Остановка в контроллере, кроме сканирования дорожек
		/// </summary>
		IS_ModeStop = 20,
		/// <summary>
		/// Запуск режима сканирования датчика монет
		/// </summary>
		IS_ModeRun_ = 21,
		/// <summary>
		/// Задержка (в миллисекундах) выходного сигнала датчика монет для блокирования ложных сигналов
		/// </summary>
		IS_FiltCoin = 22,
		/// <summary>
		/// Задержка (в миллисекундах) выходных сигналов датчиков автомобиля для блокирования ложных сигналов
		/// </summary>
		IS_FiltSens = 23,
		/// <summary>
		/// Количество дорожек
		/// </summary>
		IS_TrackQty = 24,
		/// <summary>
		/// Активация режима диагностики
		/// </summary>
		IS_LPC_Diag = 25,
		/// <summary>
		/// Разрешение обновления прошивки
		/// </summary>
		IS_SoftISP_ = 26,

		/// <summary>
		/// Установка времени заезда
		/// </summary>
		IS_RaceTime = 30,
		/// <summary>
		/// Настройки демо-режима
		/// </summary>
		IS_DemoSett = 31,
		/// <summary>
		/// Установка синхронного старта и режима работы датчика финиша
		/// </summary>
		IS_SyncStrt = 32,
		/// <summary>
		/// Установка контроллера в режим укатки
		/// </summary>
		IS_RollSett = 33,

        /// <summary>
        /// Активация дорожки
        /// </summary>
		IS_MC_Start = 35,
        /// <summary>
        /// Отмена заезда
        /// </summary>
		IS_MC_Stop_ = 36,
        /// <summary>
        /// Пауза в отсчете времени
        /// </summary>
		IS_MC_Pause = 37,
        /// <summary>
        /// Возобновление отсчета времени
        /// </summary>
        IS_MC_Resum = 38
	}
}
