/// <summary>
/// Holds one string given at construction in a private field.
/// </summary>
internal sealed class Item
{
	private string value;
	public Item(string value)
	{
		this.value = value;
	}
}
