/*
 * Shows a passive-skill activation notice with a staff portrait and localized text. Setup destroys
 * the previously set-up notice, and each notice destroys itself after 3 seconds.
 */
using UnityEngine;

public class PassiveActivationNotifyPanel : MonoBehaviour 
{
	public UITexture portrait;
	public UILabel words;

	static PassiveActivationNotifyPanel current = null;

	void OnDestroy()
	{
		// Checked so that an older panel being destroyed does not clear a newer current.
		if(current == this)
		{
			current = null;
		}
	}

	public void Setup(StaffTable.Data staffData, SkillTable.Data skillData)
	{
		if(current != null)
		{
			Destroy(current.gameObject);
			current = null;
		}

		ABM.Bind("ui/battle/passive_activation", staffData.mNameId, portrait);

		words.text = string.Format(Localization2.Get("notify_passive_activation"),
			Localization2.Get(skillData.mNameId));

		current = this;
		Destroy(gameObject, 3f);
	}
}
