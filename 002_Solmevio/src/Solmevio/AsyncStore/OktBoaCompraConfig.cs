using System.Xml.Linq;

namespace Solmevio.AsyncStore
{
	/// <summary>
	/// The settings of the virtual store orders (BoaCompraConfig settings file:
	/// &lt;BoaCompraConfig&gt;&lt;GameID&gt;30&lt;/GameID&gt;&lt;/BoaCompraConfig&gt;).
	/// </summary>
	public class OktBoaCompraConfig
	{
		public int GameID { get; private set; }

		public void FromXml(XDocument pDocument)
		{
			GameID = (int)pDocument.Root.Element("GameID");
		}
	}
}
