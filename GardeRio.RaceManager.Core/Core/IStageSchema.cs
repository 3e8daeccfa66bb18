/*
 * Per-stage rules. They rank a stage's racers from time measurements, split a racer count into
 * heat sizes, and describe how stages are filled, how racers transfer and the default times.
 * StageItemManager.AutoGenerate calls GetGenerateItemsRule on the stage's schema and generates
 * nothing unless the returned sizes sum to the racer count. SetPositions accepts an optional race
 * time and part counter, which StageItemHelper supplies from a heat.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.Core
{
    /// <summary>
    /// Схема проведения каждого этапа соревнований.
    /// </summary>
    public interface IStageSchema
    {
        /// <summary>
        /// Вычисляет чистое время и ранжирует участников.
        /// </summary>
        /// <param name="compStage">Этап соревнований</param>
        /// <param name="stageRacers">Список участников</param>
        /// <param name="raceTime">Дата и время начала этапа</param>
        /// <param name="racePart">Счетчик тайм-замеров</param>
        IOrderedEnumerable<StageRacer> SetPositions(ICompStage compStage, 
            IList<StageRacer> stageRacers, 
            TimeSpan? raceTime = null, int? racePart = null);

        /// <summary>
        /// Формирует заезды согласно правил схемы
        /// </summary>
        /// <param name="i">Количество участников</param>
        /// <returns>Количество участников в заезде</returns>
        IEnumerable<int> GetGenerateItemsRule(int i);

        /// <summary>
        /// Наполнение этапа
        /// </summary>
        IDictionary<Stage, int> FilledRule { get; }

        /// <summary>
        /// Перевод участников
        /// </summary>
        IList<int> GetTransRule { get; }

        /// <summary>
        /// Время гонки по умолчанию. Задается в минутах.
        /// </summary>
        TimeSpan? DefaultRaceTime { get; }

        /// <summary>
        /// Время ожидания по умолчанию. Задается в минутах.
        /// </summary>
        TimeSpan? DefaultWaitTime { get; }

        /// <summary>
        /// Nullable like the other default times, so a schema can leave it unset.
        /// </summary>
        TimeSpan? DefaultTrialTime { get; }
    }
}
