/*
 * Checks that the digest helpers hash canonical text, and that exclusive canonicalization moves
 * namespace declarations to where they are used while inclusive keeps all in scope, for strings
 * and node lists.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Infra.Security.Xades;
using Xunit;

public class SimpleSignatureTests
{
	/// <summary>
	/// Prefix b is declared but used by no element, and the single quotes and double space
	/// disappear in every canonical form.
	/// </summary>
	private const string Xml = "<r xmlns:a=\"urn:a\" xmlns:b=\"urn:b\"><a:x  c='1'/><y>t</y></r>";

	[Fact]
	public void DigestsHashTheCanonicalText()
	{
		byte[] canonical = Encoding.UTF8.GetBytes("<r><a:x xmlns:a=\"urn:a\" c=\"1\"></a:x><y>t</y></r>");
		byte[] raw = Encoding.UTF8.GetBytes(Xml);

		Assert.Equal(Convert.ToBase64String(new SHA256Managed().ComputeHash(canonical)), SimpleSignature2.ComputeSha256Digest(Xml, true));
		Assert.Equal(Convert.ToBase64String(new SHA1Managed().ComputeHash(canonical)), SimpleSignature2.ComputeSha1Digest(Xml, true));
		// When the flag is true, the raw bytes are not what gets hashed.
		Assert.NotEqual(Convert.ToBase64String(new SHA256Managed().ComputeHash(raw)), SimpleSignature2.ComputeSha256Digest(Xml, true));
		Assert.NotEqual(Convert.ToBase64String(new SHA1Managed().ComputeHash(raw)), SimpleSignature2.ComputeSha1Digest(Xml, true));
		// Without canonicalization the text is hashed as given, as SimpleSignature3 signs it.
		Assert.Equal(Convert.ToBase64String(new SHA256Managed().ComputeHash(raw)), SimpleSignature3.ComputeSha256Digest(Xml, false));
	}

	[Fact]
	public void ExclusiveMovesNamespacesInclusiveKeepsThem()
	{
		Assert.Equal("<r><a:x xmlns:a=\"urn:a\" c=\"1\"></a:x><y>t</y></r>", SimpleSignature2.CanonicalizeExclusive(Xml));
		Assert.Equal("<r xmlns:a=\"urn:a\" xmlns:b=\"urn:b\"><a:x c=\"1\"></a:x><y>t</y></r>", SimpleSignature3.Canonicalize(Xml));

		XmlDocument d = new XmlDocument();
		d.LoadXml(Xml);
		XmlNamespaceManager nsMgr = new XmlNamespaceManager(d.NameTable);
		nsMgr.AddNamespace("a", "urn:a");
		XmlNodeList nodes = d.SelectNodes("//a:x", nsMgr);
		// Only nodes in the list are output, so a:x appears without c; exclusive keeps just a,
		// while inclusive adds the b declaration from the root.
		Assert.Equal("<a:x xmlns:a=\"urn:a\"></a:x>", SimpleSignature2.CanonicalizeExclusive(nodes));
		Assert.Equal("<a:x xmlns:a=\"urn:a\" xmlns:b=\"urn:b\"></a:x>", SimpleSignature3.Canonicalize(nodes));

		Assert.Throws<XmlException>(() => SimpleSignature2.CanonicalizeExclusive("<r>"));
	}
}
