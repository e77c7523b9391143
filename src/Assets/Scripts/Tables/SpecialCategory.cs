/// <summary>
/// Special vehicle category stored as a short; NORME is its only value.
/// </summary>
public enum SpecialCategory : short
{
	NORME = 0,
}
