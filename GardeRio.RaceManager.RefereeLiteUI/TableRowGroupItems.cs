/*
 * Attached property that fills a WPF TableRowGroup with one row per item of an ICollectionView and
 * rebuilds those rows whenever the view reports a change. A static map links each group to its
 * current view, so the shared change handler can find every group that shows the view raising the
 * event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.Specialized;
using System.Windows.Documents;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.ViewModels;

namespace GardeRio.RaceManager.RefereeLiteUI
{
    public static class TableRowGroupItems
    {
        public static readonly DependencyProperty RacersProperty = DependencyProperty.RegisterAttached("Racers", typeof(ICollectionView), typeof(TableRowGroupItems),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, RacersHandler));

        private static readonly Dictionary<TableRowGroup, ICollectionView>
            Map = new Dictionary<TableRowGroup, ICollectionView>();

        public static void RacersHandler(DependencyObject o, DependencyPropertyChangedEventArgs a)
        {
            TableRowGroup group = o as TableRowGroup;
            if (group == null)
            {
                return;
            }

            // the previous view is let go, so it neither refreshes this group again nor keeps it
            if (a.OldValue is ICollectionView old)
                old.CollectionChanged -= racers_CollectionChanged;
            // Removed before the null check, so clearing the property also drops the group from
            // the map.
            Map.Remove(group);

            ICollectionView racers = a.NewValue as ICollectionView;
            if (racers == null)
            {
                return;
            }

            Map[group] = racers;
            racers.CollectionChanged += racers_CollectionChanged;
            Refresh(group, racers);
        }

        private static void Refresh(TableRowGroup group, ICollectionView racers)
        {
            group.Rows.Clear();
            Int32 i = 1;
            foreach (var item in racers)
            {
                // Each row comes from the resource keyed by the group's Tag and gets its item as
                // DataContext and its 1-based index as Tag, so the third item's row gets 3.
                // FindResource throws when no such resource exists.
                var row = (TableRow)group.FindResource(group.Tag);
                row.DataContext = item;
                row.Tag = i;
                group.Rows.Add(row);
                i++;
            }
        }

        public static void SetRacers(TableRowGroup group, ObservableCollection<ChampRacerModel> racers)
        {
        }

        public static ObservableCollection<ChampRacerModel> GetRacers(TableRowGroup group)
        {
            return new ObservableCollection<ChampRacerModel>();
        }

        static void racers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var collectView = sender as ICollectionView;
            if (collectView != null && Map.ContainsValue(collectView))
            {
                // One view may be bound to several groups, and each of them is rebuilt.
                foreach(var key in Map.Where(kv => kv.Value == collectView).Select(kv => kv.Key))
                    Refresh(key, collectView);
            }
        }
    }
}
