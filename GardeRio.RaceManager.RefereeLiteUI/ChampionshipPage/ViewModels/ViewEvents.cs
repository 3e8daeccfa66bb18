/*
 * Values naming championship page actions: the input form's steps, and adding or trying to delete
 * racers and teams.
 */
namespace GardeRio.RaceManager.RefereeLiteUI.ChampionshipPage.ViewModels
{
    public enum ChampInputEvent
    {
        Open,
        Edit,
        Save,
        StartRegist,
        Cancel,
        Close,
    }
    public enum ChampAddRacer
    {
        Add,
        TryDel,
    }
    public enum ChampAddTeam
    {
        Add,
        TryDel,
    }
}
