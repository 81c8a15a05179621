/*
 * xUnit tests fixing how the fragment classes and typed lists behave: when each reports an
 * element, what ToXml builds, which calls throw, and how lists append entries.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using Xunit;

public class FragmentTests
{
	private static XmlElement Element(string xml)
	{
		XmlDocument d = new XmlDocument();
		// Parsing inside a wrapper root gives an element with a parent and an owner document, as
		// real input has.
		d.LoadXml("<p>" + xml + "</p>");
		return (XmlElement) d.DocumentElement.FirstChild;
	}

	[Fact]
	public void XmlFragmentWrapsACopyOfItsElement()
	{
		XmlElement q = Element("<q a=\"1\"><s/></q>");
		XmlFragment f = new XmlFragment();
		Assert.False(f.HasElement());

		f.FromXml(q);
		Assert.True(f.HasElement());
		XmlElement rv = f.ToXml();
		Assert.Equal(q.OuterXml, rv.FirstChild.OuterXml);
		// The result lives in a new document while the source stays in place, so FromXml copies
		// the node rather than moving it.
		Assert.NotSame(q.OwnerDocument, rv.OwnerDocument);
		Assert.Same(q, q.OwnerDocument.DocumentElement.FirstChild);

		f.Element(null);
		Assert.False(f.HasElement());
		Assert.False(f.ToXml().HasChildNodes);
	}

	[Fact]
	public void TextFragmentHoldsTextAndNoElement()
	{
		TextFragment t = new TextFragment();
		Assert.False(t.HasElement());
		t.SetText("");
		Assert.False(t.HasElement());
		t.SetText("abc");
		Assert.True(t.HasElement());
		Assert.Equal("abc", t.ToXml().InnerText);

		// Setting an element throws, and so does FromXml with null, yet FromXml with an element
		// leaves the text unchanged.
		Assert.Throws<CryptographicException>(() => t.Element(Element("<q/>")));
		Assert.Throws<ArgumentNullException>(() => t.FromXml(null));
		t.FromXml(Element("<q/>"));
		Assert.Equal("abc", t.GetText());
	}

	[Fact]
	public void ObjectFragmentPutsItsInnerElementBeforeTheText()
	{
		ObjectFragment o = new ObjectFragment();
		Assert.False(o.HasElement());
		Assert.False(o.ToXml().FirstChild.HasChildNodes);

		XmlElement q = Element("<q a=\"1\"/>");
		InnerElement inner = new InnerElement();
		inner.FromXml(q);
		o.SetInner(inner);
		Assert.True(o.HasElement());
		o.SetTextValue("id");
		XmlNode value = o.ToXml().FirstChild;
		// The copied inner element comes first, then the text.
		Assert.Equal(2, value.ChildNodes.Count);
		Assert.Equal(q.OuterXml, value.FirstChild.OuterXml);
		Assert.NotSame(q, value.FirstChild);
		Assert.Equal("id", value.LastChild.InnerText);

		o.SetInner(null);
		// Clearing the inner element keeps the text, so content is still reported.
		Assert.True(o.HasElement());
		Assert.Equal(1, o.ToXml().FirstChild.ChildNodes.Count);
		o.SetTextValue(null);
		Assert.False(o.HasElement());
	}

	[Fact]
	public void ListsAppendNewEntriesAndRejectOtherTypes()
	{
		XmlFragmentList fragments = new XmlFragmentList();
		XmlFragment f = fragments.AppendNew();
		Assert.Same(f, fragments.GetAt(0));
		Assert.False(f.HasElement());

		ItemList items = new ItemList();
		Item e = items.AppendNew("v");
		Assert.Same(e, items.GetAt(0));
		items.Add("other");
		// Add takes any object, so the string entry fails only when GetAt reads it back.
		Assert.Throws<InvalidCastException>(() => items.GetAt(1));
	}
}
