/*
 * Moves 8-byte command frames between the serial port and the rest of the driver. Bytes from the
 * DataReceived handler collect in a shared byte queue, and ExecCommands cuts them into frames.
 * Each valid frame is decoded and handed to ComReader, whose thread later calls ExecCommand to
 * raise CommandReceipt. Outgoing commands are encoded and written by SendCommand, which
 * ComWriter's thread calls. In offline mode the frame is instead echoed into the same byte queue,
 * so listeners see replies as if the controller had sent them.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Reflection;
using GardeRio.Common.Log;

namespace GardeRio.TrackController.Driver
{
	/// <summary>
	/// Класс для работы com порта
	/// </summary>
	public static class ComPort
	{
		/// <summary>
		/// Побайтовый буфер данных
		/// </summary>
		private static readonly Queue<byte> Buffer = new Queue<byte>();

		/// <summary>
		/// Событие получения команды
		/// </summary>
		public static event CommandReceiptDelegate CommandReceipt;

		/// <summary>
		/// Событие отправки команды
		/// </summary>
		public static event CommandReceiptDelegate CommandRequest;

		/// <summary>
		/// Событие ошибки при обработке команды
		/// </summary>
		public static event Action<string> FailCommand;

		/// <summary>
		/// Задержка перед повторной отправкой команды (мс)
		/// </summary>
		public static int RepeatDelay { get; set; }

		/// <summary>
		/// Время ожидания подтверждения синхронной команды (мс)
		/// </summary>
		public static int SyncWait { get; set; }

		/// <summary>
		/// COM порт
		/// </summary>
		public static SerialPort Port { get; private set; }

		/// <summary>
		/// Sets the timings ComWriter reads: resend every 500 ms and wait up to 2000 ms for a
		/// synchronous confirmation.
		/// </summary>
		static ComPort()
		{
			RepeatDelay = 500;
			SyncWait = 2000;
			Port = new SerialPort();
			Port.DataReceived += DataReceived;
		}

		/// <summary>
		/// Вызывает событие получения команды
		/// </summary>
		/// <param name="cmd"></param>
		internal static void ExecCommand(CommandMessage cmd)
		{
			// Called from ComReader's dispatch thread, so CommandReceipt handlers run there rather
			// than on the serial receive thread.
			if (CommandReceipt != null)
				CommandReceipt(cmd);
		}

		/// <summary>
		/// СОМ порт открыт
		/// </summary>
		public static bool IsOpen
		{
			get { return Port.IsOpen || IsOffline; }
		}

		/// <summary>
		/// Работа без com порта (эмуляция контроллера)
		/// </summary>
		public static bool IsOffline { get; set; }

		/// <summary>
		/// Открывает порт
		/// </summary>
		/// <returns></returns>
		public static bool Start()
		{
			// Returns false only when Open throws; a port that is already open still counts as
			// success.
			try
			{
				if (!Port.IsOpen)
				{
					Port.Open();
				}
				else
				{
					LogManager.Log(LogLevel.Normal, "Открытие COM-порта", "Порт {0} уже открыт", Port.PortName);
				}

				LogManager.Log(LogLevel.Normal, "Открытие COM-порта", "Порт {0} открыт успешно", Port.PortName);
			}
			catch (Exception error)
			{
				LogManager.Log(LogLevel.Error, "Открытие COM-порта", error.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Закрывает порт
		/// </summary>
		public static void Stop()
		{
			try
			{
				if (Port.IsOpen)
				{
					Port.Close();
					LogManager.Log(LogLevel.Normal, "Закрытие COM-порта", "Порт {0} закрыт {1}", Port.PortName, Port.IsOpen);
				}
				else
				{
					LogManager.Log(LogLevel.Normal, "Закрытие COM-порта", "Порт {0} уже закрыт", Port.PortName);
				}
			}
			catch (Exception error)
			{
				LogManager.Log(LogLevel.Error, "Закрытие COM-порта", error.Message);
			}
		}

		/// <summary>
		/// Функция обработки событий UART
		/// </summary>
		private static void DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			var buf = new byte[255];
			try
			{
				int l = 0;
				// Keeps reading while a read fills the whole 255-byte buffer, since more bytes may
				// still be waiting. A closed port leaves l at 0, which ends the loop.
				do
				{
					l = Port.IsOpen ? Port.Read(buf, 0, 255) : 0;
					for (int i = 0; i < l; i++)
					{
						Buffer.Enqueue(buf[i]);
					}
				} while (l == 255);
				ExecCommands();
			}
			catch (Exception error)
			{
				LogManager.Log(LogLevel.Error, "Получение данных из COM-порта", error.Message);
			}
		}

		/// <summary>
		/// Выделение команды из com порта
		/// </summary>
		private static void ExecCommands()
		{
			// A frame has four parts: a start byte with the high bit set, five data bytes and a
			// high-bits byte with it clear, and a check byte equal to start XOR 0x7F. Bad bytes
			// are reported through FailCommand and dropped. The byte that broke a frame stays
			// queued and is tried as the next start. Example: start 0xF1 needs check 0x8E, since
			// 0xF1 ^ 0x8E = 0x7F.
			while (Buffer.Count > 7)
			{
				var msg = new byte[8];
				msg[0] = Buffer.Dequeue();
				if (msg[0] < 0x80)
				{
					if (FailCommand != null)
						FailCommand(String.Format("s{0}", msg[0]));
					continue;
				}
				int i;
				for (i = 0; i < 5 && Buffer.Peek() < 0x80; i++)
				{
					msg[i + 1] = Buffer.Dequeue();
				}
				// Неудачное получение сообщения
				if (i != 5)
				{
					msg[i + 1] = Buffer.Peek();
					if (FailCommand != null)
						FailCommand(String.Format("s{0}-d{1}-d{2}-d{3}-d{4}-d{5}", msg[0], msg[1], msg[2], msg[3], msg[4], msg[5]));
				}
				else if (Buffer.Peek() >= 0x80)
				{
					if (FailCommand != null)
						FailCommand(String.Format("s{0}-d{1}-d{2}-d{3}-d{4}-d{5}-h{6}", msg[0], msg[1], msg[2], msg[3], msg[4], msg[5], Buffer.Peek()));
				}
				else
				{
					msg[6] = Buffer.Dequeue();
					if ((Buffer.Peek() ^ msg[0]) != 0x7F)
					{
						if (FailCommand != null)
							FailCommand(String.Format("s{0}-c{1}-d{2}-d{3}-d{4}-d{5}-h{6}-f{7}", msg[0], msg[1], msg[2], msg[3], msg[4], msg[5], msg[6], Buffer.Peek()));
					}
					else
					{
						Buffer.Dequeue();
						// When ComReader is not started, ComReader.ExecCommand returns at once and
						// the frame is lost.
						ComReader.ExecCommand(CommandMessageHelper.FromBytes(msg));
					}
				}
			}
		}

		/// <summary>
		/// Отправка команды
		/// </summary>
		internal static void SendCommand(CommandMessage cmd, bool isWait = false)
		{
			var msg = CommandMessageHelper.ToBytes(cmd);
			if (!IsOffline)
			{
				if (isWait)
				{
					// Ожидание окончания посылки
					var i = 0;
					// With isWait, spins until the port's output buffer is empty and reports the
					// spin count through FailCommand if it had to wait.
					while (Port.BytesToWrite != 0)
					{
						i++;
					}
					if (i != 0 && FailCommand != null)
						FailCommand(i.ToString());
				}
				if (Port.IsOpen)
					Port.Write(msg, 0, 8);
			}
			else
			{
				// Эмуляция ответа контроллера
				if (cmd.Command > 107)
				{
					// Only commands above 107 are echoed back as their own confirmation. These are
					// the GeneralCmd values from IS_ModeStop up, since 88 + 20 = 108.
					for (var i = 0; i < 8; i++)
						Buffer.Enqueue(msg[i]);
					ExecCommands();

					// IS_LPC_Diag encodes as 88 + 25 = 113. Its emulated reply is an OS_LPC_Inf1
					// frame carrying this assembly's major and minor version in Data[0] and
					// Data[1].
					if (cmd.Command - 88 == (int)GeneralCmd.IS_LPC_Diag)
					{
						var version = Assembly.GetExecutingAssembly().GetName().Version;
						var reply = new CommandMessage().Init(GeneralCmd.OS_LPC_Inf1);

						reply.Data[0] = Convert.ToByte(version.Major);
						reply.Data[1] = Convert.ToByte(version.Minor);
						reply.Data[2] = 0;
						reply.Data[3] = 0;
						reply.Data[4] = 0;

						msg = CommandMessageHelper.ToBytes(reply);
						// Эмуляция ответа контроллера
						for (var i = 0; i < 8; i++)
							Buffer.Enqueue(msg[i]);
						ExecCommands();
					}
				}
			}
			// Raised in both modes, after any emulated reply is already in ComReader's queue.
			if (CommandRequest != null)
				CommandRequest(cmd);
		}
	}
}
