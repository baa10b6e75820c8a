public static class PARA_DATA
{
	// First model slot of cobj_data_obj (party 0-7, enemies from 8).
	public const int _TRS = 0;
	// Unit scale.
	public const float _one = 1f;
}
