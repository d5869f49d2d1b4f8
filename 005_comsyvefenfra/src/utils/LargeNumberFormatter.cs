/*
 * Shortens counts with a K suffix. 150000 gives "150K", 12500 gives "12.5K", and values under
 * 10000 stay as plain digits. The wheel variant uses whole thousands from 1000, so 2000 gives
 * "2K".
 */
namespace com.syvefen.fra.utils
{
	class LargeNumberFormatter
	{
		public static string FormatLargeNumber(long largeNumber)
		{
			if (largeNumber >= 100000) {
				return (largeNumber * 1.0f / 1000).ToString("#.#K");
			} else if (largeNumber >= 10000) {
				return (largeNumber * 1.0f / 1000).ToString("#.##K");
			} else {
				return largeNumber.ToString();
			}
		}

		public static string FormatLargeNumberSpinningWheel(long largeNumber)
		{
			if (largeNumber >= 1000) {
				return (largeNumber * 1.0f / 1000).ToString("#K");
			} else {
				return largeNumber.ToString();
			}
		}
	}
}
