/*
 * Command number plus data and flag arrays, which Init allocates.
 */
namespace GardeRio.TrackController.Driver
{
	public struct CommandMessage
	{
		public int Command;
		public byte[] Data;
		public bool[] ResBits;
	}
}
