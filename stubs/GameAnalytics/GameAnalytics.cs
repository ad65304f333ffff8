// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK), written from the game's calls: the
// game only turns these enum values into strings, so their names are kept exactly. Nothing is sent.
namespace GameAnalyticsSDK
{
	public static class GA_Resource
	{
		public enum GAResourceFlowType
		{
			GAResourceFlowTypeSource,
			GAResourceFlowTypeSink
		}
	}

	public static class GA_Progression
	{
		public enum GAProgressionStatus
		{
			GAProgressionStatusStart,
			GAProgressionStatusComplete,
			GAProgressionStatusFail
		}
	}
}
