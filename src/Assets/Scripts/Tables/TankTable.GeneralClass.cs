/// <summary>
/// Vehicle class numbers; Tank is a second name for Heavy, both 2.
/// </summary>
public enum VehicleClass
{
	Light = 0,
	Medium = 1,
	Heavy = 2,
	TankDestroyer = 3,
	Tank = Heavy,
}

public partial class TankTable
{
	public enum GeneralClass : short
	{
		All = 100,
	}
}
