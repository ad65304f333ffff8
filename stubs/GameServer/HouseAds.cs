// Stand-in for the studio's house-ad server (part of GameServer.Server): GET /availableads/<GameId>/<zone>/<event> is
// answered from the settings folder's HouseAds.xml (a file of this server only: the game never downloads it), and
// /images/<file> serves a picture of the settings folder. In the settings files it serves, "{GameServer}" stands for
// this server's own address, so the device's house-ad ServiceURL and image addresses point here.
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace GameServer
{
	public partial class Server
	{
		#region Constants
		public const string ADDRESS_TAG = "{GameServer}";
		#endregion

		#region HTTP
		/// <summary>A settings file as the device gets it: text files with ADDRESS_TAG replaced by BaseUrl.</summary>
		private byte[] SettingsFileBody(string sFile)
		{
			return sFile.EndsWith(".bytes") ? File.ReadAllBytes(sFile) : Encoding.UTF8.GetBytes(File.ReadAllText(sFile).Replace(ADDRESS_TAG, BaseUrl));
		}

		/// <summary>
		/// An image of the settings folder, or the first Ad of HouseAds.xml whose zone and event match (an absent
		/// attribute matches any) as {"passed":true,"result":{resource, link, text, adPurpose, extra}}; the extra holds
		/// the reward gift (item_type, item_name, quantity), if any. No ad answers {"passed":false}.
		/// </summary>
		private byte[] HouseAdsBody(string sPath, ref int iStatus, ref string sType)
		{
			string[] vParts = sPath.Split('/');
			if (vParts[1] == "images")
			{
				string sImage = Path.Combine(m_sSettingsFolder, Path.GetFileName(sPath));
				sType = "image/png";
				iStatus = sImage.EndsWith(".png") && File.Exists(sImage) ? 200 : 404;
				return iStatus == 200 ? File.ReadAllBytes(sImage) : new byte[0];
			}
			JsonObject pAnswer = new JsonObject { ["passed"] = false };
			string sFile = Path.Combine(m_sSettingsFolder, "HouseAds.xml");
			if (vParts.Length == 5 && File.Exists(sFile))
			{
				foreach (XElement pAd in XDocument.Parse(Encoding.UTF8.GetString(SettingsFileBody(sFile))).Root.Elements("Ad"))
				{
					if (((string)pAd.Attribute("zone") ?? vParts[3]) == vParts[3] && ((string)pAd.Attribute("event") ?? vParts[4]) == vParts[4])
					{
						JsonObject pExtra = new JsonObject();
						foreach (string sKey in new[] { "item_type", "item_name", "quantity" })
						{
							if (pAd.Attribute(sKey) != null)
							{
								pExtra[sKey] = (string)pAd.Attribute(sKey);
							}
						}
						pAnswer["passed"] = true;
						pAnswer["result"] = new JsonObject
						{
							["resource"] = (string)pAd.Attribute("resource"), ["link"] = (string)pAd.Attribute("link") ?? string.Empty,
							["text"] = (string)pAd.Attribute("text"), ["adPurpose"] = (string)pAd.Attribute("adPurpose"),
							["extra"] = pExtra.Count > 0 ? pExtra : null
						};
						break;
					}
				}
			}
			return Encoding.UTF8.GetBytes(pAnswer.ToJsonString(JSON_OPTIONS));
		}
		#endregion
	}
}
