using System.Collections;

/// <summary>
/// Throws InvalidCastException for entries of another type added through inherited ArrayList
/// members.
/// </summary>
[System.Reflection.DefaultMember("Item")]
internal sealed class ItemList : ArrayList
{
	public ItemList() {}
	public de GetAt(int index) 
	{ 
		return (de) base[index];
	}
	public void SetAt(int index, de value) 
	{ 
		base[index] = value;
	}
	public de AppendItem(de value) 
	{ 
		base.Add(value);
		return value;
	}
	public de AppendNew(string value) 
	{ 
		return AppendItem(new de(value));
	}
}
