namespace Solmevio.AdSystem.Config
{
	/// <summary>
	/// What a rewarded ad event gives once its ad was watched to the end.
	/// </summary>
	public class RewardInfo
	{
		public RewardInfo(int iValue)
		{
			Value = iValue;
		}

		/// <summary>
		/// The amount given (the event's reward attribute in AdSystemConfig).
		/// </summary>
		public int Value { get; private set; }
	}
}
