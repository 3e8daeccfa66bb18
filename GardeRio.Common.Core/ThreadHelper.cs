/*
 * Lets one thread wait on a shared lock object until another thread wakes it or a timeout passes,
 * using Monitor wait and pulse on that object; both sides must pass the same object.
 */
using System;
using System.Threading;

namespace GardeRio.Common.Core
{
    public static class ThreadHelper
    {
        /// <summary>
        /// Приостановить операцию
        /// </summary>
        /// <param name="olock">Объект блокировки</param>
        /// <param name="action">Действие, выполняемое перед остановкой</param>
        /// <param name="msecs">Интервал времени, в мсек, после которого операция возобновится</param>
        /// <returns></returns>
        public static bool SuspendProcess(this object olock, Action action, int msecs)
        {
            // The action runs while the lock is held, so a ResumeProcess on another thread cannot
            // pulse in between the action and the wait.
            Monitor.Enter(olock);
            try
            {
                if (action != null)
                    action();

                // Zero waits with no time limit; the result is true when a pulse woke the thread and
                // false when the timeout ran out.
                return (msecs == 0) ? Monitor.Wait(olock) : Monitor.Wait(olock, msecs);
            }
            finally
            {
                // Also released when the action throws, so later calls on the object do not block.
                Monitor.Exit(olock);
            }
        }
        /// <summary>
        /// Приостановить операцию
        /// </summary>
        /// <param name="olock">Объект блокировки</param>
        /// <param name="msecs">Интервал времени, в мсек, после которого операция возобновится</param>
        /// <returns></returns>
        public static bool SuspendProcess(this object olock, int msecs)
        {
            Monitor.Enter(olock);
            var r = (msecs == 0) ? Monitor.Wait(olock) : Monitor.Wait(olock, msecs);
            Monitor.Exit(olock);
            return r;
        }

        /// <summary>
        /// Возобновить операцию
        /// </summary>
        /// <param name="olock"></param>
        public static void ResumeProcess(this object olock)
        {
            Monitor.Enter(olock);
            // Wakes every thread waiting on this object; a pulse sent while nobody is waiting is
            // not kept.
            Monitor.PulseAll(olock);
            Monitor.Exit(olock);
        }
    }
}
