/*
 * Contracts for how a competition is organised. A schema names its classifications (nettings),
 * decides which racer falls into each one and maps stages to their stage schemas. IJoinEntitys
 * exposes the two keys of a link row, and INetting is a classification with an id and a name.
 */
using System.Collections.Generic;

using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.Core
{
    /// <summary>
    /// Схема проведения соревнований
    /// </summary>
    public interface ICompSchema
    {
        /// <summary>
        /// Название схемы
        /// </summary>
        string SchemaName { get; }

        /// <summary>
        /// Правила зачета в схеме
        /// </summary>
        IList<INetting> Nettings { get; }

        /// <summary>
        /// Задает зачет участника.
        /// </summary>
        /// <param name="compRacer">Участник</param>
        /// <param name="netting">Потенциальный зачет</param>
        /// <returns>true - участник попадает, иначе false</returns>
        bool IsNetting(CompRacer compRacer, INetting netting);

        /// <summary>
        /// Правила организации этапов соревнований.
        /// </summary>
        IDictionary<Stage, IStageSchema> Stages { get; }
    }

    /// <summary>
    /// Lets BaseManagerExtended.Value set both keys of a link row during an insert.
    /// </summary>
    internal interface IJoinEntitys
    {
        int FrsId { get; }
        int ScnId { get; }
    }

    /// <summary>
    /// Определяет потенциальный зачет участника
    /// </summary>
    public interface INetting
    {
        /// <summary>
        /// Compared with RacerResult.NettingId when results are stored and read.
        /// </summary>
        int Id { get; }

        string Name { get; }
    }
}
