/*
 * Typed ArrayList wrapper for Item entries that casts on read and returns each appended Item to
 * the caller.
 */
using System.Collections;

[System.Reflection.DefaultMember("Item")]
internal sealed class ItemList : ArrayList
{
	public ItemList() {}
	public Item GetAt(int index) 
	{ 
		// The cast throws InvalidCastException if a non-Item entry was added through the base
		// class.
		return (Item) base[index];
	}
	public void SetAt(int index, Item value) 
	{ 
		base[index] = value;
	}
	public Item AppendItem(Item value) 
	{ 
		base.Add(value);
		return value;
	}
	public Item AppendNew(string value) 
	{ 
		return AppendItem(new Item(value));
	}
}
