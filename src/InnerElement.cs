/*
 * Keeps one XmlElement reference, stored by FromXml without copying; HasElement reports whether it
 * is non-null, and Element returns it.
 */
using System.Xml;

internal sealed class InnerElement
{
	private XmlElement element;
	public InnerElement() {}
	public bool HasElement()
	{
		bool returnValue = false;
		if (element != null)
		{
			returnValue = true;
		}
		return returnValue;
	}
	public XmlElement Element()
	{
		return element;
	}
	public void FromXml(XmlElement value)
	{
		element = value;
	}
}
