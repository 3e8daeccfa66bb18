/*
 * Edits one racer's entry in a championship. The constructor wraps the racer's birthday, IsRussian
 * and one tick box per championship car class in properties. It fills the boxes from the classes
 * already saved on the racer, and only then attaches handlers, so filling them does not re-add
 * those classes. Ticking a class calls AddCarclass and unticking calls DelCarclass, and each
 * change recomputes AllCarClasses, which can in turn set every box. Birthday and IsRussian changes
 * write through to the racer and rerun RefreshNetting, whose netting level limits what
 * RefreshAllowNettings offers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using GardeRio.Common.UI;
using GardeRio.Common.Core;

using GardeRio.RaceManager.Core.ObjectModel;
using GardeRio.Common.UI.Core;
using GardeRio.RaceManager.Core.Core;

namespace GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.ViewModels
{
    public class ChampRacerModel : IViewModel
    {
        public event Action Refresh;
        public event Action Finished;

        public Championship Champ { get; set; }
        public ChampRacer ChampRacer { get; set; }

        public Property<DateTime?> Birthday { get; set; }

        public Property<bool> IsRussian { get; set; }
        public Property<bool> AllCarClasses { get; set; }

        // code
        public Dictionary<string, Property<bool>> Carclasses { get; set; }

        // code
        public Dictionary<string, Property<CarclassRacer>> CarclassRacer { get; set; }

        public ObservableCollection<string> Ranks { get; set; }

        // code
        public Dictionary<string, ModelFactory<CarclassRacer>> CarclassNettings { get; set; }

        public ViewProperty<Racer, ChampAddRacer> AddRacer { get; set; }

        public ChampRacerModel(Championship champ, ChampRacer champRacer)
        {
            // A null championship returns here and leaves every property null.
            if (champ == null) return;
            // Maps class id to code, because saved classes carry only CarclassId while the
            // dictionaries below are keyed by code; ToDictionary throws if two classes share an
            // id.
            var carclassesDict = champ.Carclasses.ToDictionary(c => c.Id, c => c.Code);

            Champ = champ;
            ChampRacer = champRacer;
            ChampRacer.AutoSave = true;
            ChampRacer.Racer.AutoSave = true;

            // A missing birthday is replaced by today and written back into the racer, so
            // RefreshNetting computes age 0 for it.
            Birthday = new Property<DateTime?>() { Value = champRacer.Racer.Birthday ?? (champRacer.Racer.Birthday = DateTime.Today) };
            Birthday.ValueChanged += ChangeBirthday;

            IsRussian = new Property<bool>() { Value = champRacer.IsRussian };
            IsRussian.ValueChanged += ChangeIsRussian;

            AllCarClasses = new Property<bool>() { Value = false };

            Ranks = new ObservableCollection<string>() { "", "МС", "КМС", "1", "2", "3", "б/р" };

            Carclasses = new Dictionary<string, Property<bool>>();
            CarclassRacer = new Dictionary<string, Property<CarclassRacer>>();
            CarclassNettings = new Dictionary<string, ModelFactory<CarclassRacer>>();

            foreach (var cc in champ.Carclasses)
            {
                var ccCode = cc.Code;
                // Dictionary.Add throws if two championship classes share a code.
                Carclasses.Add(cc.Code, new Property<bool>() { Value = false });
                CarclassRacer.Add(cc.Code, new Property<CarclassRacer>(x => x != null) { Value = null });
                CarclassNettings.Add(cc.Code, new ModelFactory<CarclassRacer>());
                // The per-iteration copy ccCode makes each factory list nettings for its own
                // class, which RefreshAllowNettings exempts from the clash check.
                CarclassNettings[cc.Code].CreateModel = v => RefreshAllowNettings(ccCode);
            }

            // init
            var ccr = champRacer.GetCarclasses();
            foreach (var cr in ccr)
            {
                // Saved classes whose id is not in the championship are skipped; these values are
                // set before any ValueChanged handler exists, so no AddCarclass runs here.
                if (carclassesDict.ContainsKey(cr.CarclassId) && Carclasses.ContainsKey(carclassesDict[cr.CarclassId]))
                {
                    Carclasses[carclassesDict[cr.CarclassId]].Value = true;
                    CarclassRacer[carclassesDict[cr.CarclassId]].Value = cr.Set(champRacer);
                }
            }

            // add logic
            foreach (var item in Carclasses)
            {
                var ccCode = item.Key;
                item.Value.ValueChanged += (v) =>
                {
                    if (v)
                        AddCarclass(ccCode);
                    else
                        DelCarclass(ccCode);
                };

                // The all box is true only when every class is ticked, and also true when there
                // are no classes.
                item.Value.AfterValueChanged += (v) =>
                    AllCarClasses.Value = Carclasses.All(kv => kv.Value.Value);
            }

            // Runs once after loading so the racer's netting matches the stored or defaulted
            // birthday before any edit.
            RefreshNetting(); // set netting by birthday, russian and age

            // check at start
            AllCarClasses.Value = Carclasses.All(kv => kv.Value.Value);
            // Attached after the initial value above, so that value ticks or unticks no class.
            AllCarClasses.ValueChanged += v =>
            {
                // only a change of the all box itself: it is ticked while some class is not, or
                // unticked while every class is (not when one class is unticked)
                if (Carclasses.All(kv => kv.Value.Value) != v)
                    Carclasses.Values.ToList().ForEach(c => c.Value = v);
            };
        }

        /// <summary>
        /// Add carclass to champRacer (need to Save now)
        /// </summary>
        public void AddCarclass(string code)
        {
            // An unknown code changes nothing; otherwise the helper's new entry, after Set,
            // becomes the value shown for that code.
            var codeCC = Champ.Carclasses.FirstOrDefault(c => c.Code == code);
            if (codeCC != null)
                CarclassRacer[code].Value = ChampRacerHelper.AddCarclass(ChampRacer, codeCC).Set(ChampRacer);
        }

        /// <summary>
        /// Del carclass from champRacer (need to Save now)
        /// </summary>
        public void DelCarclass(string code)
        {
            if (CarclassRacer.ContainsKey(code) && CarclassRacer[code] != null)
            {
                ChampRacerHelper.DelCarclass(ChampRacer, CarclassRacer[code].Value);
                // Clearing the entry means RefreshAllowNettings stops counting this class's
                // TeamNettingId.
                CarclassRacer[code].Value = null;
            }
        }

        public ObservableCollection<object> RefreshAllowNettings(string carclassCode)
        {
            // NoneNetting.L always comes first; championship nettings follow only if they pass
            // both tests below.
            var allowNettings = new ObservableCollection<object>();

            allowNettings.Add(NoneNetting.L);
            // For example, with racer NettingId 3 a netting with Id 4 is never offered, and a
            // netting already used as TeamNettingId by another class with a non-null entry is left
            // out.
            foreach (var netting in Champ.Nettings)
            {
                // if all carclassRacers are not equals to netting then add netting
                if (CarclassRacer.All(cr => 
                    !cr.Value.Valid || cr.Value.Value.TeamNettingId != netting.Id || cr.Key == carclassCode) 
                    && NoneNetting.IsNetting(ChampRacer, netting))
                {
                    allowNettings.Add(netting);
                }
            }
            return allowNettings;
        }

        private void RefreshNetting()
        {
            if (ChampRacer.Racer.Birthday != null)
            {
                // Whole years: the year difference, minus one unless today's month is later or the
                // birthday's day is already reached in the same month; born 15 years ago in a
                // later month than now gives 14.
                var currAge = DateTime.Today.Year - ((DateTime)ChampRacer.Racer.Birthday).Year
                    + ((DateTime.Today.Month > ((DateTime)ChampRacer.Racer.Birthday).Month || (DateTime.Today.Month == ((DateTime)ChampRacer.Racer.Birthday).Month && DateTime.Today.Day >= ((DateTime)ChampRacer.Racer.Birthday).Day)) ? 0 : -1);

                // The first matching branch wins: under 14 with IsRussian gives 4, under 18 with
                // IsRussian 3, other under-18s 2, everyone else and a missing birthday 1.
                if (currAge < 14 && ChampRacer.IsRussian)
                    ChampRacerHelper.SetNetting(ChampRacer, 4);
                else if (currAge < 18 && ChampRacer.IsRussian)
                    ChampRacerHelper.SetNetting(ChampRacer, 3);
                else if (currAge < 18)
                    ChampRacerHelper.SetNetting(ChampRacer, 2);
                else
                    ChampRacerHelper.SetNetting(ChampRacer, 1);
            }
            else
                ChampRacerHelper.SetNetting(ChampRacer, 1);
        }

        public void ChangeBirthday(DateTime? birthday)
        {
            // Written to the racer first because RefreshNetting reads the racer, not the property;
            // ChangeIsRussian keeps the same order.
            ChampRacer.Racer.Birthday = birthday;
            RefreshNetting();
        }

        public void ChangeIsRussian(bool isRussian)
        {
            ChampRacer.IsRussian = isRussian;
            RefreshNetting();
        }
    }

    /// <summary>
    /// The no-netting choice placed first in every RefreshAllowNettings list; its static IsNetting
    /// methods decide which netting ids a racer's NettingId allows.
    /// </summary>
    public class NoneNetting
    {
        public static readonly NoneNetting L = new NoneNetting(null, "Л", "Личник");

        /// <summary>
        /// Key is the racer's NettingId, value the netting ids it may use: 4 allows 1, 2 and 4 but
        /// not 3, and 1 allows only 1.
        /// </summary>
        static readonly Dictionary<int, List<int>> AccessMap = new Dictionary<int, List<int>>
        { 
            { 1, new List<int> { 1 } },
            { 2, new List<int> { 1, 2 } },
            { 3, new List<int> { 1, 2, 3 } },
            { 4, new List<int> { 1, 2, 4 } }
        };

        public int? Id { get; private set; }
        public string Symbol { get; private set; }
        public string Name { get; private set; }

        public string TeamSymbol { get { return Symbol; } }

        private NoneNetting(int? id, string symbol, string name)
        { Id = id; Symbol = symbol; Name = name; }

        public static bool IsNetting(ChampRacer champRacer, INetting netting)
        {
            return IsNetting(champRacer, netting.Id);
        }

        public static bool IsNetting(ChampRacer champRacer, int nettingId)
        {
            // False when NettingId is null or not a key, so such a racer is offered only
            // NoneNetting.L.
            return champRacer.NettingId != null && AccessMap.ContainsKey((int)champRacer.NettingId) 
                && AccessMap[(int)champRacer.NettingId].Contains(nettingId);
        }
    }
}
