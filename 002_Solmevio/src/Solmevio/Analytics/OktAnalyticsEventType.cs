namespace Solmevio.Analytics
{
	/// <summary>
	/// The kinds of analytics event: Business (money and currency spent or earned), Design (the
	/// player's actions and flows), Progression (missions started and finished).
	/// </summary>
	public enum OktAnalyticsEventType
	{
		Business,
		Design,
		Progression
	}
}
