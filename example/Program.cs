using System;
using System.IO;
using Infra.Security.Xades;

/// <summary>
/// Prints the exclusive and inclusive canonical forms of an XML file and the SHA-256 and SHA-1
/// digests of its exclusive canonical form.
/// </summary>
internal static class Program
{
	private static void Main(string[] args)
	{
		string xml = File.ReadAllText(args[0]);
		Console.WriteLine("Exclusive C14N: " + SimpleSignature2.CanonicalizeExclusive(xml));
		Console.WriteLine("Inclusive C14N: " + SimpleSignature3.Canonicalize(xml));
		Console.WriteLine("SHA-256: " + SimpleSignature2.ComputeSha256Digest(xml, true));
		Console.WriteLine("SHA-1: " + SimpleSignature2.ComputeSha1Digest(xml, true));
	}
}
