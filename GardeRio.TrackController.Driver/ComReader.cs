/*
 * Keeps delivery of received commands off the serial receive thread. ExecCommand queues a copy of
 * each decoded message, and one background thread passes them in order to ComPort.ExecCommand. The
 * thread sleeps on the queue's monitor when the queue is empty and wakes on each enqueue or on
 * Shutdown. After Shutdown it drains what is left; Abort stops it without draining.
 */
using System;
using System.Collections;
using System.Threading;

namespace GardeRio.TrackController.Driver
{
	public class ComReader
	{
		private static bool alive;
		private static Queue q;
		private static Thread dispatch;
		static ComReader()
		{
			q = Queue.Synchronized(new Queue(1000));
		}
		public static void Start()
		{
			if (alive) return;
			// A thread still draining after Shutdown is waited for, so two threads never share the queue.
			dispatch?.Join();
			alive = true;
			dispatch = new Thread(DispatchQuerys);
			dispatch.Start();
		}
		public static void Shutdown()
		{
			if (!alive) return;
			alive = false;
			try
			{
				if (q != null)
				{
					Monitor.Enter(q);
					Monitor.PulseAll(q);
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				if (q != null)
					Monitor.Exit(q);
			}
		}
		public static void Abort()
		{
			if (!alive) return;
			alive = false;
			dispatch.Abort();
		}

		/// <summary>
		/// Рассылает полученную команду
		/// </summary>
		private static void DispatchQuerys()
		{
			while (alive)
			{
				while (q.Count != 0 && alive)
				{
					CommandMessage request = (CommandMessage)q.Dequeue();
					ComPort.ExecCommand(request);
				}

				if (alive && (q.Count == 0))
				{
					try
					{
						if (q != null)
						{
							Monitor.Enter(q);
							// The flag and count are checked again under the lock, so a shutdown or
							// an enqueue between the outer check and Wait is not missed.
							if (alive && q.Count == 0)
							{
								Monitor.Wait(q);
							}
						}
					}
					catch (Exception)
					{
					}
					finally
					{
						if (q != null)
							Monitor.Exit(q);
					}
				}
			}

			while (q.Count != 0)
			{
				CommandMessage request = (CommandMessage)q.Dequeue();
				ComPort.ExecCommand(request);
			}
			dispatch = null;
		}

		/// <summary>
		/// Помещает команду в пул на обработку
		/// </summary>
		/// <param name="cmd"></param>
		public static void ExecCommand(CommandMessage cmd)
		{
			// Commands arriving before Start or after Shutdown are discarded.
			if (!alive) return;
			try
			{
				if (q != null)
				{
					Monitor.Enter(q);
					q.Enqueue(cmd.Clone());
					Monitor.PulseAll(q);
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				if (q != null)
					Monitor.Exit(q);
			}
		}
	}
}
