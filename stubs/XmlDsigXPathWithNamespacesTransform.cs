// Stand-in for XmlDsigXPathWithNamespacesTransform of an outside library that no registry here
// serves, written from its callers in SimpleSignature2 and SimpleSignature3: an XPath transform
// whose expression may use every namespace prefix in scope at the XPath element.
using System.Xml;

namespace Security.Cryptography.Xml
{
    public sealed class XmlDsigXPathWithNamespacesTransform : System.Security.Cryptography.Xml.XmlDsigXPathTransform
    {
        /// <summary>
        /// The base transform knows only the xmlns attributes written on the XPath element, so a
        /// copy of it carries every prefix in scope, the nearest declaration winning.
        /// </summary>
        public override void LoadInnerXml(XmlNodeList nodeList)
        {
            XmlElement element = nodeList[0] as XmlElement;
            if (element != null)
            {
                XmlDocument document = new XmlDocument();
                XmlElement copy = (XmlElement) document.AppendChild(document.ImportNode(element, true));
                for (XmlNode scope = element; scope is XmlElement; scope = scope.ParentNode)
                {
                    Declare(copy, scope.Prefix, scope.NamespaceURI);
                    foreach (XmlAttribute attribute in scope.Attributes)
                    {
                        if (attribute.Prefix == "xmlns")
                        {
                            Declare(copy, attribute.LocalName, attribute.Value);
                        }
                        else
                        {
                            Declare(copy, attribute.Prefix, attribute.NamespaceURI);
                        }
                    }
                }
                nodeList = copy.SelectNodes(".");
            }
            base.LoadInnerXml(nodeList);
        }

        private static void Declare(XmlElement element, string prefix, string namespaceUri)
        {
            if (prefix.Length != 0 && prefix != "xml" && !element.HasAttribute("xmlns:" + prefix))
            {
                element.SetAttribute("xmlns:" + prefix, namespaceUri);
            }
        }
    }
}
