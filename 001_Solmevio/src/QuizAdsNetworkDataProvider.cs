/*
 * Gives the ad network a fixed player id and language; its JSON methods store and return nothing.
 */
using Solmevio.JSON;

public class QuizAdsNetworkDataProvider : IJsonObject, IOktAdsNetworkDataProvider
{
	public string ToJson()
	{
		return string.Empty;
	}
	
	public void FromJson(string sJson)
	{
	}

	public string PlayerId
	{
		get { return "1111"; }
	}
	
	public string GameLanguage
	{
		get { return "en-US"; }
	}
}
