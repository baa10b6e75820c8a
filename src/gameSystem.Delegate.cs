public partial class gameSystem
{
	/// <summary>
	/// Delegate type for a method that returns nothing and takes one GameLib argument.
	/// </summary>
	public delegate void Delegate(GameLib app);
}
