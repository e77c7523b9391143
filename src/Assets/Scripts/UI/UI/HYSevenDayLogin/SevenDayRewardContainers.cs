/*
 * Picks which child layout to show from the day of the special login reward, then sets up and
 * refreshes the reward items inside it.
 */
using UnityEngine;

public class SevenDayRewardContainers : MonoBehaviour 
{
	/// <summary>
	/// Maps the special day minus one to a child index, e.g. a special reward on day 4 gives
	/// mDaysMap[3] = 2, so the third child is shown.
	/// </summary>
	readonly int[] mDaysMap = new int[] { 0, 1, 2, 2, 3, 4, 5 };

	Transform mCurrentContainerEnum;
	
	public void Setup()
	{
		int days = 0;
		for(short i = 0; i < 7; ++i)
		{
			RewardTable.LoginRewardInfo info = RewardTable.LoginReward(i);
			if(info.mIsSpecial)
			{
				days = info.mDays;
				break;
			}
		}
		for(int i = 0; i < transform.childCount; ++i)
		{
        	transform.GetChild(i).gameObject.SetActive(false);
			if(i == mDaysMap[days - 1])
			{
        		transform.GetChild(i).gameObject.SetActive(true);
				mCurrentContainerEnum = transform.GetChild(i);
			}
		}
		if(mCurrentContainerEnum != null)
		{
			for(int i = 0; i < mCurrentContainerEnum.childCount; ++i)
			{
				// Items are numbered 1-based in child order.
				mCurrentContainerEnum.GetChild(i).GetComponent<SevenDayRewardItem>().Setup((short)(i+1));
			}
		}
	}

    public void Refresh()
    {
		if(mCurrentContainerEnum != null)
		{
	        for(int i = 0; i < mCurrentContainerEnum.childCount; ++i)
	        {
	            mCurrentContainerEnum.GetChild(i).GetComponent<SevenDayRewardItem>().Refresh();
	        }
		}
    }
}
