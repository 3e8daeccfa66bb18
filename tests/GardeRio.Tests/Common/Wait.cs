/*
 * Test helper: polls a condition until it holds or a generous timeout passes, for results that
 * other threads (log handlers, the driver's reader and writer) deliver.
 */
using System;
using System.Threading;

namespace GardeRio.Tests.Common
{
    internal static class Wait
    {
        public static bool For(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
                Thread.Sleep(20);
            return condition();
        }
    }
}
