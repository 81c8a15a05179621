// Stand-in for class aq, which would decode the strings that this code hides (element names,
// namespaces, XPaths, formats and signature templates). Those strings stay hidden: nothing is
// decoded here, and each call returns a placeholder made of its own name and key, so that the
// code compiles and runs as far as such placeholders let it.
internal static class aq
{
	public static string js(int id)
	{
		return "js" + id;
	}
	public static string jp(int id)
	{
		return "jp" + id;
	}
}
