/*
 * Reports a synchronous command that got no reply in time. Building the exception already writes
 * the timeout to both logs, so an instance logs even if it is never thrown.
 */
using GardeRio.Common.Log;
using GardeRio.TrackController.Driver.Utils;
using System;

namespace GardeRio.TrackController.Driver
{
    public class  SyncTimeoutException : Exception
    {
        public SyncTimeoutException(int cmd)
            : base(String.Format("Вышло время ожидания ответа синхронной команды №{0}", CommandHelper.CmdToString(cmd)))
        {
            // Logging runs inside the constructor, before any catch block sees the exception.
            LogManager.Log(LogLevel.CommandError, "Отправка синхронной команды", "Вышло время ожидания ответа синхронной команды №{0}", CommandHelper.CmdToString(cmd));
            LogManager.Log(LogLevel.AppSatelliteError, "Отправка синхронной команды", "Вышло время ожидания ответа синхронной команды №{0}", CommandHelper.CmdToString(cmd));
        }
    }
}
