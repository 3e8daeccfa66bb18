/*
 * Clamps a double into 0..65535 before converting, so out-of-range input saturates at a bound
 * instead of overflowing.
 */
using System;

namespace GardeRio.TrackController.Driver.Utils
{
	/// <summary>
	/// Расширение методов экземпляров и статических типов для USHORT
	/// </summary>
	public static class UshortHelper
	{
		/// <summary>
		/// Преобразование double в USHORT
		/// </summary>
		public static ushort ToUshort(this double value)
		{
			if (value < 0)
			{
				return 0;
			}
			if (value > 65535)
			{
				return 65535;
			}
			// Convert.ToUInt16 rounds to the nearest integer with halves going to even, so 2.5
			// gives 2 and 3.5 gives 4.
			return Convert.ToUInt16(value);
		}
	}
}
