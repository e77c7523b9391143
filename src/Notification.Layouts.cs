public partial class Notification
{
	public static class Type
	{
		public const int NormalOk = 1;
		public const int NormalOkCancel = 2;
	}

	/// <summary>
	/// Buttons, Style and Options each alias NormalOkCancel, so all three pick the same two-button
	/// layout.
	/// </summary>
	public static class Buttons
	{
		public const int OKCancel = Type.NormalOkCancel;
	}

	public static class Style
	{
		public const int OkCancel = Type.NormalOkCancel;
	}

	public static class Options
	{
		public const int YesNo = Type.NormalOkCancel;
	}
}

public static class NotificationType
{
	/// <summary>
	/// Errors use the single OK layout.
	/// </summary>
	public const int Error = Notification.Type.NormalOk;
}
