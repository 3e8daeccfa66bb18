/*
 * Saving a team car class runs an update of its existing row.
 */
using GardeRio.RaceManager.Core.ObjectManager;

namespace GardeRio.RaceManager.Core.ObjectModel
{
    public static class TeamCarclassHelper
    {
        public static void Save(this TeamCarclass obj)
        {
            TeamCarclassManager.Instance.Update(obj);
        }
    }
}
