internal sealed class de
{
	private string pm;
	public de(string value)
	{
		pm = value;
	}
}
