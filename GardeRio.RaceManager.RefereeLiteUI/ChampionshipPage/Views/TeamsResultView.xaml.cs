/*
 * Shows the team results of one netting. The Netting id is resolved against the ChampionshipModel
 * in DataContext into NettingData. Each time the control becomes visible, TeamsView is refilled
 * with a fresh ChampTeamModel per championship team for that netting. No list is built until there
 * is both a ChampionshipModel context and a matching netting.
 */
namespace GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.Views
{
    using System.Windows.Controls;
    using GardeRio.Common.Core;
    using GardeRio.RaceManager.Core.Core;
    using GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.ViewModels;
    using System.Windows.Data;
    using System.Linq;

    /// <summary>
    /// TeamsResultView.xaml 的交互逻辑
    /// </summary>
    public partial class TeamsResultView : UserControl
    {
        private int _netting;

        public int Netting
        {
            get { return _netting; }
            set
            {
                _netting = value;
                if (DataContext is ChampionshipModel champ)
                {
                    // FirstOrDefault leaves NettingData null when no netting has this id, which
                    // stops the visibility handler from building a list.
                    NettingData.Value = champ.Nettings.Where(n => n.Id == _netting).FirstOrDefault();
                }
            }
        }

        public CollectionViewSource TeamsView { get; set; } = new CollectionViewSource();

        public Property<INetting> NettingData { get; set; } = new Property<INetting>();

        public TeamsResultView()
        {
            InitializeComponent();
            // Netting задаётся в разметке раньше, чем приходит DataContext: NettingData заполняется при его смене
            DataContextChanged += (o, e) => Netting = _netting;
            // Команды зачёта и их гонщики читаются заново при каждом показе вкладки
            IsVisibleChanged += (o, e) =>
            {
                // The event also fires on hiding, and the IsVisible check keeps a hidden control
                // from rebuilding.
                if (IsVisible && DataContext is ChampionshipModel champ && NettingData.Value != null)
                {
                    // ToList creates the models at this moment, so later changes to champ.Teams
                    // appear only on the next show.
                    TeamsView.Source = champ.Teams.Select(t => new ChampTeamModel(champ.Champ, t.ChampTeam, NettingData.Value)).ToList();
                }
            };
        }
    }
}
