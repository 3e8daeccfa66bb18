/*
 * Code-behind that only loads its XAML; the team combo in it binds to the AllowTeams list that
 * CompRacerModel builds from the championship's teams.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GardeRio.RaceManager.Core.ObjectLogic;
using GardeRio.RaceManager.Core.ObjectModel;
using GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.ViewModels;
using GardeRio.Common.Log;

namespace GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.Views
{
    /// <summary>
    /// Interaction logic for TeamsView.xaml
    /// </summary>
    public partial class TeamsView : UserControl
    {
        public TeamsView()
        {
            InitializeComponent();
        }

    }
}
