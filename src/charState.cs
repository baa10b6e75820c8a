public static class charState
{
	// Named by 93.cs's using directives only; no member is used.
	public enum hakostate
	{
	}

	public enum warpstate
	{
	}
}
