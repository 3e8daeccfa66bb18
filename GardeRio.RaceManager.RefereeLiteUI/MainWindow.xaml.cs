/*
 * At startup, the window takes the first active championship or creates a new one, saving a new
 * one so that it gets an id. It then overwrites the description and comment with fixed text and
 * wraps the championship in a ChampionshipModel. When the main TabControl switches tabs, the newly
 * selected tab's DataContext is asked to refresh if it implements IModelFactory.
 */
namespace GardeRio.RaceManager.RefereeLiteUI
{
    using GardeRio.Common.Core;
    using GardeRio.Common.UI.Core;
    using GardeRio.RaceManager.Core.ObjectLogic;
    using GardeRio.RaceManager.Core.ObjectModel;
    using GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.ViewModels;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public Property<ChampionshipModel> CurrentChamp { get; set; }

        public MainWindow()
        {
            var champ = Championship.SelectActive().FirstOrDefault() ?? Championship.New();
            // Id 0 marks a championship that was never stored. The save happens before Desc and
            // Comment are assigned, so those values come after it.
            if (champ.Id == 0)
            {
                ChampionshipHelper.Save(champ);
            }
            champ.Desc = "Кубок России по автомодельному спорту (трассовые автомодели)";
            champ.Comment = "3-10 ноября 2013 г., г. Челябинск";
            // CurrentChamp is set before InitializeComponent, so it is already filled when the
            // markup loads.
            CurrentChamp = new Property<ChampionshipModel>() { Value = new ChampionshipModel(champ) };
            this.InitializeComponent();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CurrentChamp.Value != null)
            {
                // 重新加载
                if (e.AddedItems.OfType<TabItem>().Where(i => i.Parent == main).Any())
                {
                    var model = e.AddedItems.OfType<TabItem>().Where(i => i.Parent == main).Select(i => i.DataContext).OfType<IModelFactory>().FirstOrDefault();
                    if (model != null)
                    {
                        model.Refresh();
                    }
                }
            }
        }
    }
}
