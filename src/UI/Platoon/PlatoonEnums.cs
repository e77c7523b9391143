/// <summary>
/// Platoon error codes that alias ErrorCode values, and one invitation response number.
/// </summary>
public enum PlatoonErrorCode : short
{
	DisbandedOrNotExist = (short)ErrorCode.PlatoonNotExist,
	Full = (short)ErrorCode.PlatoonFull,
}

public enum PlatoonInvitationResponses : short
{
	ResponseInBusy = 2,
}
