/*
 * Produces a signed XML string by filling placeholders in a signature template parsed from a
 * constant. Sign selects part of the input with an XPath-with-namespaces transform, canonicalizes
 * it inclusively and hashes it, then writes that digest into the template along with certificate
 * details and the signing time. The SignedProperties and SignedInfo elements are then read back
 * out of the filled text and hashed in turn, and each digest feeds the next step. The RSA
 * signature over the SignedInfo digest and the base64 certificate are inserted last, and
 * HexToDecimal supplies the certificate serial in decimal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

using Security.Cryptography.Xml;


namespace Infra.Security.Xades
{
    /// <summary>
    ///     Signs XML documents using a signature template and an X.509 certificate.
    /// </summary>
    internal sealed class SimpleSignature3
    {
      

        /// <summary>
        /// Delegates with a null referenceId, so the four-argument overload generates a GUID-based
        /// id.
        /// </summary>
        public static string Sign(string xml, X509Certificate2 certificate, DateTime signingTime)
        {
            return Sign(xml, certificate, signingTime, null);
        }

        public static string Sign(string xml, X509Certificate2 certificate, DateTime signingTime, string referenceId)
        {
            // The transform yields only the selected node set, which is canonicalized inclusively
            // here; the digest below therefore hashes this text as it is (canonicalize false)
            // instead of canonicalizing it a second time.
            xml = Canonicalize(SelectNodesWithNamespaces(xml, aq.js(-21789746)));

            // Parsing and reserializing with DisableFormatting turns the template's first node
            // into one unformatted string, so the text that is replaced and reparsed below carries
            // no added whitespace.
            string template = XDocument.Parse(aq.js(-21788242), LoadOptions.None).FirstNode.ToString(SaveOptions.DisableFormatting);
            
            if (referenceId == null)
            {
                // A fresh GUID string is created on each call that passes no id.
                referenceId = Guid.NewGuid().ToString(aq.js(-21789832));
            }

            // String.Replace replaces every occurrence of each placeholder. The time is converted
            // to UTC first, and ToUniversalTime treats a DateTime of Unspecified kind as local.
            // The serial goes in as decimal, and the certificate hash is SHA-512 of the raw
            // certificate bytes.
            string filledTemplate = template.Replace(aq.js(-21789182), referenceId)
                             .Replace(aq.js(-21789128), signingTime.ToUniversalTime().ToString(aq.js(-21789139)))
                             .Replace(aq.js(-21789112), certificate.Issuer)
                             .Replace(aq.js(-21789059), HexToDecimal(certificate.SerialNumber))
                             .Replace(aq.js(-21789070), Convert.ToBase64String(new SHA512Managed().ComputeHash(certificate.GetRawCertData())))
                             .Replace(aq.js(-21789081), ComputeSha256Digest(xml, false));

            // Calc signedProperties digest
            XmlReader signedProperties = XDocument.Parse(filledTemplate, LoadOptions.None).XPathSelectElement(aq.js(-21789041)).CreateReader();
            // MoveToContent positions the reader on the element, so ReadOuterXml returns its full
            // markup.
            signedProperties.MoveToContent();
            string signedPropertiesXml = signedProperties.ReadOuterXml();
            
            // This digest is taken from text whose placeholders are already filled, so it has to
            // follow the replacements above; CanonicalizeExclusive is applied before hashing.
            string withPropertiesDigest = filledTemplate.Replace(aq.js(-21789020), ComputeSha256Digest(signedPropertiesXml, true));

            // Calc SignedInfo digest
            XmlReader signedInfo = XDocument.Parse(withPropertiesDigest, LoadOptions.None).XPathSelectElement(aq.js(-21788980)).CreateReader();
            // SignedInfo is read from the text that already holds the properties digest, so the
            // signature below is computed over SignedInfo as it stands after that replacement.
            signedInfo.MoveToContent();
            string signedInfoXml = signedInfo.ReadOuterXml();
            
            // The SignedInfo text was taken before this step. The final parse and reserialize
            // returns the first node without formatting.
            return XDocument.Parse(withPropertiesDigest.Replace(aq.js(-21788953), ComputeSignatureValue(signedInfoXml, certificate))
                                      .Replace(aq.js(-21789412), Convert.ToBase64String(certificate.GetRawCertData())), LoadOptions.None).FirstNode.ToString(SaveOptions.DisableFormatting);
        }

        private static string ComputeSignatureValue(string xml, X509Certificate2 certificate)
        {
            // The SignedInfo text is canonicalized exclusively and hashed with SHA-256. The base64
            // result is then decoded back to raw bytes, because the formatter signs a precomputed
            // hash rather than text.
            xml = ComputeSha256Digest(xml, true);

            
            // "The signature value MUST be computed on the hash of the entire following element with excluded C14N transformation"
            byte[] digest = Convert.FromBase64String(xml);
            
            // Obtain encoded signature
            var formatter = new RSAPKCS1SignatureFormatter(((RSACryptoServiceProvider)certificate.PrivateKey));
            
            // The cast above throws if the private key is not an RSACryptoServiceProvider. The
            // name set here is the algorithm identifier that PKCS#1 v1.5 encodes alongside the
            // digest.
            formatter.SetHashAlgorithm(aq.js(-21789423));
            
            return Convert.ToBase64String(formatter.CreateSignature(digest));
        }
        
        /// <summary>
        /// Hashes the UTF-8 bytes of the string, optionally after exclusive C14N. A 32-byte SHA-256
        /// hash gives a 44-character base64 string.
        /// </summary>
        public static string ComputeSha256Digest(string xml, bool canonicalize)
        {
            // Apply exclusive transform if required
            if (canonicalize)
            {
                xml = CanonicalizeExclusive(xml);
            }

            // Create SHA256 hash based on ref URL data          

            Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml));
            var sha256 = new SHA256Managed();

            return Convert.ToBase64String(sha256.ComputeHash(stream));

        }


        /// <summary>
        /// Same steps as ComputeSha256Digest with SHA-1, whose 20-byte hash gives 28 base64
        /// characters.
        /// </summary>
        public static string ComputeSha1Digest(string xml, bool canonicalize)
        {
            // Apply exclusive transform if required
            if (canonicalize)
            {
                xml = CanonicalizeExclusive(xml);
            }

            // Create SHA1 hash based on ref URL data          

            Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml));
            var sha1 = new SHA1Managed();

            return Convert.ToBase64String(sha1.ComputeHash(stream));

        }

        /// <summary>
        ///     Apply Exclusive XML Canonnicalization to an XML string.
        /// </summary>
        /// <param name="xml">An XML string.</param>
        public static string CanonicalizeExclusive(string xml)
        {
            // Canonical XML is UTF-8, so the text is encoded as UTF-8 going in and decoded as
            // UTF-8 coming out.
            using (var input = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                var transform = new XmlDsigExcC14NTransform();

                // The default transform excludes comments, so comment nodes are dropped from the
                // output.
                transform.LoadInput(input);
                var output = transform.GetOutput() as MemoryStream;

                return Encoding.UTF8.GetString(output.ToArray());
            }
        }

        /// <summary>
        ///     Apply Exclusive XML Canonnicalization to XML nodes.
        /// </summary>
        /// <param name="nodes">Input XmlNodes.</param>
        public static string CanonicalizeExclusive(XmlNodeList nodes)
        {
           
            var transform = new XmlDsigExcC14NTransform();

            // Only the nodes in the list are serialized, so the output covers the selected subset
            // rather than the whole document.
            transform.LoadInput(nodes);
            var output = transform.GetOutput() as MemoryStream;

            return Encoding.UTF8.GetString(output.ToArray());
        }


        public static string Canonicalize(XmlNodeList nodes)
        {
            // Inclusive C14N without comments. Unlike the exclusive form, it carries in-scope
            // ancestor namespace declarations into the output for the node set.
            var transform = new XmlDsigC14NTransform();

            transform.LoadInput(nodes);
            var output = transform.GetOutput() as MemoryStream;

            return Encoding.UTF8.GetString(output.ToArray());
        }

        public static string Canonicalize(string xml)
        {
            using (var input = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                var transform = new XmlDsigC14NTransform();

                transform.LoadInput(input);
                var output = transform.GetOutput() as MemoryStream;

                return Encoding.UTF8.GetString(output.ToArray());
            }
        }

        public static XmlNodeList SelectNodesWithNamespaces(string xml, string xpath)
        {
            // Apply XPath transform and get XmlNodeList for nodes


            using (var input = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                XmlDsigXPathWithNamespacesTransform transform = CreateXPathWithNamespacesTransform(xpath);
                // If GetOutput does not return an XmlNodeList, the as cast yields null.
                transform.LoadInput(input);

                // NOTE: Hack to enforce generation of signature on required data:
                //	 - By requesting output object as XmlNodeList, we request a NodeSet object instead of the complete input document
                //		 thereby limiting signature generation on relevant data
                return transform.GetOutput() as XmlNodeList;
            }
        }
        
        private static XmlDsigXPathWithNamespacesTransform CreateXPathWithNamespacesTransform(string xpath)
        {
            var document = new XmlDocument();
            
            // Both elements share one prefix and namespace URI. Appending them to a document gives
            // the XPath element a parent and document context before its nodes are loaded into the
            // transform.
            XmlElement root = document.CreateElement(aq.js(-21789392), aq.js(-21789401), aq.js(-21789353));
            XmlElement element = document.CreateElement(aq.js(-21789392), aq.js(-21789436), aq.js(-21789353));
            element.InnerText = xpath;

            root.AppendChild(element);
            document.AppendChild(root);

            XmlDsigXPathWithNamespacesTransform transform = new XmlDsigXPathWithNamespacesTransform();
            transform.LoadInnerXml(element.SelectNodes(aq.js(-21789384)));

            return transform;
        }

        private static string HexToDecimal(string hex)
        {
            // Holds the decimal value least-significant digit first, starting at zero, so an empty
            // input returns "0".
            var digits = new List<int> { 0 };

            foreach (char c in hex)
            {
                // Each hex digit multiplies the running value by 16 and adds that digit. A non-hex
                // character makes Convert.ToInt32 throw FormatException.
                int carry = Convert.ToInt32(c.ToString(), 16);
                for (int i = 0; i < digits.Count; i++)
                {
                    int s = (digits[i] * 16) + carry;
                    digits[i] = s % 10;
                    carry = s / 10;
                }

                // Any leftover carry becomes new higher digits. For "1F", '1' gives [1]; then 'F'
                // gives s = 1*16+15 = 31, so the digit is 1 and carry 3 is appended, giving [1,3].
                for (; carry > 0; carry /= 10)
                {
                    digits.Add(carry % 10);
                }
            }

            // 48 is the character code of '0'. Reversing puts the most significant digit first, so
            // [1,3] becomes "31".
            return new string(digits.Select(digit => (char)(48 + digit)).Reverse().ToArray());
        }
    }
}
