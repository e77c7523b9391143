/*
 * List row for a published platoon. Set fills the leader's rank and name, the vehicle name, a
 * relative publish time and the visibility text, and hides the highlight border. Pressing fades
 * the border in and releasing fades it out. A click fades it out and raises the platoon selection
 * event with the platoon id.
 */
using DataStructure;
using UnityEngine;

public class PlatoonItem : MonoBehaviour
{
    public RankIcon rankIcon;
    public UILabel leaderName;
    public UILabel vehicleName;
    public UILabel publishTime;
    public UILabel visibleRange;
    public UISprite highlightBorder;

    PlatoonPublished mInstance;

    public void Set(PlatoonPublished instance)
    {
        mInstance = instance;

        rankIcon.Set(instance.mRank);
        leaderName.text = GameUtility.Bold(instance.mLeaderName);

        var vehicleInfo = TankTable.Get(instance.mVehicleKind);

        vehicleName.text = Localization2.GetBold(vehicleInfo.mNameKey);

        // Elapsed time, floored at zero; the thresholds below treat it as seconds.
        long passedTime = Timer.sysTime - mInstance.mPublishTime;

        if (passedTime < 0)
            passedTime = 0;

        // Under 5 shows a fixed text. Under a minute counts in 5-second steps, under an hour in
        // minutes, and under a day in hours (7300 gives 2). A day or more shows another fixed
        // text.
        if (passedTime < 5)
        {
            publishTime.text = GameUtility.Bold(Localization2.Get("platoon_publish_time_1"));
        }
        else if (passedTime < 60)
        {
            // Rounded down to a multiple of 5, so 37 shows 35.
            long c = (passedTime / 5) * 5;
            publishTime.text = string.Format(GameUtility.Bold(Localization2.Get("platoon_publish_time_2")), c.ToString());
        }
        else if (passedTime < 3600)
        {
            long min = passedTime / 60;
            publishTime.text = string.Format(GameUtility.Bold(Localization2.Get("platoon_publish_time_3")), min.ToString());
        }
        else if (passedTime < 86400)
        {
            long hour = passedTime / 3600;
            publishTime.text = string.Format(GameUtility.Bold(Localization2.Get("platoon_publish_time_4")), hour.ToString());
        }
        else
        {
            publishTime.text = GameUtility.Bold(Localization2.Get("platoon_publish_time_5"));
        }

        visibleRange.text = GameUtility.Bold(Localization2.Get("platoon_visible_all"));

        highlightBorder.gameObject.SetActive(false);
    }

    public void Highlight(bool on)
    {
        // The border stays active after fading out; Set hides it again.
        highlightBorder.gameObject.SetActive(true);

        if (on)
        {
            // Alpha is zeroed first so the fade-in always starts from transparent.
            highlightBorder.color = new Color(1, 1, 1, 0);
            TweenAlpha.Begin(highlightBorder.gameObject, 0.1f, 1);
        }
        else
        {
            TweenAlpha.Begin(highlightBorder.gameObject, 0.1f, 0);
        }
    }

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            Highlight(true);
        }
        else
        {
            Highlight(false);
        }
    }

    void OnClick()
    {
        Highlight(false);
        Events.Invoke(EventEnum.PlatoonItemSelect, mInstance.mPlatoonID);
    }
}
