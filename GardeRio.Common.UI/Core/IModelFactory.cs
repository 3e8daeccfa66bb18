/*
 * Something whose model a view asks to be made anew, e.g. when its tab is selected.
 */
namespace GardeRio.Common.UI.Core
{
    public interface IModelFactory
    {
        void Refresh();
    }
}
