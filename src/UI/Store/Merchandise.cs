/// <summary>
/// Store section and sale codes; FreecaID reuses FreecaType's card values.
/// </summary>
public enum Merchandise
{
	Featured = 0,
	Slot = 1,
	Chest = 2,
	Ticket = 3,
	Diamond = 4,
}

public enum SaleID
{
	FirstCharge = 0,
}

public enum FreecaID : short
{
	WEEK = (short)FreecaType.WeekCard,
	MONTH = (short)FreecaType.MonthCard,
}
