/*
 * Fills one recruit result card from a crew instance with up to two augmentation lines, a
 * background tint by rating and the crew name, then turns the card on. CrewRecruitPanel calls
 * SetCrew on reused or newly made cards during its reveal.
 */
using UnityEngine;

public class CrewRecruitItem : MonoBehaviour {

    public UITexture texture;
    public UILabel skill1;
    public UILabel skill2;
    public UISprite bgSprite;
    public UILabel CrewName;
	void Start ()
	{
	
	}

    public void SetCrew(Instance.Crew crew)
    {
        // Only zero, one or two augmentations are handled; with more, both labels keep their
        // earlier text. Each value is base plus (level - 1) times delta, shown as a positive
        // percent: base 0.05, delta 0.01 and level 3 give 0.07, printed "7.0%".
        switch (crew.data.mAugmentations.Count)
        {
            case 0:
                skill1.text = string.Empty;
                skill2.text = string.Empty;
                break;
            case 1:
                skill1.text = GameUtility.AugmentTypeToString(crew.data.mAugmentations[0].mType) + "+" + Mathf.Abs(crew.data.mAugmentations[0].mBaseData + (crew.mLevel - 1) * crew.data.mAugmentations[0].mDeltaData).ToString("0.0%");
                skill2.text = string.Empty;
                break;
            case 2:
                skill1.text = GameUtility.AugmentTypeToString(crew.data.mAugmentations[0].mType) + "+" + Mathf.Abs(crew.data.mAugmentations[0].mBaseData + (crew.mLevel - 1) * crew.data.mAugmentations[0].mDeltaData).ToString("0.0%");
                skill2.text = GameUtility.AugmentTypeToString(crew.data.mAugmentations[1].mType) + "+" + Mathf.Abs(crew.data.mAugmentations[1].mBaseData + (crew.mLevel - 1) * crew.data.mAugmentations[1].mDeltaData).ToString("0.0%");
                break;
        }
        // Ratings 1 to 5 each pick a tint, and any other rating keeps the previous color.
        switch (crew.data.mRating)
        {
            case 1:
                bgSprite.color = new Color(1, 1, 1, 1);
                break;
            case 2:
                bgSprite.color = new Color(0.297f, 0.953f, 0.805f, 1f);
                break;
            case 3:
                bgSprite.color = new Color(0.32f, 0.789f, 1f, 1f);
                break;
            case 4:
                bgSprite.color = new Color(0.562f, 0.441f, 0.961f, 1f);
                break;
            case 5:
                bgSprite.color = new Color(0.945f, 0.648f, 0.355f, 1f);
                break;
        }
        CrewName.text = GameUtility.GetCrewName(crew.data.mKind,true);
        // The card is activated last, so one hidden by the panel shows only once it is filled.
        gameObject.SetActive(true);
    }
}
