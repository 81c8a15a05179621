using System.Xml;

internal sealed class bu
{
	private XmlElement pk;
	public bu() {}
	public bool uq()
	{
		bool returnValue = false;
		if (pk != null)
		{
			returnValue = true;
		}
		return returnValue;
	}
	public XmlElement ur()
	{
		return pk;
	}
	public void ln(XmlElement element)
	{
		pk = element;
	}
}
