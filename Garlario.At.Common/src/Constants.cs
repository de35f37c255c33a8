namespace Garlario.At.Common
{
	/// <summary>
	/// Message priorities; a priority is passed as the time-out argument of a posted message.
	/// </summary>
	public static class NOTIFY
	{
		public const int VERY_LOW_PRIORITY = 0;
	}

	/// <summary>
	/// Indexes into the configuration array of a NanoQuant key: the sample, marker 1, marker 2.
	/// </summary>
	public static class NqConfigIndex
	{
		public const int Cnfg1 = 0;
		public const int Cnfg2 = 1;
		public const int Cnfg3 = 2;
	}
}
