/*
 * Runs a crew management screen as a small state machine. Button handlers and subscribed events
 * change currentState and selectedCrewItem, then call UpdateUIState. UpdateUIState turns panels on
 * or off for that state and ends with SetCrewInfo, which fills the name, level, augmentation
 * labels and skill slots. In the level-up and evolve states the code gathers the selected material
 * crews from CrewItemsForUpgrade.CrewMemberList, checks counts and gold, and sends a request
 * through ServerUtils. The CrewFusioned and CrewEvolved events then replace the selected crew and
 * play a timed coroutine that refreshes the UI partway through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Crew = Instance.Crew;

/// <summary>
/// The panel is loaded as an additive scene by Show and unloads that scene in OnDestroy.
/// </summary>
public class CrewPanel : UISystem
{
	/// <summary>
	/// UpdateUIState has no case for StateNone, so that value leaves the UI as it is.
	/// </summary>
	public enum states
	{
		StateNone,
		StateInBattle,
		StateTeamList,
		StateUpToTeam,
		StateLevelUp,
		StateEvolve
	}

	public CrewListManager CrewInTeamRoot;
	public CrewItemsRoot CrewItemsRoot;
	public CrewTipMembers CrewTipMemberRoot;

	public UISprite InBattleBtnSprite;
	public UISprite ListBtnSprite;

	// Skill Tips
	public CrewSkillTip CrewSkillTipRoot;
	public CrewSkill crewSkill1;
	public CrewSkill crewSkill2;
	public UILabel ExchangeBtnLabel;

	public UILabel CrewNameLabel;
	public UILabel CrewLevelLabel;
	public UILabel[] AbilitysTexts;

	public Crew selectedCrewItem;

	public GameObject TabRoot;
	public UILabel NoticeRoot;
	public GameObject UpToTeamBtn;
	/// <summary>
	/// 0 means the in-battle tab and 1 means the list tab. OnButtonInBattle and OnButtonList set
	/// it, and OnButtonReturn reads it to pick the tab state to go back to.
	/// </summary>
	private int SavedTabIndex = 0;
	public CrewItemsForUpgrade crewItemsForUpgrade;
	public CrewExpRoot crewExpRoot;
	public CrewEvolveRoot crewEvolveRoot;
	public GameObject EvolveBtn;
	public GameObject UpgradeBtn;

	public UITexture CrewTexture;
	public TweenScale crewTextureTweenScale;

	public GameObject CrewPanelRoot;
	public CrewRecruitPanel crewRecruitPanel;

	public TweenPosition crewBtnsTween;

	public UISprite ExchangeBtnSprite;

	public GameObject CrewRecruitBtn;

	public GameObject AbilityEffectRoot;

	public UILabel UpdateCostLabel;
	public GameObject UpdateCostBtnText;
	public UILabel EvolveCostLabel;
	public GameObject EvolveCostBtnText;
	/// <summary>
	/// This class only reads it. SetCrewInfo uses it for the level-up gain preview, and
	/// PlayUpgradeEffect compares it against the crew's level.
	/// </summary>
	public int toLevel;
	 
	// play effect;
	public GameObject CrewSwitchEffect;

	public GameObject CrewEvolveEffect;

	public GameObject crewRecruitNoticeSprite;

	public Transform CrewSkillsRoot;
	/// <summary>
	/// The crew shown last time. Its mID is compared with the current selection to decide whether
	/// the switch and rating effects play again.
	/// </summary>
	private Crew lastCrewForEffect;

	private states currentState = states.StateInBattle;
	/// <summary>
	/// The team slot that replace and set-in-battle operations write into. It starts at -1 and is
	/// updated by OnShowCrewList, OnSelectCrew and UpdateRecruitBtn.
	/// </summary>
	private int lastSelectedIndex = -1;

	/// <summary>
	/// Slides the button group along x, with -151 as shown and 400 as hidden. The tween restarts
	/// only when the current x differs from the target, so calling this again in the same state
	/// does not replay the slide.
	/// </summary>
	private void TweenCrewBtns(bool bShow)
	{
		if (bShow) {
			CrewRecruitBtn.SetActive (true);
			Vector3 currentValue = crewBtnsTween.transform.localPosition;
			if (currentValue.x != -151f) {
				this.crewBtnsTween.from = new Vector3 (400.0f, -82.3f, 0.0f);
				this.crewBtnsTween.to = new Vector3 (-151f, -82.3f, 0.0f);

				this.crewBtnsTween.ResetToBeginning ();
				this.crewBtnsTween.PlayForward ();
			}
		} else {
			CrewRecruitBtn.SetActive (false);
			Vector3 currentValue = crewBtnsTween.transform.localPosition;
			if (currentValue.x != 400f) {
				this.crewBtnsTween.from = new Vector3 (-151f, -82.3f, 0.0f);
				this.crewBtnsTween.to = new Vector3 (400.0f, -82.3f, 0.0f);

				this.crewBtnsTween.ResetToBeginning ();
				this.crewBtnsTween.PlayForward ();
			}
		}
	}

	/// <summary>
	/// Each case switches the panels for its state and then calls SetCrewInfo, which needs
	/// currentState to be set first because it branches on it.
	/// </summary>
	private void UpdateUIState()
	{
		switch (currentState) {
		case states.StateInBattle:
			// Disable Ui Elements
			crewEvolveRoot.gameObject.SetActive(false);
			// The exchange button reads differently on the two tabs, and OnButtonExChange does
			// different work for each.
			ExchangeBtnLabel.text = Localization2.GetBold ("loadout_replace");
			TweenCrewBtns (true);
			TabRoot.SetActive (true);
			NoticeRoot.text = string.Empty;
			UpToTeamBtn.SetActive(false);
			InBattleBtnSprite.spriteName = "crew_pageSelected";
			ListBtnSprite.spriteName = "crew_InBattleBtnBg";
			CrewItemsRoot.gameObject.SetActive (false);
			crewItemsForUpgrade.gameObject.SetActive(false);
			crewExpRoot.gameObject.SetActive(false);
			EvolveBtn.SetActive(false); 
			UpgradeBtn.SetActive(false);
			CrewInTeamRoot.Show ();
			SetCrewInfo();
			break;
		case states.StateTeamList:
			// Enable Ui Elements
			crewEvolveRoot.gameObject.SetActive(false);
			// Leaving the member tip open while the list is rebuilt would leave the exchange
			// button's sprite showing the selected look, so both are reset together.
			if(CrewTipMemberRoot.gameObject.activeSelf)
			{
				ExchangeBtnSprite.spriteName = "crew_Btn";
				CrewTipMemberRoot.gameObject.SetActive(false);
			}
			ExchangeBtnLabel.text = Localization2.GetBold ("crew_inbattle");
			crewExpRoot.gameObject.SetActive(false);
			TweenCrewBtns (true);
			TabRoot.SetActive (true);
			NoticeRoot.text = string.Empty;
			UpToTeamBtn.SetActive(false);
			CrewInTeamRoot.gameObject.SetActive (false);
			crewItemsForUpgrade.gameObject.SetActive(false);
			// The list opens with the current selection, which OnButtonList may already have
			// cleared to null.
			CrewItemsRoot.Show (CrewItemType.ForBattle, this.selectedCrewItem);
			EvolveBtn.SetActive(false); 
			UpgradeBtn.SetActive(false);
			SetCrewInfo();
			InBattleBtnSprite.spriteName = "crew_InBattleBtnBg";
			ListBtnSprite.spriteName = "crew_pageSelected";
			break;
		// Replace mode hides the tabs and slides the buttons out, so only the replace confirm
		// button and the notice remain for acting on the selection.
		case states.StateUpToTeam:
			// Show Up to Team Elements
			crewEvolveRoot.gameObject.SetActive(false);
			TweenCrewBtns (false);
			TabRoot.SetActive (false);
			NoticeRoot.text = Localization2.GetBold("crew_noticeselectcrew");
			UpToTeamBtn.SetActive(true);
			crewExpRoot.gameObject.SetActive(false);
			// Add Crew list;
			CrewItemsRoot.Show (CrewItemType.ForReplace, this.selectedCrewItem);
			crewItemsForUpgrade.gameObject.SetActive(false);
			EvolveBtn.SetActive(false); 
			UpgradeBtn.SetActive(false);
			SetCrewInfo();
			CrewInTeamRoot.gameObject.SetActive (false);
			break;
		case states.StateLevelUp:
			crewEvolveRoot.gameObject.SetActive(false);
			TweenCrewBtns (false);
			TabRoot.SetActive (false);
			NoticeRoot.text = Localization2.GetBold("crew_noticeselectmaterial");
			UpToTeamBtn.SetActive(false);
			CrewItemsRoot.gameObject.SetActive (false);
			// The first mNumAugmentations ability labels are handed to the upgrade list. Indexing
			// AbilitysTexts this way requires the array to hold at least that many labels.
			List<UILabel> labels = new List<UILabel>();
			for(int i = 0; i < selectedCrewItem.data.mNumAugmentations; i++)
			{
				labels.Add(AbilitysTexts[i]);
			}
			crewItemsForUpgrade.Show(this, CrewTexture.gameObject, labels, states.StateLevelUp, selectedCrewItem.data.mRating);
			crewExpRoot.Show(selectedCrewItem, this, UpdateCostLabel, UpdateCostBtnText);
			EvolveBtn.SetActive(false); 
			UpgradeBtn.SetActive(true);
			SetCrewInfo();
			CrewInTeamRoot.gameObject.SetActive(false);
			break;
		case states.StateEvolve:
		{
				TweenCrewBtns (false);
				TabRoot.SetActive (false);
				NoticeRoot.text = Localization2.GetBold("crew_noticeselectmaterial");
				UpToTeamBtn.SetActive(false);
				EvolveBtn.SetActive(true);
				UpgradeBtn.SetActive(false);
				CrewItemsRoot.gameObject.SetActive (false);
				List<UILabel> labels1 = new List<UILabel>();
				for(int i = 0; i < selectedCrewItem.data.mNumAugmentations; i++)
				{
					labels1.Add(AbilitysTexts[i]);
				}
				crewItemsForUpgrade.Show(this, CrewTexture.gameObject, labels1, states.StateEvolve, selectedCrewItem.data.mRating);
				crewEvolveRoot.Show(selectedCrewItem);
				// The cost table is indexed by rating minus one. For example, rating 3 reads
				// CrewEvoloveCosts[2], and a rating past the end of the table shows an empty
				// label.
				if(selectedCrewItem.data.mRating - 1 < Defines.CrewEvoloveCosts.Length)
				{
					this.EvolveCostLabel.text = Defines.CrewEvoloveCosts[selectedCrewItem.data.mRating-1].ToString();
				}
				else
				{
					this.EvolveCostLabel.text = string.Empty;
				}
				// At rating 5 the cost label is hidden and the button text is centred at zero. For
				// other ratings the text sits 20 units lower to make room for the cost.
				if(selectedCrewItem.data.mRating == 5)
				{
					EvolveCostLabel.gameObject.SetActive(false);
					EvolveCostBtnText.transform.localPosition = Vector3.zero;
				}
				else
				{
					EvolveCostLabel.gameObject.SetActive(true);
					EvolveCostBtnText.transform.localPosition = new Vector3(0, -20, 0);
				}
				crewExpRoot.gameObject.SetActive(false);
				SetCrewInfo();
				CrewInTeamRoot.gameObject.SetActive (false);
				break;
		}
		}
	}

	/// <summary>
	/// Picks a crew and fills the labels in one of four ways. The list and replace states use
	/// selectedCrewItem, the level-up state uses selectedCrewItem plus a toLevel preview, and a
	/// selected team slot takes its crew from CrewInTeamRoot. With no slot selected, the labels are
	/// cleared.
	/// </summary>
	private void SetCrewInfo()
	{
		// If nothing is selected, the first crew in the inventory is used. If the inventory is
		// empty, nothing in this branch is updated.
		if (currentState == states.StateUpToTeam || currentState == states.StateTeamList) {
			List<Crew> crewList = LocalInventory.GetListOf<Crew> ();
			if (crewList.Count > 0) {
				if (selectedCrewItem == null) {
					selectedCrewItem = crewList [0];
				}
				CrewNameLabel.text = GameUtility.GetCrewName (selectedCrewItem.data.mKind, true);
				CrewLevelLabel.text = "LV." + selectedCrewItem.mLevel;
				for (int i =0; i < AbilitysTexts.Length; i++){
					AbilitysTexts[i].gameObject.SetActive(false);
				}
				for (int i = 0; i < selectedCrewItem.data.mNumAugmentations; i++) {
					AbilitysTexts [i].gameObject.SetActive (true);
					// The value is base + (level - 1) * delta, taken as an absolute value and
					// shown as a percent with one decimal. For example, base 0.05, delta 0.01 and
					// level 6 give 0.10, shown as "10.0%".
					AbilitysTexts [i].text = "[b][i][9B9A98FF]" + GameUtility.AugmentTypeToString (selectedCrewItem.data.mAugmentations [i].mType) + 
						"+" +
						Math.Abs(selectedCrewItem.data.mAugmentations [i].mBaseData + (selectedCrewItem.mLevel-1) * selectedCrewItem.data.mAugmentations [i].mDeltaData).ToString("0.0%");
				}
				// Effects and the squash tween run only the first time or when the crew's mID
				// changes, so refreshing the same crew does not replay them.
				if (lastCrewForEffect == null || selectedCrewItem == null || lastCrewForEffect.mID != selectedCrewItem.mID) {
					this.PlayChangeCrewEffect();
					// Squashes the texture to half width. CrewTextureTweenFinished then plays it
					// back to full scale.
					this.crewTextureTweenScale.from = Vector3.one;
					this.crewTextureTweenScale.to = new Vector3(0.5f, 1.0f, 1.0f);
					this.crewTextureTweenScale.ResetToBeginning();
					this.crewTextureTweenScale.PlayForward();
					this.PlayCrewEffect();
				}
				this.lastCrewForEffect = selectedCrewItem;
				// Show Skill By Group;
				List<CrewSetTable.Data> skills = CrewSetTable.GetDataByCrewGroup(selectedCrewItem.data.mGroup);
				// The switch has no default case, so a group with more than two entries leaves
				// both skill slots as they were.
				switch(skills.Count){
				case 0:
					this.crewSkill1.SetSkill(null, true);
					this.crewSkill2.SetSkill(null, true);
					break;
				case 1:
					// The second argument is true when the crew's rating is below
					// MinCrewSetActiveRating.
					this.crewSkill1.SetSkill(skills[0], selectedCrewItem.data.mRating < Defines.MinCrewSetActiveRating);
					this.crewSkill2.SetSkill(null, true);
					break;
				case 2:
					this.crewSkill1.SetSkill(skills[0], selectedCrewItem.data.mRating < Defines.MinCrewSetActiveRating);
					this.crewSkill2.SetSkill(skills[1], selectedCrewItem.data.mRating < Defines.MinCrewSetActiveRating);
					break;
				}
				// The skill row sits lower on the list tab than in replace mode.
				if(this.currentState == states.StateTeamList)
				{
					// Display in Battle Root
					this.CrewSkillsRoot.localPosition = new Vector3(0, -584.0f, 0);
				}
				else
				{
					this.CrewSkillsRoot.localPosition = new Vector3(0, -500.0f, 0);
				}
			} 

		} else if (currentState == states.StateLevelUp) {
			// This branch reads selectedCrewItem without a null check. OnButtonUpgrade only enters
			// this state when a crew is selected.
			CrewNameLabel.text = GameUtility.GetCrewName (selectedCrewItem.data.mKind, true);
			CrewLevelLabel.text = "LV." + selectedCrewItem.mLevel;
			if (lastCrewForEffect == null || selectedCrewItem == null || lastCrewForEffect.mID != selectedCrewItem.mID) {
				this.PlayChangeCrewEffect();
				this.crewTextureTweenScale.from = Vector3.one;
				this.crewTextureTweenScale.to = new Vector3(0.5f, 1.0f, 1.0f);
				this.crewTextureTweenScale.ResetToBeginning();
				this.crewTextureTweenScale.PlayForward();
				this.PlayCrewEffect();
			}
			this.lastCrewForEffect = selectedCrewItem;
			for (int i =0; i < AbilitysTexts.Length; i++){
				AbilitysTexts[i].gameObject.SetActive(false);
			}
			for (int i = 0; i < selectedCrewItem.data.mNumAugmentations; i++) {
				AbilitysTexts [i].gameObject.SetActive (true);
				AbilitysTexts [i].text = "[b][i][9B9A98FF]" + GameUtility.AugmentTypeToString (selectedCrewItem.data.mAugmentations [i].mType) + 
					"+" +
					Math.Abs(selectedCrewItem.data.mAugmentations [i].mBaseData + (selectedCrewItem.mLevel-1) * selectedCrewItem.data.mAugmentations [i].mDeltaData).ToString("0.0%");
				// The preview gain is delta * (toLevel - level). For example, delta 0.01, level 6
				// and toLevel 9 append "<+3.0%>".
				if(toLevel != selectedCrewItem.mLevel)
				{
					AbilitysTexts[i].text += "[15E569FF]<+" + 
						Math.Abs(selectedCrewItem.data.mAugmentations [i].mDeltaData * (toLevel - selectedCrewItem.mLevel)).ToString("0.0%") +
						">";
				}
			}
			// The skill slots are hidden while levelling up, so only augmentations are shown.
			crewSkill1.gameObject.SetActive(false);
			crewSkill2.gameObject.SetActive(false);
		}
		else if (this.CrewInTeamRoot.InTeamSelectedIndex != -1)
		{
			// In the in-battle and evolve states, the crew in the selected team slot replaces
			// selectedCrewItem.
			selectedCrewItem = this.CrewInTeamRoot.memberList[this.CrewInTeamRoot.InTeamSelectedIndex].selfData;
			CrewNameLabel.text = GameUtility.GetCrewName (selectedCrewItem.data.mKind, true);
			CrewLevelLabel.text = "LV." + selectedCrewItem.mLevel;
			if (lastCrewForEffect == null || selectedCrewItem == null || lastCrewForEffect.mID != selectedCrewItem.mID) {
				this.PlayChangeCrewEffect();
				this.crewTextureTweenScale.from = Vector3.one;
				this.crewTextureTweenScale.to = new Vector3(0.5f, 1.0f, 1.0f);
				this.crewTextureTweenScale.ResetToBeginning();
				this.crewTextureTweenScale.PlayForward();
				this.PlayCrewEffect();
			}
			this.lastCrewForEffect = selectedCrewItem;

			for (int i =0; i < AbilitysTexts.Length; i++){
				AbilitysTexts[i].gameObject.SetActive(false);
			}
			// The evolve preview adds the gain from the evolved form to each augmentation line and
			// hides the skill slots.
			if(currentState == states.StateEvolve)
			{
				crewSkill1.gameObject.SetActive(false);
				crewSkill2.gameObject.SetActive(false);
				for (int i = 0; i < selectedCrewItem.data.mNumAugmentations; i++) {
					AbilitysTexts [i].gameObject.SetActive (true);
					AbilitysTexts [i].text = "[b][i][9B9A98FF]" + GameUtility.AugmentTypeToString (selectedCrewItem.data.mAugmentations [i].mType) + 
						"+" +
							Math.Abs(selectedCrewItem.data.mAugmentations [i].mBaseData + (selectedCrewItem.mLevel-1) * selectedCrewItem.data.mAugmentations [i].mDeltaData).ToString("0.0%");
					// The gain is the evolved form's base minus the current levelled value. For
					// example, a current value of 0.10 and a target base of 0.15 append "<+5.0%>".
					// The lookup repeats for each augmentation, and a null result adds no suffix.
					CrewTable.Data data = CrewTable.Get (selectedCrewItem.data.mEvolveTo);
					if (data != null)
					{
						AbilitysTexts [i].text += "[15E569FF]<+" + 
							Math.Abs(data.mAugmentations [i].mBaseData - (selectedCrewItem.data.mAugmentations [i].mBaseData + (selectedCrewItem.mLevel-1) * selectedCrewItem.data.mAugmentations [i].mDeltaData)).ToString("0.0%") +
							">";	
					}
				}
			}
			else
			{
			
				for (int i = 0; i < selectedCrewItem.data.mNumAugmentations; i++) {
					AbilitysTexts [i].gameObject.SetActive (true);
					AbilitysTexts [i].text = "[b][i][9B9A98FF]" + GameUtility.AugmentTypeToString (selectedCrewItem.data.mAugmentations [i].mType) + 
						"+" +
						Math.Abs(selectedCrewItem.data.mAugmentations [i].mBaseData + (selectedCrewItem.mLevel-1) * selectedCrewItem.data.mAugmentations [i].mDeltaData).ToString("0.0%");
				}
				// Show Skill By Group;
				List<CrewSetTable.Data> skills = CrewSetTable.GetDataByCrewGroup(selectedCrewItem.data.mGroup);
				switch(skills.Count){
				case 0:
					this.crewSkill1.SetSkill(null, true);
					this.crewSkill2.SetSkill(null, true);
					break;
				case 1:
					this.crewSkill1.SetSkill(skills[0], selectedCrewItem.data.mRating < Defines.MinCrewSetActiveRating);
					this.crewSkill2.SetSkill(null, true);
					break;
				case 2:
					this.crewSkill1.SetSkill(skills[0], selectedCrewItem.data.mRating < Defines.MinCrewSetActiveRating);
					this.crewSkill2.SetSkill(skills[1], selectedCrewItem.data.mRating < Defines.MinCrewSetActiveRating);
					break;
				}
			}
		} else {
			// With no team slot selected, everything is cleared so no stale crew stays on screen.
			crewSkill1.gameObject.SetActive(false);
			crewSkill2.gameObject.SetActive(false);
			for (int i =0; i < AbilitysTexts.Length; i++){
				AbilitysTexts[i].gameObject.SetActive(false);
			}
			CrewNameLabel.text = string.Empty;
			CrewLevelLabel.text = string.Empty;
		}
	}

	/// <summary>
	/// Plays only when a previous crew exists and its mID differs, so the first crew displayed gets
	/// no switch effect. Any earlier instance is destroyed before a new one spawns. It is placed at
	/// the texture's world position converted into this panel's local space.
	/// </summary>
	private void PlayChangeCrewEffect()
	{
		if (lastCrewForEffect != null && lastCrewForEffect.mID != selectedCrewItem.mID) {
			if(this.CrewSwitchEffect != null)
			{
				GameObject.DestroyImmediate(CrewSwitchEffect);
				this.CrewSwitchEffect = null;
			}
			CrewSwitchEffect = UIEffect.Play("crew_effect", true, true);	
			CrewSwitchEffect.transform.localPosition = this.gameObject.transform.InverseTransformPoint(CrewTexture.transform.position);
			CrewSwitchEffect.SetActive(true);
		}
	}

	/// <summary>
	/// Any existing rating effect is destroyed every time. A new one spawns only for ratings above
	/// 1, and its name uses rating + 2; for example, rating 3 plays "crew_evolve_5".
	/// </summary>
	private void PlayCrewEffect()
	{
		if (CrewEvolveEffect != null) {
			GameObject.DestroyImmediate (CrewEvolveEffect);
			this.CrewEvolveEffect = null;
		}
		if (selectedCrewItem.data.mRating > 1) {
			CrewEvolveEffect = UIEffect.Play ("crew_evolve_" + (selectedCrewItem.data.mRating + 2), true, true);
			CrewEvolveEffect.transform.localPosition = this.gameObject.transform.InverseTransformPoint (CrewTexture.transform.position);
			CrewEvolveEffect.SetActive (true);
		}
	}

	/// <summary>
	/// Hooks up the events raised by list items, team slots and server results. The state starts as
	/// in-battle.
	/// </summary>
	private void Awake()
	{
		Events.Subscribe<int>(EventEnum.ShowCrewList, OnShowCrewList);
		Events.Subscribe<Crew>(EventEnum.ShowCrewListItem, OnShowCrewListItem);
		Events.Subscribe<int>(EventEnum.CrewSetInBattle, CrewSetInBattle);
		Events.Subscribe<Crew, bool>(EventEnum.CrewSelectForEat, OnSelectEatCrew);
		Events.Subscribe<Crew>(EventEnum.SelectCrew, OnSelectCrew);
		Events.Subscribe<Crew>(EventEnum.CrewEvolved, OnCrewEvolved);
		Events.Subscribe<Crew>(EventEnum.CrewFusioned, OnCrewFusioned);
		currentState = CrewPanel.states.StateInBattle;
	}

	/// <summary>
	/// Both the selection and the team slot's copy are replaced so that SetCrewInfo, which rereads
	/// the slot, shows the evolved data. The animation plays only if the panel is still in the
	/// evolve state.
	/// </summary>
	private void OnCrewEvolved(Crew crew)
	{
		selectedCrewItem = crew;
		if(CrewInTeamRoot.InTeamSelectedIndex != -1)
		{
			this.CrewInTeamRoot.memberList[this.CrewInTeamRoot.InTeamSelectedIndex].selfData = crew;
		}
		// Play Animation;
		if(this.currentState == states.StateEvolve)
		{
			this.ShowEvolveAnimation();
		}
	}

	/// <summary>
	/// Clears coroutines still running on the upgrade list's object before queuing the evolve
	/// sequence on this panel, so the two sequences don't overlap.
	/// </summary>
	private void ShowEvolveAnimation()
	{
		if(Coroutines.Busy(this.crewItemsForUpgrade.gameObject))
		{
			Coroutines.Clear(this.crewItemsForUpgrade.gameObject, false);
		}
		Coroutines.Append(this.gameObject, this.PlayEvolveEffect(), "PlayEvolveEffect", 0);
	}	
	// fusion
	private void ShowFusionAnimation()
	{
		if(Coroutines.Busy(this.crewItemsForUpgrade.gameObject))
		{
			Coroutines.Clear(this.crewItemsForUpgrade.gameObject, false);
		}
		Coroutines.Append(this.gameObject, this.PlayUpgradeEffect(), "PlayUpgradeEffect", 0);
	}
	
	/// <summary>
	/// There are four half-second steps before the UI refresh, so the labels change just before the
	/// final 0.8-second effect, for about 2.8 seconds in total.
	/// </summary>
	IEnumerable PlayEvolveEffect()
	{
		this.crewItemsForUpgrade.PlayChangeEffect(this);
		yield return CoroutineUtils.Wait(.5f);
		this.crewItemsForUpgrade.PlayEffect1();
		yield return CoroutineUtils.Wait(.5f);
		this.crewItemsForUpgrade.PlayEffect2();
		yield return CoroutineUtils.Wait(.5f);
		this.crewItemsForUpgrade.PlayEffect3();
		yield return CoroutineUtils.Wait(.5f);
		this.UpdateUIState ();
		this.crewItemsForUpgrade.PlayEffect4();
		yield return CoroutineUtils.Wait(.8f);
		this.crewItemsForUpgrade.EndPlayEffect4();
		yield return null;
	}
	
	IEnumerable PlayUpgradeEffect()
	{
		this.crewItemsForUpgrade.PlayEffect1();
		yield return CoroutineUtils.Wait(.5f);
		this.crewItemsForUpgrade.PlayEffect2();
		yield return CoroutineUtils.Wait(.5f);
		this.crewItemsForUpgrade.PlayEffect3();
		yield return CoroutineUtils.Wait(.5f);
		// By this point selectedCrewItem is the fused crew from OnCrewFusioned. The fourth effect
		// plays only when toLevel is above that crew's level; otherwise the UI just refreshes.
		if(this.toLevel > this.selectedCrewItem.mLevel)
		{
			this.UpdateUIState ();
			this.crewItemsForUpgrade.PlayEffect4();
			yield return CoroutineUtils.Wait(.8f);
			this.crewItemsForUpgrade.EndPlayEffect4();	
		
		}
		else
		{
			this.UpdateUIState ();
		}
		yield return null;
	}

	/// <summary>
	/// Mirrors OnCrewEvolved but runs the upgrade sequence, and only in the level-up state.
	/// </summary>
	private void OnCrewFusioned(Crew crew)
	{
		selectedCrewItem = crew;
		if(this.CrewInTeamRoot.InTeamSelectedIndex != -1)
		{
			this.CrewInTeamRoot.memberList[this.CrewInTeamRoot.InTeamSelectedIndex].selfData = crew;
		}
		// Play Animation;
		if(this.currentState == states.StateLevelUp)
		{
			this.ShowFusionAnimation();
		}
	}

	/// <summary>
	/// Records the battle slot whose stored id matches the crew. If several match, the last one
	/// wins; if none match, lastSelectedIndex keeps its old value.
	/// </summary>
	private void OnSelectCrew(Crew crew)
	{
		for(int i = 0; i < LocalAccount.Data.mBattleCrews.Length; i++)
		{
			if(crew.mID == LocalAccount.Data.mBattleCrews[i])
			{
				this.lastSelectedIndex = i;
			}
		}
		this.CrewInTeamRoot.OnSelectCrew(crew);
		UpdateUIState ();
	}
	
	/// <summary>
	/// Toggles a material crew. In level-up it stops new picks once the reachable level would be
	/// the maximum. In evolve it limits the count and requires the same rating and a target at
	/// maximum level.
	/// </summary>
	private void OnSelectEatCrew(Crew crew, bool selected)
	{
		if(this.currentState == states.StateLevelUp)
		{
			// The sum is taken over the active, selected entries before
			// crewItemsForUpgrade.OnSelectEatCrew runs below.
			long exp = 0;
			// caculate total exp when change;
			for(int i = 0; i < CrewItemsForUpgrade.CrewMemberList.Count; i++)
			{
				if(CrewItemsForUpgrade.CrewMemberList[i].gameObject.activeSelf && CrewItemsForUpgrade.CrewMemberList[i].bSelected)
				{
					CrewFusionTable.Data d = CrewFusionTable.GetCost(CrewItemsForUpgrade.CrewMemberList[i].selfCrew.mLevel, CrewItemsForUpgrade.CrewMemberList[i].selfCrew.data.mRating);
					exp += d.mMaterialExperience;
				}
			}
			int upToLevel = CrewFusionTable.GetUpToLevel(this.selectedCrewItem, this.selectedCrewItem.mExperience + exp);
			if(selected)
			{
				// A reachable level whose upgrade experience is zero counts as the cap, so the new
				// pick is refused without feedback. Deselecting is always applied.
				if(CrewFusionTable.GetCost((Int16)upToLevel ,this.selectedCrewItem.data.mRating).mUpgradeExperience != 0)
				{
					crewItemsForUpgrade.OnSelectEatCrew(crew, selected);
					crewExpRoot.Show(this.selectedCrewItem, this, UpdateCostLabel, UpdateCostBtnText);
				}
			}
			else
			{
				crewItemsForUpgrade.OnSelectEatCrew(crew, selected);
				crewExpRoot.Show(this.selectedCrewItem, this, UpdateCostLabel, UpdateCostBtnText);
			}
			this.SetCrewInfo();
		}
		else if(this.currentState == states.StateEvolve)
		{
			// The number of materials needed for evolving, indexed by rating minus one.
			int count = Defines.NumCrewEvolveMaterials[this.selectedCrewItem.data.mRating-1];
			if(selected)
			{
				int sel = 0;
				// check total count;
				for(int i = 0; i < CrewItemsForUpgrade.CrewMemberList.Count; i++)
				{
					if(CrewItemsForUpgrade.CrewMemberList[i].gameObject.activeSelf && CrewItemsForUpgrade.CrewMemberList[i].bSelected)
					{
						sel ++;
					}
				}
				// Once the required count is selected, further picks are ignored; deselecting
				// skips this check.
				if(sel >= count)
				{
					return;
				}
			}
			// The rating and max-level checks run after the count check, for both selecting and
			// deselecting.
			if(this.selectedCrewItem.data.mRating != crew.data.mRating)
			{
				Popup.Show(Localization2.Get("crew_needsameratingmaterial"));
				return ;
			}
			
			if(this.selectedCrewItem.mLevel != Defines.MaxCrewLevel)
			{
				Popup.Show(Localization2.Get("crew_needmaxlevel"));
				return ;
			}
			crewItemsForUpgrade.OnSelectEatCrew(crew, selected);
			crewEvolveRoot.Show(this.selectedCrewItem);
			this.SetCrewInfo();
		}
	}
	
	/// <summary>
	/// Scans every slot for the same group. A different crew of that group blocks the move with a
	/// popup, while the same crew in another slot is removed from it first. If the removed slot was
	/// the selected one, the selection moves to lastSelectedIndex before the crew is placed at
	/// index and synced.
	/// </summary>
	private void CrewSetInBattle(int index)
	{
		for (int i = 0; i < LocalPlayer.crew.Length; i++) {
			if(LocalPlayer.crew[i] != null && LocalPlayer.crew[i].data.mGroup == this.selectedCrewItem.data.mGroup)
			{			
				if(LocalPlayer.crew[i].mID != this.selectedCrewItem.mID){
					Popup.Show(Localization2.Get("crew_groupconflict"));
					return;
				}
				else
				{
					LocalPlayer.SetCrew((CrewPosition)i, null);
					if(CrewInTeamRoot.InTeamSelectedIndex == i)
					{
						CrewInTeamRoot.InTeamSelectedIndex = lastSelectedIndex;
					}
				}
			}
		}
		LocalPlayer.SetCrew((CrewPosition)index, this.selectedCrewItem);
		LocalPlayer.SyncCrew();
		this.UpdateUIState ();
	}

	/// <summary>
	/// The jump-page subscriptions are made here, then the panel transitions in and opens on the
	/// in-battle tab.
	/// </summary>
	private void Start()
	{
		Events.Subscribe (EventEnum.GoldJumpPage, OnGoldJumpPage);
		Events.Subscribe (EventEnum.DiamondJumpPage, OnDiamondJumpPage);
		TransitionIn();
		this.OnButtonInBattle ();
	}

	/// <summary>
	/// Skips the slot being replaced, so the crew already there cannot block its own replacement.
	/// Otherwise it follows the same group rules as CrewSetInBattle, then writes into
	/// lastSelectedIndex, selects that slot and returns to the in-battle state.
	/// </summary>
	public void OnButtonUpToTeam()
	{
		for (int i = 0; i < LocalPlayer.crew.Length; i++) {
			if(i == this.lastSelectedIndex)
			{
				continue;
			}
			if(LocalPlayer.crew[i] != null && LocalPlayer.crew[i].data.mGroup == this.selectedCrewItem.data.mGroup)
			{			
				if(LocalPlayer.crew[i].mID != this.selectedCrewItem.mID){
					Popup.Show(Localization2.Get("crew_groupconflict"));
					return;
				}
				else
				{
					LocalPlayer.SetCrew((CrewPosition)i, null);
					if(CrewInTeamRoot.InTeamSelectedIndex == i)
					{
						CrewInTeamRoot.InTeamSelectedIndex = lastSelectedIndex;
					}
				}
			}
		}
		LocalPlayer.SetCrew((CrewPosition)lastSelectedIndex, this.selectedCrewItem);
		LocalPlayer.SyncCrew();
		CrewInTeamRoot.InTeamSelectedIndex = lastSelectedIndex;
		currentState = states.StateInBattle;
		this.UpdateUIState ();
	}

	private void OnShowCrewListItem(Crew crew)
	{
		this.selectedCrewItem = crew;
		this.SetCrewInfo();
	}
	
	/// <summary>
	/// The selection is cleared so SetCrewInfo falls back to the first crew in the inventory, and
	/// the slot index is kept for OnButtonUpToTeam.
	/// </summary>
	private void OnShowCrewList(int index)
	{
		currentState = CrewPanel.states.StateUpToTeam;
		lastSelectedIndex = index;
		this.selectedCrewItem = null;
		UpdateUIState ();
	}
	
	public static void Show()
	{
		SceneManager.LoadScene("CrewPanel", LoadSceneMode.Additive);
	}
	
	/// <summary>
	/// The replace, level-up and evolve states return to the tab saved in SavedTabIndex. From
	/// either tab state the panel is removed.
	/// </summary>
	public void OnButtonReturn()		{
		if(currentState == states.StateUpToTeam || currentState == states.StateLevelUp || currentState == states.StateEvolve)
		{
			if(this.SavedTabIndex == 0)
			{
				currentState = states.StateInBattle;

			}
			else if(this.SavedTabIndex == 1)
			{
				currentState = states.StateTeamList;
			}
			this.UpdateUIState ();
		}
		else{
			Remove ();
		}
	}
	
	/// <summary>
	/// Closes the member tip before showing the skill tip, so only one tip is open at a time.
	/// </summary>
	public void OnButtonCrewSkill1()
	{
		if(this.CrewTipMemberRoot.gameObject.activeSelf)
		{
			this.ExchangeBtnSprite.spriteName = "crew_Btn";
			this.CrewTipMemberRoot.gameObject.SetActive(false);
		}
		
		this.CrewSkillTipRoot.SetSkillInfo(this.crewSkill1.selfData);
	}
	
	public void OnButtonCrewSkill2()
	{
		if(this.CrewTipMemberRoot.gameObject.activeSelf)
		{
			this.ExchangeBtnSprite.spriteName = "crew_Btn";
			this.CrewTipMemberRoot.gameObject.SetActive(false);
		}
		
		this.CrewSkillTipRoot.SetSkillInfo(this.crewSkill2.selfData);
	}

	public void OnButtonRecruit()
	{
		TransitionOutForRecruit ();
	}

	/// <summary>
	/// On the in-battle tab this needs a selection, then switches to replace mode with the
	/// selection cleared. On the list tab it toggles the member tip and the button sprite together.
	/// </summary>
	public void OnButtonExChange()
	{
		switch (currentState) {
		case states.StateInBattle:
			{
				if(this.selectedCrewItem == null)
				{
					return ;
				}
				else
				{
					currentState = CrewPanel.states.StateUpToTeam;
					this.selectedCrewItem = null;
					UpdateUIState ();
					break;
				}
			}
		case states.StateTeamList:{
				if(this.CrewTipMemberRoot.gameObject.activeSelf)
				{
					this.CrewTipMemberRoot.gameObject.SetActive(false);
					this.ExchangeBtnSprite.spriteName = "crew_Btn";
				}
				else{
					this.ExchangeBtnSprite.spriteName = "crew_BtnSelected";
					this.CrewTipMemberRoot.SetCrewTips();
				}
				break;
			}
		case states.StateUpToTeam:
			break;
		}
	}

	/// <summary>
	/// Before sending the request it checks, in order, that the crew is not at the cap, that at
	/// least one material is selected, and that there is enough gold for the experience actually
	/// used.
	/// </summary>
	public void OnToServerUpgrade()
	{
		// Check material;
		CrewFusionTable.Data maxLevelData = CrewFusionTable.GetCost(this.selectedCrewItem.mLevel, this.selectedCrewItem.data.mRating);
		// Zero upgrade experience for the current level and rating marks the maximum level.
		if(maxLevelData.mUpgradeExperience == 0)
		{
			Popup.Show(Localization2.Get("crew_maxlevel"));
			return;
		}
		int count = 0;
		for(int i = 0; i < CrewItemsForUpgrade.CrewMemberList.Count; i++)
		{
			if(CrewItemsForUpgrade.CrewMemberList[i].gameObject.activeSelf && CrewItemsForUpgrade.CrewMemberList[i].bSelected)
			{
				count ++;
			}
		}
		if(count == 0)
		{
			Popup.Show(Localization2.Get("crew_needmaterial"));
			return;
		}
		// Caculate total exp exp;
		long totalExpForSelected = 0;
		for(int i = 0; i < CrewItemsForUpgrade.CrewMemberList.Count; i++)
	 	{
			if(CrewItemsForUpgrade.CrewMemberList[i].gameObject.activeSelf && CrewItemsForUpgrade.CrewMemberList[i].bSelected)
			{
				CrewFusionTable.Data d = CrewFusionTable.GetCost(CrewItemsForUpgrade.CrewMemberList[i].selfCrew.mLevel, CrewItemsForUpgrade.CrewMemberList[i].selfCrew.data.mRating);
				totalExpForSelected += d.mMaterialExperience;
			}
		}
		// The experience still needed is the sum of upgrade experience from the current level up
		// to MaxCrewLevel - 1, minus what is held. For example, at level 8 with max 10, costs 100
		// and 150 and 40 held, this gives 210, so selected materials worth 300 are charged as 210.
		long totalExpForMax = 0;
		// The rating for the cost lookup comes from CrewTable using the crew's mKind.
		CrewTable.Data crewData = CrewTable.Get (this.selectedCrewItem.mKind);

		for(int i = this.selectedCrewItem.mLevel; i < Defines.MaxCrewLevel; i++)
		{
			CrewFusionTable.Data d = CrewFusionTable.GetCost((Int16)i, crewData.mRating);
			totalExpForMax += d.mUpgradeExperience;
		}
		totalExpForMax -= this.selectedCrewItem.mExperience;
		// 实际应该消耗的exp;
		long totalExp = totalExpForSelected <= totalExpForMax ? totalExpForSelected : totalExpForMax;
		// check coin jump page;
		if(LocalAccount.Data.mGold < Defines.CrewCostCoinPerExp * totalExp)
		{
			CurrencyShortage.Show(CurrencyShortage.CurrencyType.Gold);
			return;
		}

		// Send to server;
		Int16[] materialIds = new Int16[count];
		int index = 0;
		for(int i = 0; i < CrewItemsForUpgrade.CrewMemberList.Count; i++)
		{
			if(CrewItemsForUpgrade.CrewMemberList[i].gameObject.activeSelf && CrewItemsForUpgrade.CrewMemberList[i].bSelected)
			{
				materialIds[index++] = CrewItemsForUpgrade.CrewMemberList[i].selfCrew.mID;
			}
		}
		ServerUtils.CrewFusion(this.selectedCrewItem.mID, (Int16)count, materialIds);
	}

	/// <summary>
	/// Needs at least the rating's required number of materials. Rating 5 skips the gold check,
	/// which matches the hidden cost label in UpdateUIState.
	/// </summary>
	public void OnToServerEvolve()
	{
		List<Int16> ids = new List<Int16> ();
		for(int i = 0; i < CrewItemsForUpgrade.CrewMemberList.Count; i++)
		{
			if(CrewItemsForUpgrade.CrewMemberList[i].gameObject.activeSelf && CrewItemsForUpgrade.CrewMemberList[i].bSelected)
			{
				ids.Add(CrewItemsForUpgrade.CrewMemberList[i].selfCrew.mID);
			}
		}
		int count = Defines.NumCrewEvolveMaterials [this.selectedCrewItem.data.mRating - 1];
		if(ids.Count < count)
		{
			Popup.Show(Localization2.Get("crew_need2material"));
			return ;
		}
		Int16[] materialIds = new Int16[ids.Count];
		for(int i =0; i < ids.Count; i++)
		{
			materialIds[i] = ids[i];
		}
		// check gold;
		if (this.selectedCrewItem.data.mRating != 5 && LocalAccount.Data.mGold < Defines.CrewEvoloveCosts [this.selectedCrewItem.data.mRating - 1]) {
			CurrencyShortage.Show(CurrencyShortage.CurrencyType.Gold);
			return ;
		}
		ServerUtils.CrewEvolve(this.selectedCrewItem.mID, materialIds);
	}

	/// <summary>
	/// Closes the member tip and enters level-up. SetCrewInfo's level-up branch relies on the null
	/// check made here.
	/// </summary>
	public void OnButtonUpgrade()
	{
		if(this.selectedCrewItem == null)
		{
			return;
		}
		if(this.CrewTipMemberRoot.gameObject.activeSelf)
		{
			this.ExchangeBtnSprite.spriteName = "crew_Btn";
			this.CrewTipMemberRoot.gameObject.SetActive(false);
		}
		currentState = CrewPanel.states.StateLevelUp;
		UpdateUIState ();
	}

	/// <summary>
	/// Evolving is offered only at MaxCrewLevel; a lower level shows a popup and the state does not
	/// change.
	/// </summary>
	public void OnButtonEvolve()
	{
		if(this.selectedCrewItem == null)
		{
			return ;
		}
		if(this.selectedCrewItem.mLevel != Defines.MaxCrewLevel)
		{
			Popup.Show(Localization2.Get("crew_needmaxlevel"));
			return ;
		}
		if(this.selectedCrewItem == null)
		{
			return;
		}
		if(this.CrewTipMemberRoot.gameObject.activeSelf)
		{
			this.ExchangeBtnSprite.spriteName = "crew_Btn";
			this.CrewTipMemberRoot.gameObject.SetActive(false);
		}
		currentState = CrewPanel.states.StateEvolve;
		UpdateUIState();
    }

	/// <summary>
	/// Coming from the list tab clears the selection, so the in-battle branch of SetCrewInfo takes
	/// the crew from the selected team slot instead of a list pick.
	/// </summary>
	public void OnButtonInBattle()
	{
		if(this.SavedTabIndex == 1)
		{
			selectedCrewItem = null;
		}
		SavedTabIndex = 0;

		if(this.CrewTipMemberRoot.gameObject.activeSelf)
		{
			this.ExchangeBtnSprite.spriteName = "crew_Btn";
			this.CrewTipMemberRoot.gameObject.SetActive(false);
		}
		currentState = CrewPanel.states.StateInBattle;
		this.UpdateUIState();
	}

	/// <summary>
	/// Coming from the in-battle tab clears the selection, so the list starts from the first crew
	/// in the inventory.
	/// </summary>
	public void OnButtonList()
	{
		if(this.SavedTabIndex == 0)
		{
			this.selectedCrewItem = null;
		}
		this.SavedTabIndex = 1;
		if(this.CrewTipMemberRoot.gameObject.activeSelf)
		{
			this.ExchangeBtnSprite.spriteName = "crew_Btn";
			this.CrewTipMemberRoot.gameObject.SetActive(false);
		}
		currentState = CrewPanel.states.StateTeamList;
		this.UpdateUIState();
	}

	/// <summary>
	/// Jumping to the gold or diamond page destroys the panel at once, and OnDestroy then unloads
	/// its scene.
	/// </summary>
	void OnGoldJumpPage()
	{
		GameObject.DestroyImmediate (gameObject);
	}
	
	void OnDiamondJumpPage()
	{
		GameObject.DestroyImmediate (gameObject);
	}
	/// <summary>
	/// Hides the world scene, the vehicle display and the bottom bar. Each secondary layer is
	/// hidden immediately and then shown, so its show transition plays from the start.
	/// </summary>
	protected override void TransitionIn()
	{
		this.CrewTexture.gameObject.SetActive (true);
		SceneRoot.Hide ();
		VehicleExhibition.SetVisible (false);
		UIHider.Hide (UIHider.Layer.BottomBar, true);
		UIHider.HideImmediately(UIHider.Layer.SecondaryContent, false);
		UIHider.Show(UIHider.Layer.SecondaryContent, false);
		UIHider.HideImmediately(UIHider.Layer.SecondaryContent1, false);
		UIHider.Show(UIHider.Layer.SecondaryContent1, false);
		Bokeh.SetIn ();
		this.UpdateRecruitBtn ();
	}

	/// <summary>
	/// Sets lastSelectedIndex to the first filled crew slot. The recruit notice shows once
	/// Timer.sysTime reaches mFreeRecruitTime + 172800.
	/// </summary>
	private void UpdateRecruitBtn()
	{
		for(int i = 0; i < LocalPlayer.crew.Length; i++)
		{
			if(LocalPlayer.crew[i] != null)
			{
				this.lastSelectedIndex = i;
				break;
			}
		}
		double dif = LocalAccount.Data.mFreeRecruitTime + 172800L - Timer.sysTime;
		this.crewRecruitNoticeSprite.SetActive (dif <= 0);
	}

	/// <summary>
	/// Reverses TransitionIn and destroys the panel after 0.2 seconds. Both spawned effects are
	/// destroyed immediately.
	/// </summary>
	protected override void TransitionOut()
	{
		this.CrewTexture.gameObject.SetActive (false);
		UIHider.Hide(UIHider.Layer.SecondaryContent, false);
		UIHider.Hide(UIHider.Layer.SecondaryContent1, false);
		UIHider.Show (UIHider.Layer.BottomBar, true);
		VehicleExhibition.SetVisible (true);
		SceneRoot.Show ();
		gameObject.DelayedDestroy (0.2f);
		Bokeh.Lift ();
		if (this.CrewSwitchEffect != null) 
		{
			GameObject.DestroyImmediate(CrewSwitchEffect);
			this.CrewSwitchEffect = null;
		}
		if(this.CrewEvolveEffect)
		{
			GameObject.DestroyImmediate(CrewEvolveEffect);
			this.CrewEvolveEffect = null;
		}
	}

	/// <summary>
	/// Restores the outer UI like TransitionOut but keeps this object alive. After 0.2 seconds it
	/// hides the panel root and opens the recruit panel, passing this panel to it.
	/// </summary>
	public void TransitionOutForRecruit()
	{
		this.CrewTexture.gameObject.SetActive (false);
		UIHider.Hide(UIHider.Layer.SecondaryContent, false);
		UIHider.Hide(UIHider.Layer.SecondaryContent1, false);
		UIHider.Show (UIHider.Layer.BottomBar, true);
		VehicleExhibition.SetVisible (true);
		SceneRoot.Show ();
		Bokeh.Lift ();
		gameObject.DelayedExecute (0.2f, delegate () {
			this.CrewPanelRoot.SetActive(false);
			this.crewRecruitPanel.Show(this);
		});
	}

	/// <summary>
	/// Same steps as TransitionIn, plus reactivating the panel root that TransitionOutForRecruit
	/// hid.
	/// </summary>
	public void TransitionInForRecruit()
	{
		this.CrewPanelRoot.SetActive (true);
		this.CrewTexture.gameObject.SetActive (true);
		SceneRoot.Hide ();
		VehicleExhibition.SetVisible (false);
		UIHider.Hide (UIHider.Layer.BottomBar, true);
		UIHider.HideImmediately(UIHider.Layer.SecondaryContent, false);
		UIHider.Show(UIHider.Layer.SecondaryContent, false);
		UIHider.HideImmediately(UIHider.Layer.SecondaryContent1, false);
		UIHider.Show(UIHider.Layer.SecondaryContent1, false);
		Bokeh.SetIn ();
		this.UpdateRecruitBtn ();
	}

	/// <summary>
	/// Unloads the additive scene that Show loaded.
	/// </summary>
	private void OnDestroy()
	{
		SceneManager.UnloadSceneAsync ("CrewPanel");
	}

	/// <summary>
	/// When the squash tween ends at half width, this plays it back to full scale. That return
	/// tween ends at x = 1, so it does not trigger another pass.
	/// </summary>
	public void CrewTextureTweenFinished()
	{
		if (crewTextureTweenScale.value.x == 0.5f) {
			this.crewTextureTweenScale.from = new Vector3(0.5f, 1.0f, 1.0f);
			this.crewTextureTweenScale.to = Vector3.one;
			this.crewTextureTweenScale.ResetToBeginning();
			this.crewTextureTweenScale.PlayForward();
		}
	}
}
