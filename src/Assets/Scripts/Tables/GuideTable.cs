/*
 * Parses guide steps, one per line, and groups them by guide id into GuideItems held in a static
 * dictionary; Get returns a guide and GetGuideFirstStep returns the index of its first listed
 * step.
 */
using System.Collections.Generic;
using System.IO;

public class GuideTable : Table
{
	public enum GuideType
	{
		Normal,
		DialogueOnly,
	}

	public enum BlackMaskType
	{
		NoMask,
		AtBegining,
	}

	public class ControlItem
	{
		public string mControlName;
		public string mFuncName;
	}

	public class StepItem
	{
		public short mIndex;
		public string mModuleName;
		public GuideType mGuideType;
		public BlackMaskType mBlackMask;
		public float mDelay;
		public bool mLockOnDelay;
		public bool mLockOnGuide;
		public bool mRunNext;
		public bool mHasSibling;
		public string mEnterEvent;
		public string mWords;
		public int mCursorPos;
		public int mControlCount;
		public List<ControlItem> mControls = new List<ControlItem>();
	}

	public class GuideItem
	{
		public short mID;
		public short mLevel;
		public int mStepCount;
		public List<StepItem> mSteps = new List<StepItem>();
	}

	protected override string assetname
	{
		get { return "Guide"; }
	}

	// one line per step: guide, level, then the step; "-" stands for an empty name
	public override void Load(string text)
	{
		mDataList.Clear();

		StringReader sr = new StringReader(text);
		while (true)
		{
			string line = sr.ReadLine();
			if (line == null) break;

			string[] tokens = line.Split(Separator, System.StringSplitOptions.RemoveEmptyEntries);
			if (tokens.Length > 1)
			{
				int n = 0;
				// Lines with the same id add steps to one guide in file order; each line rewrites
				// the level, so the last one wins.
				short id = short.Parse(tokens[n++]);
				GuideItem guide = null;
				if (!mDataList.TryGetValue(id, out guide))
				{
					guide = new GuideItem();
					guide.mID = id;
					mDataList.Add(id, guide);
				}
				guide.mLevel = short.Parse(tokens[n++]);

				StepItem step = new StepItem();
				step.mIndex = short.Parse(tokens[n++]);
				step.mModuleName = tokens[n++];
				step.mGuideType = (GuideType)short.Parse(tokens[n++]);
				step.mBlackMask = (BlackMaskType)short.Parse(tokens[n++]);
				step.mDelay = float.Parse(tokens[n++]);
				// Flags are written as numbers: any value above 0 is true.
				step.mLockOnDelay = short.Parse(tokens[n++]) > 0;
				step.mLockOnGuide = short.Parse(tokens[n++]) > 0;
				step.mRunNext = short.Parse(tokens[n++]) > 0;
				step.mHasSibling = short.Parse(tokens[n++]) > 0;
				// Only the enter event and function names map "-" to empty; an empty field would
				// be dropped by the split and shift every later token.
				step.mEnterEvent = Name(tokens[n++]);
				step.mWords = tokens[n++];
				step.mCursorPos = int.Parse(tokens[n++]);
				// The count says how many name pairs follow: a count of 2 reads four tokens.
				step.mControlCount = int.Parse(tokens[n++]);
				for (int i = 0; i < step.mControlCount; ++i)
				{
					ControlItem control = new ControlItem();
					control.mControlName = tokens[n++];
					control.mFuncName = Name(tokens[n++]);
					step.mControls.Add(control);
				}

				guide.mSteps.Add(step);
				// Kept equal to the number of steps read so far.
				guide.mStepCount = guide.mSteps.Count;
			}
		}

		sr.Close();
	}

	private static string Name(string token)
	{
		return token == "-" ? string.Empty : token;
	}

	private static Dictionary<short, GuideItem> mDataList = new Dictionary<short, GuideItem>();

	public static GuideItem Get(short id)
	{
		GuideItem item = null;
		mDataList.TryGetValue(id, out item);
		return item;
	}

	/// <summary>
	/// Returns the first step in file order, not the lowest index, and -1 for an unknown guide or
	/// one without steps.
	/// </summary>
	public static short GetGuideFirstStep(short id)
	{
		GuideItem item = Get(id);
		if (item == null || item.mSteps.Count == 0)
			return -1;
		return item.mSteps[0].mIndex;
	}
}
