/*
 * Parses handbook steps, one per line, grouped by handbook id into HandbookItems in a static
 * dictionary; Get, GetAll and GetFirstStep read that dictionary.
 */
using System.Collections.Generic;
using System.IO;

public class HandbookTable : Table
{
	public enum HandbookType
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
		public HandbookType mHandbookType;
		public BlackMaskType mBlackMask;
		public float mDelay;
		public bool mLockOnDelay;
		public bool mLockOnHandbook;
		public bool mDialogueMoveCenter;
		public bool mHasSibling;
		public string mEnterEvent;
		public string mWords;
		public int mCursorPos;
		public int mControlCount;
		public List<ControlItem> mControls = new List<ControlItem>();
	}

	public class HandbookItem
	{
		public short mID;
		public string mKey;
		public short mMainStep;
		public int mStepCount;
		public List<StepItem> mSteps = new List<StepItem>();
	}

	protected override string assetname
	{
		get { return "Handbook"; }
	}

	// one line per step: handbook, key, main step, then the step; "-" stands for an empty name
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
				short id = short.Parse(tokens[n++]);
				HandbookItem book = null;
				if (!mDataList.TryGetValue(id, out book))
				{
					book = new HandbookItem();
					book.mID = id;
					mDataList.Add(id, book);
				}
				// Lines with the same id append steps in file order; each line rewrites the key
				// and main step, so the last line's values stand.
				book.mKey = tokens[n++];
				book.mMainStep = short.Parse(tokens[n++]);

				StepItem step = new StepItem();
				step.mIndex = short.Parse(tokens[n++]);
				step.mModuleName = tokens[n++];
				step.mHandbookType = (HandbookType)short.Parse(tokens[n++]);
				step.mBlackMask = (BlackMaskType)short.Parse(tokens[n++]);
				step.mDelay = float.Parse(tokens[n++]);
				// Flags are written as numbers: any value above 0 is true.
				step.mLockOnDelay = short.Parse(tokens[n++]) > 0;
				step.mLockOnHandbook = short.Parse(tokens[n++]) > 0;
				step.mDialogueMoveCenter = short.Parse(tokens[n++]) > 0;
				step.mHasSibling = short.Parse(tokens[n++]) > 0;
				// Only the enter event and function names turn "-" into empty; an empty field
				// would vanish in the split and shift every later token.
				step.mEnterEvent = Name(tokens[n++]);
				step.mWords = tokens[n++];
				step.mCursorPos = int.Parse(tokens[n++]);
				// This count of name pairs decides how many tokens follow: 3 controls read six.
				step.mControlCount = int.Parse(tokens[n++]);
				for (int i = 0; i < step.mControlCount; ++i)
				{
					ControlItem control = new ControlItem();
					control.mControlName = tokens[n++];
					control.mFuncName = Name(tokens[n++]);
					step.mControls.Add(control);
				}

				book.mSteps.Add(step);
				book.mStepCount = book.mSteps.Count;
			}
		}

		sr.Close();
	}

	private static string Name(string token)
	{
		return token == "-" ? string.Empty : token;
	}

	private static Dictionary<short, HandbookItem> mDataList = new Dictionary<short, HandbookItem>();

	public static HandbookItem Get(short id)
	{
		HandbookItem item = null;
		mDataList.TryGetValue(id, out item);
		return item;
	}

	/// <summary>
	/// Returns the dictionary's live value collection, which a later Load empties and refills.
	/// </summary>
	public static ICollection<HandbookItem> GetAll()
	{
		return mDataList.Values;
	}

	/// <summary>
	/// Gives the first step as listed in the file, or -1 when the handbook is unknown or has no
	/// steps.
	/// </summary>
	public static short GetFirstStep(short id)
	{
		HandbookItem item = Get(id);
		if (item == null || item.mSteps.Count == 0)
			return -1;
		return item.mSteps[0].mIndex;
	}
}
