using System.Xml;
using System.Security.Cryptography;

internal class XmlFragment
{
	private XmlElement pa;
	public XmlFragment() {}
	public virtual XmlElement Element()
	{
		return pa;
	}
	public virtual void Element(XmlElement  value)
	{
		pa = value;
	}
	public virtual bool HasElement()
	{
		bool returnValue = false;
		if (pa != null)
		{
			returnValue = true;
		}
		return returnValue;
	}
	public virtual void FromXml(XmlElement element) 
	{ 
		pa = element;
	}
	/// <summary>
	/// Always returns a fresh wrapper in its own document; the held element is deep-copied by
	/// ImportNode, leaving the original untouched.
	/// </summary>
	public virtual XmlElement ToXml() 
	{
		XmlDocument d = new XmlDocument();
		XmlElement rv = d.CreateElement(aq.jp(1641262161), aq.jp(1641250816));
		if (pa != null) 
		{
			rv.AppendChild(d.ImportNode(pa, true));
		}
		return rv;
	}
}
