/*
 * Routes log messages from static calls to registered handlers, each of which queues the messages
 * and processes them on its own thread. LogManager keeps, for every severity level, a list of
 * handlers; Log finds the caller through the stack and passes the message to each handler
 * registered for that level. LoggerBase.log only enqueues the message and wakes the handler's
 * dispatch thread, which calls the subclass's own log override. LogFile writes each message to a
 * daily error or message file, and LogEvent passes it to a delegate. ShutDown stops every handler
 * after its queue has been drained.
 */
using System;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Reflection;

namespace GardeRio.Common.Log
{
	/// <summary>
	/// Уровень в лог сообщении (уровень логирования)
	/// </summary>
	public enum LogLevel : int { CRITICAL = 1, ERROR = 2, WSERROR = 4, WARNING = 8, SUCCESS = 16, INFO = 32, DEBUG = 64, CMD = 128,
		Force = CRITICAL, Error = ERROR, AppSatelliteError = WSERROR, Warning = WARNING, Normal = SUCCESS, Info = INFO, Debug = DEBUG, CommandError = CMD }

	/// <summary>
	/// Менеджер для обработки сообщений
	/// </summary>
	public static class LogManager
	{
		/// <summary>
		/// Список для хранения обработчиков сообщений
		/// </summary>
		private static readonly Dictionary<LogLevel, List<LoggerBase>> mLoggers;
		/// <summary>
		/// Максимальный уровень, до которого будут происходить запись в лог файл
		/// </summary>
		private static LogLevel _maxLogLevel = LogLevel.DEBUG;

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		static LogManager()
		{
			// An empty list is created for every level so that mLoggers[level] never throws for a
			// defined level; the callers' names share their level's value, so they share its entry.
			mLoggers = new Dictionary<LogLevel, List<LoggerBase>>();
			LogLevel lLogLevel;
			foreach (string lStrLogLevel in Enum.GetNames(typeof(LogLevel)))
			{
				lLogLevel = (LogLevel)Enum.Parse(typeof(LogLevel), lStrLogLevel);
				mLoggers[lLogLevel] = new List<LoggerBase>();
			}
			// Setting LogFolder creates the folder and starts the thread, so the default file
			// handler is running and receives all levels before any caller uses the class.
			LogFile logger = new LogFile();
			logger.LogFolder = "C:\\LogFolder\\";
			AddLoggerForAllLevel(logger);
		}

		/// <summary>
		/// Уровень логирования
		/// </summary>
		public static LogLevel MaxLogLevel
		{
			set { _maxLogLevel = value; }
		}

		/// <summary>
		/// Название уровня логирования
		/// </summary>
		public static string MaxLogLevelName
		{
			get	{	return _maxLogLevel.ToString();	}

			set	
			{
				// Enum.IsDefined with a string matches exact names only, so "debug" or "64" is
				// rejected; the current level is then kept and a warning is logged.
				if (Enum.IsDefined(typeof(LogLevel),value))
					_maxLogLevel = (LogLevel)Enum.Parse(typeof(LogLevel), value);
                else
                    Log(LogLevel.WARNING, "Не верное название уровня логирования", "Уровень логирования выставлен по умолчанию");
			}

		}

		/// <summary>
		/// Метод для добавление обработчика сообщений на определенный уровень сообщений
		/// </summary>
		/// <param name="level">Уровень сообщения</param>
		/// <param name="handler">Обработчик</param>
		public static void AddLogger(LogLevel level, LoggerBase handler)
		{
			lock (mLoggers)
			{
				if (!mLoggers[level].Contains(handler))
				{
					mLoggers[level].Add(handler);
				}
			}
		}

		/// <summary>
		/// Метод для добавление обработчика сообщений для определенных уровней сообщений
		/// </summary>
		/// <param name="levels">Уровни сообщений</param>
		/// <param name="handler">Обработчик</param>
		public static void AddLogger(LogLevel[] levels, LoggerBase handler)
		{
			// The lock is taken again inside the single-level overload; Monitor locks are
			// reentrant, so the same thread does not block itself.
			lock (mLoggers)
			{
				foreach (LogLevel lLevel in levels)
				{
					AddLogger(lLevel, handler);
				}
			}
		}

		/// <summary>
		/// Метод для добавление обработчика сообщений для определенных уровней сообщений
		/// </summary>
		/// <param name="levels">Уровни сообщений через "," или "ALL" для всех уровней</param>
		/// <param name="handler">Обработчик</param>
		public static void AddLogger(string levels, LoggerBase handler)
		{
			// Entries are not trimmed, so "ERROR, DEBUG" adds ERROR and silently skips " DEBUG";
			// any unknown name is skipped the same way.
			string[] lLevelArray = levels.Split(',');
			LogLevel lLogLevel;
			foreach (string lLevel in lLevelArray)
			{
				if (lLevel == "ALL")
				{
					AddLoggerForAllLevel(handler);
				}
				else if (Enum.IsDefined(typeof(LogLevel), lLevel))
				{
				    lLogLevel = (LogLevel) Enum.Parse(typeof(LogLevel), lLevel);
					AddLogger(lLogLevel, handler);
				}
			}
		}

		/// <summary>
		/// Метод для добавление обработчика сообщений для всех уровней сообщений
		/// </summary>
		/// <param name="handler">Обработчик</param>
		public static void AddLoggerForAllLevel(LoggerBase handler)
		{
			LogLevel lLogLevel;
			foreach (string lStrLogLevel in Enum.GetNames(typeof (LogLevel)))
			{
				lLogLevel = (LogLevel) Enum.Parse(typeof (LogLevel), lStrLogLevel);
				lock (mLoggers)
				{
					if (!mLoggers[lLogLevel].Contains(handler))
					{
						mLoggers[lLogLevel].Add(handler);
					}
				}
			}
		}

		/// <summary>
		/// Удаление всех обработчиков сообщений для всех уровней
		/// </summary>
		public static void RemoveAllLogger ()
		{
			lock (mLoggers)
			{
				foreach (KeyValuePair<LogLevel, List<LoggerBase>> lEntry in mLoggers)
				{
					lEntry.Value.Clear();
				}
			}
		}

		/// <summary>
		/// Удаление обработчика сообщений со всех уровней
		/// </summary>
		/// <param name="handler">Обработчик</param>
		public static void RemoveLogger (LoggerBase handler)
		{
			// Removing a handler does not stop its dispatch thread; call shutdown on it to end the
			// thread.
			lock (mLoggers)
			{
				foreach (KeyValuePair<LogLevel, List<LoggerBase>> lEntry in mLoggers)
				{
					if (lEntry.Value.Contains(handler))
					{
						lEntry.Value.Remove(handler);
					}
				}				
			}
		}

		/// <summary>
		/// Логирование сообщения
		/// </summary>
		/// <param name="level">Уровень логирования сообения</param>
		/// <param name="title">Текст сообщения</param>
		/// <param name="msg">текст ошибки</param>
		/// <param name="param">параметры текста сообщения</param>
		public static void Log (LogLevel level, string title, string msg, params object[] param)
		{
            // Because lower numbers are more severe, the default DEBUG (64) lets every level
            // through except CMD (128).
            if (level <= _maxLogLevel)
            { 
		        // Format is applied only when arguments are given, so a message with literal
		        // braces and no arguments is left unchanged.
		        msg = param.Count() > 0 ? string.Format(msg, param) : msg;
                StackTrace lST = new StackTrace();
                // Frame 0 is Log itself, so frame 1 is the method that called Log; its declaring
                // type and name become the Class and Method fields.
                StackFrame lSF = lST.GetFrame(1);
                MethodBase lCaller = lSF.GetMethod();
                // Holding the lock during dispatch is cheap, because handler log calls only
                // enqueue and return at once.
                lock (mLoggers)
                {
                    foreach (LoggerBase lHandler in mLoggers[level])
                    {
                        lHandler.log(level, lCaller.ReflectedType.Name, lCaller.Name, title, msg);
                    }
                }
            }
		}

	    /// <summary>
	    /// Логирование сообщения
	    /// </summary>
	    /// <param name="msg">Сообщение(структура)</param>
	    public static void Log (LoggerMessage msg)
	    {
	        // Unlike the other overload, this one applies no MaxLogLevel filter, and it uses the
	        // caller-supplied Class and Method instead of reading the stack.
	        lock (mLoggers)
	        {
	            foreach (LoggerBase lHandler in mLoggers[msg.Level])
	            {
                    lHandler.log(msg.Level, msg.Class, msg.Method, msg.Msg, msg.Comm);
	            }
	        }
	    }

		/// <summary>
		/// Запись ошибки в файл
		/// </summary>
		/// <param name="msg">ошибка</param>
		public static void LoggerError (string msg)
		{
			try
			{
                // The relative path resolves against the process's current directory; every
                // failure here is ignored so that reporting an error cannot itself throw.
                StreamWriter lSW = new StreamWriter("LogManager.log", true);
				lSW.WriteLine(msg);
				lSW.Close();
			}
			catch (Exception e)
			{
			}
		}

		/// <summary>
		/// Закрытие потоков
		/// </summary>
		public static void ShutDown ()
		{
			lock (mLoggers)
			{
				foreach (KeyValuePair<LogLevel, List<LoggerBase>> lEntry in mLoggers)
				{
					// A handler registered for several levels is visited several times; after the
					// first call its alive flag is false, so the later calls return at once.
					foreach (LoggerBase lHandler in lEntry.Value)
					{
						lHandler.shutdown();
					}
				}
			}
		}
	}

	/// <summary>
	/// Структура с данными для записи сообщения в лог
	/// </summary>
	public struct LoggerMessage
	{
		public LogLevel Level;
		public string Class;
		public string Method;
		public string Msg;
		public string Comm;
		public DateTime Time;
	}

	/// <summary>
	/// Базовый класс для обработки лога
	/// </summary>
	public abstract class LoggerBase
	{
		/// <summary>
		/// Written by start, shutdown and abort on the caller's thread and read by the dispatch
		/// thread; log accepts messages only while it is true.
		/// </summary>
		private bool alive;
		protected Queue q;
		private Thread dispatch;
		/// <summary>
		/// Массив для обозначения уровней
		/// </summary>
		protected string[] logLevelDescriptors;

		public LoggerBase()
		{
			// 1000 is only the initial capacity; the queue grows as needed.
			q = Queue.Synchronized(new Queue(1000));
		}

		/// <summary>
		/// Старт
		/// </summary>
		public void start()
		{
			if (alive)
			{
				return;
			}
			alive = true;
			// Thread defaults to a foreground thread, so the process cannot exit until shutdown or
			// abort ends this loop.
			dispatch = new Thread(dispatchMessages);
			dispatch.Start();
		}

		/// <summary>
		/// Закрытие
		/// </summary>
		public void shutdown()
		{
			if (!alive)
			{
				return;
			}
			// Clearing the flag before the pulse means a dispatch thread that wakes from Wait sees
			// alive as false, leaves its loop and drains the remaining messages.
			alive = false;
			try
			{
				if (q != null)
				{
					Monitor.Enter(q);
					Monitor.PulseAll(q);
				}
			}
			catch (Exception e)
			{
			}
			finally
			{
				if (q != null)
				Monitor.Exit(q);
			}
		}

		/// <summary>
		/// Прервать поток обработки
		/// </summary>
		public void abort()
		{
			if (!alive)
			{
				return;
			}
			alive = false;
			// Aborting skips the final drain, so queued messages may be lost and onShutdown may
			// not run.
			dispatch.Abort();
		}

		/// <summary>
		/// Выборка построений событии на лог
		/// </summary>
		protected void dispatchMessages()
		{
			while (alive)
			{
                // The queue is drained without holding the monitor; the synchronized wrapper makes
                // each Dequeue atomic on its own.
                while (q.Count != 0 && alive)
				{
					log((LoggerMessage)q.Dequeue());
				}
                if (alive && q.Count == 0)
				{
					try
					{
						if (q != null)
						{
							Monitor.Enter(q);
	                        // The flag and the count are checked again under the monitor, because
	                        // shutdown and log pulse under the same monitor; a shutdown or message
	                        // after the outer check therefore still wakes or prevents this Wait.
	                        if (alive && q.Count == 0)
								Monitor.Wait(q);
						}
					}
					catch (Exception e)
					{
					}
					finally
					{
						if (q != null)
						Monitor.Exit(q);
					}
				}
			}
			// This final drain runs after shutdown, so messages queued before alive was cleared
			// are still written.
			while (q.Count != 0)
			{
				log((LoggerMessage)q.Dequeue());
			}
			onShutdown();
			dispatch = null;
		}

		/// <summary>
		/// Объявление элементов для сообщения
		/// </summary>
		/// <param name="level">Уровень сообщения</param>
		/// <param name="className">Имя класса</param>
		/// <param name="method">Метод</param>
		/// <param name="msg">сообщение</param>
		/// <param name="comm">комментарий</param>
		public void log (LogLevel level, string className, string method, string msg, string comm)
		{
			// Before start, or after shutdown, messages are dropped silently; a handler must be
			// started to receive anything.
			if (!alive)
			{
				return;
			}
			LoggerMessage lLM = new LoggerMessage();
			lLM.Level = level;
			lLM.Class = className;
			lLM.Method =   method;
			lLM.Msg = msg;
			lLM.Comm = comm;
			// The time is taken here, when the message is queued, so a line prefix shows when the
			// message was logged, not when it was written.
			lLM.Time = DateTime.Now;
			try
			{
				if (q != null)
				{
					Monitor.Enter(q);
					q.Enqueue(lLM);
					Monitor.PulseAll(q);
				}
			}
			catch (Exception e)
			{
			}
			finally
			{
				if (q != null)
				Monitor.Exit(q);
			}
		}

		/// <summary>
		/// Записать собщение
		/// </summary>
		/// <param name="message"></param>
		protected abstract void log(LoggerMessage message);
		protected abstract void onShutdown();
	}

	/// <summary>
	/// Класс для записи сообщения в лог
	/// </summary>
	public class LogFile : LoggerBase
	{
		/// <summary>
		/// Буль - запись доступна или нет
		/// </summary>
		private bool _active;
        /// <summary>
        /// Папка лога
        /// </summary>
		private string _logFolder;
		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public LogFile()
		{
            _active = false;
		}

		/// <summary>
		/// Папка логов
		/// </summary>
		public string LogFolder
		{
			set 
			{
				_logFolder = value;
				try
				{
					if (!Directory.Exists(_logFolder))
					{
						Directory.CreateDirectory(_logFolder);
					}
					// _active and start run only if the folder exists or was created, so on
					// failure the handler stays stopped and every message sent to it is dropped.
					_active  = true;
					start();
				}
				catch (Exception e)
				{
					LogManager.LoggerError(e.Message);
				}
			}
		}

		/// <summary>
        /// Установсить тип сообщения и заполнить формат записи для записи сообщения в лог
		/// </summary>
		/// <param name="logMsg"></param>
		/// <returns></returns>
		private static string LinePrefix (LoggerMessage logMsg)
		{
			string format = "{0} - ";
			switch (logMsg.Level)
			{
				case LogLevel.CRITICAL:
					format += "[CRITICAL|{1}.{2}()] - ";
					break;
				case LogLevel.ERROR:
					format += "[ERROR|{1}] - ";
					break;
				case LogLevel.WSERROR:
					format += "[WSERROR] - ";
					break;
				case LogLevel.WARNING:
					format += "[WARNING|{1}] - ";
					break;
				case LogLevel.INFO:
					format += "[INFO] - ";
					break;
				case LogLevel.DEBUG:
					format += "[DEBUG|{1}.{2}()] - ";
					break;
			}
			// {1} and {2} are used only where the format names them; for example, ERROR from class
			// Foo gives "<time> - [ERROR|Foo] - ". SUCCESS and CMD have no case, so their prefix
			// is only "<time> - ".
			return string.Format(format, logMsg.Time.ToString("dd.MM.yyyy HH:mm:ss"), logMsg.Class, logMsg.Method);
		}

		/// <summary>
        /// Записать сообщение в лог файле - определить тип файла и записать в лог
		/// </summary>
		/// <param name="msg"></param>
        /// <param name="isError">Булл - 1 - Error 0 - Msg</param>
		private void Write (string msg, bool isError)
		{
			// The file name uses the current date, not the message time, so a message written just
			// after midnight goes into the new day's file.
			string fileName = string.Format("{0}__{1}.log", DateTime.Now.ToString("yyyy.MM.dd"), (isError ? "Error" : "Msg"));
			try
			{
				StreamWriter sw = new StreamWriter(Path.Combine(_logFolder, fileName), true);
				try
				{
					sw.WriteLine(msg);
				}
				finally
				{
					sw.Close();
				}
			}
			catch (Exception e)
			{
				LogManager.LoggerError(e.Message);
			}
		}

		/// <summary>
        /// Записать сообщение в лог фалах
		/// </summary>
		/// <param name="logMsg"></param>
		protected override void log(LoggerMessage logMsg)
		{
			if (!_active)
			{
				return;
			}
			string msg = string.Format("СООБЩЕНИЕ: {0}  КОММЕНТАРИЙ: {1}", logMsg.Msg, logMsg.Comm);
			// Levels below WARNING (CRITICAL 1, ERROR 2, WSERROR 4) go to the "__Error.log" file;
			// WARNING and above go to "__Msg.log".
			Write(LinePrefix(logMsg) + msg, logMsg.Level < LogLevel.WARNING);
		}

		/// <summary>
        /// Не используется
		/// </summary>
		protected override void onShutdown() {                 }
	}

	/// <summary>
	/// Событие для записи в лог
	/// </summary>
	/// <param name="msg">Событие для записи в лок на определенный уровень</param>
	public delegate void DLogEvent (LoggerMessage msg);

	/// <summary>
	/// Класс для записи сообщения на дополнительно определенные обработчики событии
	/// </summary>
	public class LogEvent: LoggerBase
	{
		/// <summary>
		/// Событие, на которое привязывается обработчик события
		/// </summary>
		private event DLogEvent _logEvent;
		/// <summary>
		/// The constructor does not call start, so the caller must call start before registering
		/// this handler, or every message is dropped.
		/// </summary>
		public LogEvent(DLogEvent logEvent)
		{
			_logEvent += logEvent;
		}
		/// <summary>
		/// Записать сообщение
		/// </summary>
		/// <param name="msg">Сообщение</param>
		protected override void log(LoggerMessage msg)
		{
			// The delegate runs on this handler's dispatch thread, not on the thread that called
			// LogManager.Log.
			_logEvent(msg);
		}
		/// <summary>
		/// Не используется
		/// </summary>
		protected override void onShutdown(){}
	}
}
