/*
 * Start shared by the core tests, taken as the program's App takes it: eight tracks, the program's
 * schema GrandPrixCompetition registered as schema 1, the database initialised. The whole test
 * process shares one fresh database, so the tests make their own uniquely named rows and do not
 * depend on order or on being alone in it.
 */
using System;
using GardeRio.Common.Core;
using GardeRio.RaceManager.Core.Core;
using GardeRio.RaceManager.Core.ObjectLogic;
using GardeRio.RaceManager.Core.ObjectModel;
using GrandPrixCompetition = GardeRio.RaceManager.RefereeLiteUI.Schema.GrandPrixCompetition;

namespace GardeRio.Tests.Core
{
    internal static class CoreDb
    {
        public static void Start()
        {
            SettingsManager.Current.TrackCount.Value = 8;
            SchemaRegistrator.Schemas[1] = new GrandPrixCompetition();
            GlobalContext.Instance.InitDataBase();
        }

        public static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N");

        public static Racer NewRacer(RacerStatus status = RacerStatus.Действителен, int? rating = null)
        {
            var racer = Racer.New();
            racer.Name = racer.Nick = Unique("Core");
            racer.Status = status;
            racer.Rating = rating;
            RacerHelper.Create(racer);
            return racer;
        }

        public static Championship NewChamp()
        {
            var champ = Championship.New();
            champ.Desc = Unique("Champ");
            return ChampionshipHelper.Save(champ);
        }
    }
}
