/// <summary>
/// The player data a house-ad network sends with each ad request, as JSON.
/// </summary>
public interface IOktAdsNetworkDataProvider
{
	string ToJson();
}
