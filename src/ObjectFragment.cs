/*
 * Holds an optional InnerElement and an optional text value, reads both from child nodes of a
 * given element, and writes them back inside a newly built wrapper element. Unlike the base class
 * it keeps no raw element: Element() returns null and setting one throws. HasElement therefore
 * reports content only from the text or the inner part.
 */
using System;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

internal sealed class ObjectFragment : XmlFragment
{
	private InnerElement inner;
	private string textValue;
	public ObjectFragment() 
	{
		inner = new InnerElement();
	}
	public InnerElement GetInner()
	{
		return inner;
	}
	public void SetInner(InnerElement  value)
	{
		inner = value;
	}
	public string GetTextValue()
	{
		return textValue;
	}
	public void SetTextValue(string  value)
	{
		textValue = value;
	}
	public override XmlElement Element()
	{
		return null;
	}
	public override void Element(XmlElement  value)
	{
		throw new CryptographicException(aq.jp(1641262490));
	}
	public override bool HasElement()
	{
		bool returnValue = false;
		// Either part alone is enough; a null or empty text with no inner content gives false.
		if (!string.IsNullOrEmpty(textValue))
		{
			returnValue = true;
		}
		if (inner != null && inner.HasElement())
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
		XmlNodeList nl = element.SelectNodes(aq.jp(1641262427), nsMgr);
		// Only the first match is parsed; with no match the existing inner part is kept, not
		// cleared.
		if (nl.Count != 0)
		{
			// A fresh InnerElement replaces the old one before parsing, so earlier inner state is
			// not merged.
			inner = new InnerElement();
			inner.FromXml((XmlElement) nl.Item(0));
		}
		nl = element.SelectNodes(aq.jp(1641262390), nsMgr);
		if (nl.Count != 0)
		{
			textValue = nl.Item(0).InnerText;
		}
	}
	public override XmlElement ToXml() 
	{
		XmlDocument d = new XmlDocument();
		XmlElement rv = d.CreateElement(aq.jp(1641262161), aq.jp(1641250816));
		XmlElement aEncapsulatedOCSPValue = d.CreateElement(aq.jp(1641261806), aq.jp(1641250816));
		// The container element is created and appended even when both parts are empty.
		if (inner != null && inner.HasElement())
		{
			aEncapsulatedOCSPValue.AppendChild(d.ImportNode(inner.Element(), true));
		}
		// Null and empty text both skip the child element.
		if (!string.IsNullOrEmpty(textValue))
		{
			XmlElement OCSPIdentifier = d.CreateElement(aq.jp(1641261819), aq.jp(1641250816));
			OCSPIdentifier.InnerText = textValue;
			aEncapsulatedOCSPValue.AppendChild(OCSPIdentifier);
		}
		rv.AppendChild(d.ImportNode(aEncapsulatedOCSPValue, true));
		return rv;
	}
}
