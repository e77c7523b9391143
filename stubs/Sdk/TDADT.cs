// Stand-in for the TalkingData ad tracking SDK (TDADT): records nothing.
namespace TDADT
{
	public static class TDAdTrackingWrapper
	{
		public static void OnPay(string account, string orderId, int amount, string currencyType, string payType) { }
	}
}
