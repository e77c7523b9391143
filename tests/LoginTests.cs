using Xunit;

public class LoginTests
{
	[Fact]
	public void DefaultPublisherCreatesRoleAndReachesLobby()
	{
		using (TestHost t = new TestHost("Default"))
		{
			t.LoginAs("Tester");
			t.Host.Wait(1);
			string ui = t.Run("show AccountInfo");
			Assert.Contains("Tester", ui);
		}
	}
}
