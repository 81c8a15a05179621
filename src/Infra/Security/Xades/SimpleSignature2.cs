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
    internal sealed class SimpleSignature2
    {
        public static string Sign(string xml, X509Certificate2 certificate, DateTime signingTime)
        {
            return Sign(xml, certificate, signingTime, null);
        }

        public static string Sign(string xml, X509Certificate2 certificate, DateTime signingTime, string referenceId)
        {
            // Canonicalizing the whole document first gives the XPath step a normalized input, so
            // the selected nodes do not depend on the caller's whitespace or attribute order.
            xml = CanonicalizeExclusive(xml);

            // Only the node set chosen by the XPath is canonicalized and signed. The rest of the
            // input does not reach the document digest.
            xml = CanonicalizeExclusive(SelectNodesWithNamespaces(xml, aq.js(-21789746)));

            string template = XDocument.Parse(aq.js(-21789330), LoadOptions.None).FirstNode.ToString(SaveOptions.DisableFormatting);
            
            if (referenceId == null)
            {
                // Each call without an id gets a fresh GUID, so repeated signatures of the same
                // input differ in this reference.
                referenceId = Guid.NewGuid().ToString(aq.js(-21789832));
            }

            // String.Replace substitutes every occurrence of each placeholder. The document digest
            // is taken from the canonical node set, with canonicalize set to true.
            string filledTemplate = template.Replace(aq.js(-21789182), referenceId)
                             .Replace(aq.js(-21789128), signingTime.ToUniversalTime().ToString(aq.js(-21789139)))
                             .Replace(aq.js(-21789112), certificate.Issuer)
                             .Replace(aq.js(-21789059), HexToDecimal(certificate.SerialNumber))
                             .Replace(aq.js(-21789070), Convert.ToBase64String(new SHA512Managed().ComputeHash(certificate.GetRawCertData())))
                             .Replace(aq.js(-21789081), ComputeSha256Digest(xml, true));

            // Calc signedProperties digest
            XmlReader signedProperties = XDocument.Parse(filledTemplate, LoadOptions.None).XPathSelectElement(aq.js(-21789041)).CreateReader();
            signedProperties.MoveToContent();
            string signedPropertiesXml = signedProperties.ReadOuterXml();
            
            // This digest has to be in place before SignedInfo is read below, because SignedInfo
            // must carry it before it is signed.
            string withPropertiesDigest = filledTemplate.Replace(aq.js(-21789020), ComputeSha256Digest(signedPropertiesXml, true));

            // Calc SignedInfo digest
            XmlReader signedInfo = XDocument.Parse(withPropertiesDigest, LoadOptions.None).XPathSelectElement(aq.js(-21788980)).CreateReader();
            signedInfo.MoveToContent();
            string signedInfoXml = signedInfo.ReadOuterXml();
            
            // The signature value is computed over the SignedInfo text read above. The certificate
            // is substituted afterwards, so it is not part of those bytes. The final parse checks
            // that the result is well-formed XML.
            return XDocument.Parse(withPropertiesDigest.Replace(aq.js(-21788953), ComputeSignatureValue(signedInfoXml, certificate))
                                      .Replace(aq.js(-21789412), Convert.ToBase64String(certificate.GetRawCertData())), LoadOptions.None).FirstNode.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The certificate's private key must be held as RSACryptoServiceProvider, or the cast
        /// throws.
        /// </summary>
        private static string ComputeSignatureValue(string xml, X509Certificate2 certificate)
        {
            xml = ComputeSha256Digest(xml, true);

            
            // "The signature value MUST be computed on the hash of the entire following element with excluded C14N transformation"
            byte[] digest = Convert.FromBase64String(xml);
            
            // Obtain encoded signature
            var formatter = new RSAPKCS1SignatureFormatter(((RSACryptoServiceProvider)certificate.PrivateKey));
            
            // This must name the same algorithm as ComputeSha256Digest, because CreateSignature
            // receives an already computed hash rather than the data.
            formatter.SetHashAlgorithm(aq.js(-21789423));
            
            return Convert.ToBase64String(formatter.CreateSignature(digest));
        }
        
        /// <summary>
        /// Returns the Base64 of the SHA-256 hash of the UTF-8 bytes. With canonicalize set to
        /// false, the text is hashed exactly as given.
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
            using (var input = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                var transform = new XmlDsigExcC14NTransform();

                transform.LoadInput(input);
                var output = transform.GetOutput() as MemoryStream;

                // Canonical XML is UTF-8, so the output bytes are decoded as UTF-8.
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }

        /// <summary>
        ///     Apply Canonnicalization to an XML string.
        /// </summary>
        /// <param name="nodes">Input XmlNodes.</param>
        public static string CanonicalizeExclusive(XmlNodeList nodes)
        {
           
            var transform = new XmlDsigExcC14NTransform();

            transform.LoadInput(nodes);
            var output = transform.GetOutput() as MemoryStream;

            return Encoding.UTF8.GetString(output.ToArray());
        }


        /// <summary>
        /// Returns null when the transform's output is not a node list.
        /// </summary>
        public static XmlNodeList SelectNodesWithNamespaces(string xml, string xpath)
        {
            // Apply XPath transform and get XmlNodeList for nodes


            using (var input = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                // The XPath and its namespace context are loaded into the transform before the
                // input is given to it.
                XmlDsigXPathWithNamespacesTransform transform = CreateXPathWithNamespacesTransform(xpath);
                transform.LoadInput(input);

                // NOTE: Hack to enforce generation of signature on required data:
                //	 - By requesting output object as XmlNodeList, we request a NodeSet object instead of the complete input document
                //		 thereby limiting signature generation on relevant data
                return transform.GetOutput() as XmlNodeList;
            }
        }

        /// <summary>
        /// The input is read when LoadInput is called, so disposing the stream on return does not
        /// affect the returned nodes.
        /// </summary>
        public static XmlNodeList SelectNodes(string xml, string xpath)
        {
            // Apply XPath transform and get XmlNodeList for nodes


            using (var input = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                XmlDsigXPathTransform transform = CreateXPathTransform(xpath);
                transform.LoadInput(input);

                // NOTE: Hack to enforce generation of signature on required data:
                //	 - By requesting output object as XmlNodeList, we request a NodeSet object instead of the complete input document
                //		 thereby limiting signature generation on relevant data
                return transform.GetOutput() as XmlNodeList;
            }
        }

        private static XmlDsigXPathTransform CreateXPathTransform(string xpath)
        {
            var document = new XmlDocument();

            XmlElement element = document.CreateElement(aq.js(-21789436));
            element.InnerText = xpath;

            var transform = new XmlDsigXPathTransform();
            transform.LoadInnerXml(element.SelectNodes(aq.js(-21789384)));

            return transform;
        }

        private static XmlDsigXPathWithNamespacesTransform CreateXPathWithNamespacesTransform(string xpath)
        {
            var document = new XmlDocument();
            
            // The XPath element is given a parent in a document before loading, so that it sits in
            // a document context when the transform reads it.
            XmlElement root = document.CreateElement(aq.js(-21789392), aq.js(-21789401), aq.js(-21789353));
            XmlElement element = document.CreateElement(aq.js(-21789392), aq.js(-21789436), aq.js(-21789353));
            element.InnerText = xpath;

            root.AppendChild(element);
            document.AppendChild(root);

            XmlDsigXPathWithNamespacesTransform transform = new XmlDsigXPathWithNamespacesTransform();
            transform.LoadInnerXml(element.SelectNodes(aq.js(-21789384)));

            return transform;
        }

        /// <summary>
        /// Converts the hex serial number to a decimal string one hex digit at a time. Digits are
        /// kept least significant first. For example, "1F" gives [1], then 1*16+15=31, which
        /// becomes [1,3] and is reversed to "31". Empty input returns "0", and a non-hex character
        /// throws FormatException.
        /// </summary>
        private static string HexToDecimal(string hex)
        {
            var digits = new List<int> { 0 };

            foreach (char c in hex)
            {
                int carry = Convert.ToInt32(c.ToString(), 16);
                for (int i = 0; i < digits.Count; i++)
                {
                    int s = (digits[i] * 16) + carry;
                    digits[i] = s % 10;
                    carry = s / 10;
                }

                // Any carry left after the last stored digit adds new high-order digits, one per
                // decimal place.
                for (; carry > 0; carry /= 10)
                {
                    digits.Add(carry % 10);
                }
            }

            // Digits are reversed so that the most significant digit comes first; 48 is the code
            // of '0'.
            return new string(digits.Select(digit => (char)(48 + digit)).Reverse().ToArray());
        }
    }
}
