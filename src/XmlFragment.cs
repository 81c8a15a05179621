/*
 * Base fragment that stores a raw XmlElement. FromXml keeps the given element, and ToXml places a
 * deep copy under a new wrapper element.
 */
using System.Xml;
using System.Security.Cryptography;

internal class XmlFragment
{
	private XmlElement element;
	public XmlFragment() {}
	public virtual XmlElement Element()
	{
		return element;
	}
	public virtual void Element(XmlElement  value)
	{
		element = value;
	}
	public virtual bool HasElement()
	{
		bool returnValue = false;
		if (element != null)
		{
			returnValue = true;
		}
		return returnValue;
	}
	public virtual void FromXml(XmlElement element) 
	{ 
		// The reference is stored, not copied, so later edits to the source node show through.
		this.element = element;
	}
	public virtual XmlElement ToXml() 
	{
		XmlDocument d = new XmlDocument();
		XmlElement rv = d.CreateElement(aq.jp(1641262161), aq.jp(1641250816));
		if (element != null) 
		{
			// ImportNode is needed because the stored element belongs to another document; with no
			// element the wrapper stays empty.
			rv.AppendChild(d.ImportNode(element, true));
		}
		return rv;
	}
}
