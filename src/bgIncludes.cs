public static class bgIncludes
{
	// Named by 93.cs's using directive only; no member is used.
	public enum bgstate
	{
	}
}
