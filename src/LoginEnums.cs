/// <summary>
/// Server availability states, and a login result that reuses the AccountBanned error code's value.
/// </summary>
public enum ServerStatus
{
	off = 0,
	good = 1,
	busy = 2,
	full = 3,
	stopRegister = 4,
}

public enum LoginResult : short
{
	Banned = (short)ErrorCode.AccountBanned,
}
