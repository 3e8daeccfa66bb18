/*
 * Sends commands to the controller from one background thread and tracks synchronous commands
 * until they are confirmed. Every send path ends in the private SendCommand, which queues a copy
 * for the dispatch thread to pass to ComPort.SendCommand. A synchronous command is stored in
 * SentSyncCommands by its number, and the timer's Repeat callback resends each due entry every
 * RepeatDelay ms. Meanwhile the caller waits on the entry's lock object until CheckSyncCommand
 * removes it or SyncWait runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using GardeRio.Common.Core;

namespace GardeRio.TrackController.Driver
{
	public static class ComWriter
	{
		private static bool alive = false;
		private static Queue q = null;
		private static Thread dispatch = null;

		private static readonly Timer Timer;
		/// <summary>
		/// Keyed by command number, so only one synchronous command per number is pending; a newer
		/// one replaces the older entry.
		/// </summary>
		private static readonly Dictionary<int, CommandCheckRequest> SentSyncCommands;

		static ComWriter()
		{
			q = Queue.Synchronized(new Queue(1000));
			Timer = new Timer(Repeat);
			SentSyncCommands = new Dictionary<int, CommandCheckRequest>();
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
		/// Sends all the querys to the controller
		/// </summary>
		private static void DispatchQuerys()
		{
			while (alive)
			{
				while (q.Count != 0 && alive)
				{
					CommandMessage request = (CommandMessage)q.Dequeue();
					ComPort.SendCommand(request);
				}

				if (alive && (q.Count == 0))
				{
					try
					{
						if (q != null)
						{
							Monitor.Enter(q);
							// Checked again under the lock, so a shutdown or a command between the
							// outer check and Wait is not missed.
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
				ComPort.SendCommand(request, false);
			}
			dispatch = null;
		}
		private static void SendCommand(CommandMessage cmd)
		{
			// Commands are dropped while the writer is not started, and this includes resends from
			// Repeat.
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


		#region Отправка
		public static void SendCheckCommand(CommandMessage cmd)
		{
			SendCommand(cmd);
		}

		public static void SendAsyncCommand(CommandMessage cmd)
		{
			SendCommand(cmd);
		}

		public static bool TrySendSyncCommand(CommandMessage cmd, Action<object> endFunc = null, object userState = null)
		{
			try
			{
				SendSyncCommand(cmd, endFunc, userState);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Посылка команды, после отправки которой вызывающий поток блокируется до подтверждения
		/// </summary>
		public static void SendSyncCommand(CommandMessage cmd, Action<object> endFunc = null, object userState = null)
		{
			// The timer is parked for ten minutes while the entry is added. It is then restarted
			// with zero delay so Repeat sends the first copy at once, since a new entry's NextSent
			// is its creation time.
			var check = new CommandCheckRequest(cmd, endFunc, userState);

			// Останавливает таймер
			Timer.Change(600000, 600000);

			// The lock object is taken before the entry can be seen, so a confirmation cannot
			// pulse before the Wait below; until then Repeat's TryEnter fails and it tries again.
			Monitor.Enter(check.LockObject);

			lock (SentSyncCommands)
				SentSyncCommands[cmd.Command] = check;

			// Возобновление работы таймера
			Timer.Change(0, 600000);
			
			// With the defaults, the command goes out at about 0, 500, 1000 and 1500 ms before the
			// 2000 ms wait ends. On timeout the entry is removed unless a newer command with the
			// same number replaced it, so it stops repeating, the lock object is released and
			// SyncTimeoutException is thrown. With SendCheck false the wait is 6,000,000 ms.
			if (!Monitor.Wait(check.LockObject, CommandCheckRequest.SendCheck ? ComPort.SyncWait : 6000000))
			{
				lock(SentSyncCommands)
					if (SentSyncCommands.ContainsKey(cmd.Command) && SentSyncCommands[cmd.Command] == check)
						SentSyncCommands.Remove(cmd.Command);
				Monitor.Exit(check.LockObject);
				throw new SyncTimeoutException(cmd.Command);
			}
			Monitor.Exit(check.LockObject);
		}

		/// <summary>
		/// Проверка ответа на синхронную команду. Если команда подтверждена, удаляет её из списка повторений
		/// </summary>
		/// <param name="cmd">Подтвержденная команда</param>
		/// <param name="action">Дополнительное действие при подтверждении</param>
		/// <returns>Подтверждена ли команда</returns>
		public static bool CheckSyncCommand(CommandMessage cmd, Action action = null)
		{
			CommandCheckRequest result = null;
			lock (SentSyncCommands)
			{
				// A reply confirms only when its data bytes and ResBits equal the stored
				// command's. The same number with different data leaves the entry pending.
				if (SentSyncCommands.ContainsKey(cmd.Command) && cmd.Comparer(SentSyncCommands[cmd.Command].Cmd))
				{
					result = SentSyncCommands[cmd.Command];
					SentSyncCommands.Remove(cmd.Command);
				}
			}
			if (result != null)
			{
				// The action and EndFunc run on the confirming thread before the lock object is
				// passed to ThreadHelper.ResumeProcess.
				if (action != null)
					action();
				if(result.EndFunc != null)
					result.EndFunc(result.UserState);
				ThreadHelper.ResumeProcess(result.LockObject);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Осуществляет переотправку команд истекших таймеров
		/// </summary>
		private static void Repeat(object obj)
		{
			lock (SentSyncCommands)
			{
				var now = DateTime.Now;
				DateTime? next = null;
				foreach (var check in SentSyncCommands.Values)
				{
					// TryEnter fails while the caller holds the lock object before reaching Wait.
					// The entry then stays due, so the timer is set to zero delay and the entry is
					// tried again.
					if (check.NextSent <= now && Monitor.TryEnter(check.LockObject))
					{
						SendCommand(check.Cmd);
						check.Shift(now);
						Monitor.Exit(check.LockObject);
					}

					if (next == null || check.NextSent < next)
						next = check.NextSent;
				}
				if (next != null)
				{
					// The timer is set to the earliest NextSent. For example, an entry shifted to
					// now + 500 gives a 500 ms due time, and a past-due entry gives 0.
					var time = Convert.ToInt32((next.Value - now).TotalMilliseconds);
					if (time < 0)
						time = 0;
					Timer.Change(time, 600000);
				}
			}
		}

		public static void ClearCommands()
		{
			lock (SentSyncCommands)
				SentSyncCommands.Clear();
		}

		#endregion
	}

	public class CommandCheckRequest
	{
		/// <summary>
		/// When false, both the resend interval and the synchronous wait become 6,000,000 ms.
		/// </summary>
		public static bool SendCheck = true;

		public CommandMessage Cmd { get; private set; }
		public DateTime NextSent { get; private set; }
		public int Attempt { get; private set; }
		public Action<object> EndFunc { get; private set; }
		public object UserState { get; private set; }
		public object LockObject { get; private set; }

		public CommandCheckRequest(CommandMessage cmd, Action<object> endFunc, object userState)
		{
			Cmd = cmd;
			NextSent = DateTime.Now;
			Attempt = 0;
			EndFunc = endFunc;
			UserState = userState;
			LockObject = new object();
		}

		public void Shift(DateTime now)
		{
			NextSent = now.AddMilliseconds(SendCheck ? ComPort.RepeatDelay : 6000000);
			Attempt ++;
		}
	}
}
