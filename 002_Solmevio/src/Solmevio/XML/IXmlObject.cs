/*
 * Round-trips an object through XML, as XDocument or text, in both directions.
 */
using System.Xml.Linq;

namespace Solmevio.XML {
    public interface IXmlObject {

        void FromXml (XDocument pDocument);

        void FromXml (string sDocument);

        string ToXmlText ();

        XDocument ToXmlDocument ();
    }
}
