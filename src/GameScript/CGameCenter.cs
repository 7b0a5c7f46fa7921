// The project's Game Center wrapper. Game Center exists on iOS only: here nobody signs in to it.
public static class CGameCenter
{
	// The signed-in player's id, or empty when there is none.
	public static string GetLocalUser()
	{
		return string.Empty;
	}
}
