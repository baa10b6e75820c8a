// Stands in for the phone's sign-in and achievement service that the game's driver reaches
// through its gpg_* calls. Nobody is signed in and a sign-in is refused, so no achievement is
// reported or shown anywhere; the game keeps its own achievement record itself.
public static class SignInService
{
	public static bool signed_in { get; private set; }
	public static int sign_in_req { get; private set; }

	public static bool is_signed_in()
	{
		return signed_in;
	}

	// Returns whether the sign-in went through: it is refused.
	public static bool sign_in()
	{
		sign_in_req++;
		signed_in = false;
		return signed_in;
	}

	public static void sign_out()
	{
		signed_in = false;
	}

	// Returns whether the board was shown: only to a signed-in player.
	public static bool achievement_show()
	{
		return signed_in;
	}

	// Returns whether the achievement was reported: only for a signed-in player.
	public static bool achievement_set(string id, float percent)
	{
		return signed_in;
	}
}
