/*
 * Checks the company icon picker on the create page. With no company, level 10 and 2500 gold, the
 * test opens the picker, picks an avatar, confirms, and creates a company, then reads the icon the
 * server stored.
 */
using UnityEngine;
using Xunit;

public class PlaceholderTests
{
	// The create page's icon picker (six avatars the prefab holds): the chosen icon shows and goes with the creation.
	[Fact]
	public void CompanyIconPickedInTheAvatarPanelIsTheOneCreated()
	{
		using (TestHost t = new TestHost("Default", s => { s.passive.loginRedeemedToday = s.passive.checkInRedeemedToday = true; s.company = null; s.account.level = 10; s.account.gold = 2500; }))
		{
			t.LoginAs("Tester");
			t.Run("call LobbyFlow.OnButtonCompany");
			t.Until(() => Object.FindObjectOfType<CompanyEntrance>() != null);
			t.Run("call CompanyEntrance.OnChangeIconClick");
			t.Host.Wait(0.5f);
			// The picker builds its avatar items about half a second after opening, hence the wait
			// before counting six.
			Assert.Equal(6, Object.FindObjectsOfType<CompanyAvatarItem>().Length);
			// Clicking item #3 yields sprite 4 in the entrance dump and icon 4 on the server, so
			// the item index and icon number differ by one.
			t.Run("call CompanyAvatarItem#3.OnClick");
			t.Run("call CompanyAvatar.OnSelectClick");
			Assert.Contains("companyAvata: sprite 4", t.Run("show CompanyEntrance"));
			// Confirming the choice closes the picker panel.
			Assert.Null(Object.FindObjectOfType<CompanyAvatar>());
			t.Run("type CompanyEntrance.inputName Tigers");
			t.Run("type CompanyEntrance.inputProunce Fast");
			t.Run("call CompanyEntrance.OnBtnCreateClick");
			t.Until(() => t.Host.Server.State.company != null);
			Assert.Equal(4, t.Host.Server.State.company.icon);
		}
	}
}
