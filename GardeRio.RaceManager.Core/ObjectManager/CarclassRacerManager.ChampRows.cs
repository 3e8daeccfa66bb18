/*
 * The part of CarclassRacerManager for the rows of a championship: a championship racer's car
 * class rows keyed by their car class (ChampRacer.Carclasses), and adding a row to a championship
 * (CarclassRacerHelper.Add).
 */
using System.Collections.Generic;
using System.Linq;
using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.Core.ObjectManager
{
    public partial class CarclassRacerManager
    {
        public Dictionary<Carclass, CarclassRacer> GetCarclasses(ChampRacer champRacer)
        {
            return Carclasses(champRacer).ToDictionary(cr => cr.Carclass, cr => cr);
        }

        public void Add(CarclassRacer carclassRacer, Championship champ)
        {
            carclassRacer.ChampId = champ.Id;
            Insert(carclassRacer);
        }
    }
}
