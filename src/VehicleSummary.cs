/*
 * Attribute summary panel that starts inactive and is shown or hidden by Toggle, based on
 * hider.hidden. Showing it reactivates the object and moves both hiders. Any UISystem starting,
 * via the UISystemBegin event, hides it again and deactivates it after 0.3 s. Setup fills the
 * attributes including gear and crew.
 */
using UnityEngine;
using Instance;

public class VehicleSummary : MonoBehaviour
{
	public AttributeDisplay attributes;

	public UIHider hider;
	public UIHider battlecrewHider;

	void Awake()
	{
		gameObject.SetActive(false);
		Events.Subscribe<UISystem>(EventEnum.UISystemBegin, OnUISystemBegin);
	}

	protected void TransitionIn()
	{
		Coroutines.Clear(gameObject, false);
		gameObject.SetActive(true);
		hider.Hide(true);
		hider.Show();
		battlecrewHider.Hide(false);
	}

	protected void TransitionOut()
	{
		battlecrewHider.Show();
		hider.Hide(false);
		gameObject.DelayedDeactivate(0.3f);
	}

	void OnUISystemBegin(UISystem system)
	{
		TransitionOut();
	}

	public void Setup(short kind)
	{
		attributes.Setup(kind);
		attributes.ApplyGear();
		attributes.ApplyCrew();
		attributes.Display();
	}

	public void OnClickDetails()
	{
	}

	public void Toggle()
	{
		if (!hider.hidden)
		{
			TransitionOut();
		}
		else
		{
			TransitionIn();
		}
	}
}
