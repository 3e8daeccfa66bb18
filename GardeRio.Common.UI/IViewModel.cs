/*
 * A view model: tells its view when to reload its data and when it is done.
 */
using System;

namespace GardeRio.Common.UI
{
    public interface IViewModel
    {
        event Action Refresh;
        event Action Finished;
    }
}
