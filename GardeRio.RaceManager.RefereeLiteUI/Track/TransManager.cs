/*
 * Works out which track a racer is on in each race part and serves it as a WPF multi-value
 * converter. The constructor ranks tracks from the stage's rule into FullIndexRule, adds one wait
 * slot per racer beyond the track count, and inverts that into FullTransRule. GetTrack, GetRacer
 * and GetRacerPart walk these circularly through CirculList.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;

using GardeRio.RaceManager.Core.ObjectModel;

namespace GardeRio.RaceManager.RefereeLiteUI.Track
{
    public class TransManager : IMultiValueConverter
    {
        internal int MaxPart { get { return TrackCount + WaitCount; } }
        internal int TrackCount { get; set; }
        internal int WaitCount { get; set; }

        CirculList<int> FullTransRule { get; set; }
        CirculList<int> FullIndexRule { get; set; }

        public TransManager(CompStage driveStage, StageItem driveItem)
        {
            var racers = StageItemHelper.GetRacers(driveItem);
            var transRule = driveStage.GetTransRule;

            // Each racer beyond the rule's length needs a wait slot; with fewer racers than that
            // there are none.
            WaitCount = racers.Count > transRule.Count ? racers.Count - transRule.Count : 0;
            TrackCount = transRule.Count;

            var transRuleList = new CirculList<int>(transRule);
            var indexRuleList = new CirculList<int>(transRule);

            // Inverts the rule; the setter does not wrap, so rule values must lie in
            // 1..TrackCount.
            for (int i = 1; i <= TrackCount; i++)
                indexRuleList[transRuleList[i]] = i;

            // Index 0 wraps to TrackCount, giving the position of value TrackCount in the rule.
            var zeroIndex = indexRuleList[0];

            FullIndexRule = new CirculList<int>(transRuleList);

            // Ranks each value by its steps after value TrackCount, cyclically: rule [1,3,2] gives
            // FullIndexRule [2,1,3].
            for (int i = 1; i <= TrackCount; i++)
                FullIndexRule[transRuleList[zeroIndex + i]] = i;

            // add wait indexes
            for (int i = 1; i <= WaitCount; i++)
                FullIndexRule.Add(TrackCount + i);

            FullTransRule = new CirculList<int>(FullIndexRule);
            for (int i = 1; i <= FullIndexRule.Count; i++)
                FullTransRule[FullIndexRule[i]] = i;
        }

        public int? GetRacerPart(int startTrack, int racePart)
        {
            // Parts before the wait slots: with FullIndexRule [2,1,3,4,5], start track 1 gives 2,
            // so parts 3–4 return null and part 5 returns 3.
            var preTrack = 1 - (FullIndexRule[startTrack] - TrackCount);
            if (racePart <= preTrack)
                return racePart;
            // 1 2 3 (4 5 6) 7 8 -> find 4 5 6 (wait)
            else if (racePart > preTrack + WaitCount)
                return racePart - WaitCount;

            return null;
        }

        public int GetTrack(int startTrack, int racePart)
        {
            // Steps racePart − 1 slots forward over all MaxPart slots; GetTrack(2, 3) reads slot
            // 4, a wait slot.
            return FullTransRule[startTrack, racePart];
        }

        public int GetRacer(int currTrack, int racePart)
        {
            // Steps backward instead: GetRacer(1, 2) wraps slot 0 to slot 5.
            return FullTransRule[currTrack, -racePart];
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Null, non-numeric or missing values end in the catch and show an empty string.
                int startTrack = System.Convert.ToInt32(values[0]);
                int racePart = System.Convert.ToInt32(values[1]);

                // patch
                if (racePart == 0) racePart = 1;

                int track = GetTrack(startTrack, racePart);
                return track > TrackCount ? "Wait" : track.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    // инкапсулированный List<T>
    // доступ к элементам по целочисленному индексу по модулю Count
    public class CirculList<T> : List<T>
    {
        public CirculList() : base() { }

        public CirculList(IEnumerable<T> source) : base(source) { }

        // idx от 1 до Count
        public new T this[int idx]
        {
            get
            {
                // idx + N * Count, пока idx < 1
                while (idx < 1) idx += Count;
                // idx - N * Count, пока idx > Count
                while (idx > Count) idx -= Count;
                     
                return base[idx - 1];
            }
            // The setter does not wrap, so idx must be 1..Count or List throws.
            set { base[idx - 1] = value; }
        }

        // idx1 от 1 до Count
        public T this[int idx1, int idx2]
        {
            get
            {
                // idx2 of 0 or 1 keeps idx1, 2 moves one ahead, −2 one back.
                int idx = idx1 + idx2 - Math.Sign(idx2);
                // idx + N * Count, пока idx < 1
                while (idx < 1) idx += Count;
                // idx - N * Count, пока idx > Count
                while (idx > Count) idx -= Count;

                return base[idx - 1];
            }
        }
    }
}
