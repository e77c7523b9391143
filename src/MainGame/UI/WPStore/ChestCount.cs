// index into Defines.WPChestPrice: one chest or a batch of five
public enum ChestCount
{
	Once,
	Five,
}
