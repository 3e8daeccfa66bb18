/*
 * Names a command number for display. Below 0x58 it is a TrackCmd times eight plus a track, so 74
 * gives OAT_TimeLft(2). Other numbers are GeneralCmd offsets from 0x58, and unknown values show as
 * NOCMD-nn.
 */
using System;

namespace GardeRio.TrackController.Driver.Utils
{
	public static class CommandHelper
	{
		public static string CmdToString(this CommandMessage cmd)
		{
			return CmdToString(cmd.Command);
		}

		public static string CmdToString(int cmd)
		{
			if (cmd < 0x58)
			{
				string result = (Enum.IsDefined(typeof(TrackCmd), cmd / 8) ? ((TrackCmd)Enum.ToObject(typeof(TrackCmd), cmd / 8)).ToString() : (cmd / 8).ToString("NOCMD-00"));
				return result + String.Format("({0})", cmd % 8);
			}
			return (Enum.IsDefined(typeof(GeneralCmd), cmd - 0x58) ? ((GeneralCmd)Enum.ToObject(typeof(GeneralCmd), cmd - 0x58)).ToString() : (cmd - 0x58).ToString("NOCMD-00"));
		}
	}
}
