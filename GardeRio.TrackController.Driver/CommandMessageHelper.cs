/*
 * Builds, copies, compares and converts CommandMessage values to and from the 8-byte wire frame.
 */
using System;

namespace GardeRio.TrackController.Driver
{
	public static class CommandMessageHelper
	{
		/// <summary>
		/// Ignores Command, because callers match the number separately.
		/// </summary>
		public static bool Comparer(this CommandMessage t, CommandMessage cmd)
		{
			return t.Data[0] == cmd.Data[0] &&
				   t.Data[1] == cmd.Data[1] &&
				   t.Data[2] == cmd.Data[2] &&
				   t.Data[3] == cmd.Data[3] &&
				   t.Data[4] == cmd.Data[4] &&
				   t.ResBits[0] == cmd.ResBits[0] &&
				   t.ResBits[1] == cmd.ResBits[1];
		}

		private static CommandMessage Init(this CommandMessage t, int command)
		{
			t.Command = command;
			t.Data = new byte[5];
			t.ResBits = new bool[2];
			return t;
		}

		public static CommandMessage Init(this CommandMessage t, TrackCmd command, int track)
		{
			// Track commands put the TrackCmd in bits 3 and up and the track in the low bits, so
			// the track must be 0–7. GeneralCmd values start at 0x58, above every TrackCmd code.
			t.Command = ((int)command << 3) + track;
			t.Data = new byte[5];
			t.ResBits = new bool[2];
			return t;
		}
		public static CommandMessage Init(this CommandMessage t, GeneralCmd command)
		{
			t.Command = (int)command + 0x58;
			t.Data = new byte[5];
			t.ResBits = new bool[2];
			return t;
		}

		public static CommandMessage Clone(this CommandMessage t)
		{
			var result = Init(new CommandMessage(), t.Command);
			result.Data[0] = t.Data[0];
			result.Data[1] = t.Data[1];
			result.Data[2] = t.Data[2];
			result.Data[3] = t.Data[3];
			result.Data[4] = t.Data[4];
			result.ResBits[0] = t.ResBits[0];
			result.ResBits[1] = t.ResBits[1];
			return result;
		}

		/// <summary>
		/// Converts command to bytes
		/// </summary>
		/// <param name="cmd"></param>
		/// <returns></returns>
		public static byte[] ToBytes(CommandMessage cmd)
		{
			// Only the start and check bytes keep the high bit. Byte 0 is Command | 0x80, and
			// bytes 1–5 carry the low seven bits of Data. Byte 6 collects Data's high bits (0x10
			// for Data[0] down to 0x01 for Data[4]) and ResBits (0x40, 0x20). Byte 7 is byte 0 XOR
			// 0x7F. Example: Data[2] = 0xC8 becomes 0x48, with 0x04 set in byte 6.
			var result = new byte[8];
			result[6] = 0;
			result[0] = Convert.ToByte(cmd.Command | 0x80);
			for (var i = 0; i < 5; i++)
			{
				result[i + 1] = cmd.Data[i];
				if (result[i + 1] > 0x7F)
				{
					result[6] |= Convert.ToByte(16 >> i);
					result[i + 1] &= 0x7F;
				}
			}
			for (var i = 0; i < 2; i++)
			{
				if (cmd.ResBits[i])
				{
					result[6] |= Convert.ToByte(64 >> i);
				}
			}
			result[7] = Convert.ToByte(result[0] ^ 0x7F);
			return result;
		}

		public static CommandMessage FromBytes(byte[] msg)
		{
			// Only the low seven bits of the start byte become Command, so Command must be 0–127
			// to survive the round trip.
			CommandMessage result = Init(new CommandMessage(), Convert.ToInt32(msg[0] & 0x7F));
			for (var i = 0; i < 5; i++)
			{
				result.Data[i] = msg[i + 1];
				if ((msg[6] & (0x10 >> i)) > 0)
				{
					result.Data[i] |= 0x80;
				}
			}
			for (var i = 0; i < 2; i++)
			{
				result.ResBits[i] = (msg[6] & (0x40 >> i)) > 0;
			}
			return result;
		}
	}
}
