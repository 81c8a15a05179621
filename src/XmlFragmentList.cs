/*
 * Typed ArrayList for XmlFragment entries; AppendNew adds a plain base-class fragment, never a
 * subclass, and returns it for further setup.
 */
using System.Collections;

[System.Reflection.DefaultMember("Item")]
internal sealed class XmlFragmentList : ArrayList
{
	public XmlFragmentList() {}
	public XmlFragment GetAt(int index) 
	{ 
		return (XmlFragment) base[index];
	}
	public void SetAt(int index, XmlFragment value) 
	{ 
		base[index] = value;
	}
	public XmlFragment AppendItem(XmlFragment value) 
	{ 
		base.Add(value);
		return value;
	}
	public XmlFragment AppendNew()
	{ 
		return AppendItem(new XmlFragment());
	}
}
