/*
 * Wraps a single text value. FromXml copies the inner text of the first matching child node, and
 * ToXml emits it inside a new wrapper element. It stores no raw element, so Element() returns null
 * and setting one throws.
 */
using System;
using System.Xml;
using System.Security.Cryptography;

internal sealed class TextFragment : XmlFragment
{
	private string text;
	public TextFragment() {}
	public string GetText()
	{
		return text;
	}
	public void SetText(string  value)
	{
		text = value;
	}
	public override XmlElement Element()
	{
		return null;
	}
	public override void Element(XmlElement  value)
	{
		throw new CryptographicException(aq.jp(1641262558));
	}
	public override bool HasElement()
	{
		bool returnValue = false;
		// Null and empty both count as absent.
		if (text != null && text != System.String.Empty)
		{
			returnValue = true;
		}
		return returnValue;
	}
	public override void FromXml(XmlElement element) 
	{ 
		if (element == null) 
		{
			throw new ArgumentNullException(aq.jp(1641250879));
		}
		XmlNamespaceManager nsMgr = new XmlNamespaceManager(element.OwnerDocument.NameTable);
		nsMgr.AddNamespace(aq.jp(1641250830), aq.jp(1641250816));
		XmlNodeList nl = element.SelectNodes(aq.jp(1641262111), nsMgr);
		// Only the first match is read; any further matches are ignored, and with none the text stays.
		if (nl.Count != 0)
		{
			text = nl.Item(0).InnerText;
		}
	}
	public override XmlElement ToXml() 
	{
		XmlDocument d = new XmlDocument();
		XmlElement rv = d.CreateElement(aq.jp(1641262161), aq.jp(1641250816));
		XmlElement temp = d.CreateElement(aq.jp(1641262470), aq.jp(1641250816));
		// The child element is written even when text is null or empty, so ToXml always emits it.
		temp.InnerText = text;
		rv.AppendChild(d.ImportNode(temp, true));
		return rv;
	}
}
