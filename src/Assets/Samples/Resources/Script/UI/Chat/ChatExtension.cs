public static class ChatExtension
{
	// chat channels as ChatMessage.mType carries them
	public enum ChatChannel
	{
		World = (int)ChatType.World,
		Speaker = (int)ChatType.Speaker,
		Whisper = (int)ChatType.Whisper,
		Company = (int)ChatType.Company,
		Platoon = (int)ChatType.Platoon,
		System = (int)ChatType.System,
	}
}
