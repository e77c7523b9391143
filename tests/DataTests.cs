/*
 * Loads the shipped data tables and checks that registration, asset names and a few parsed values
 * agree. It then feeds the reward and name parsers small inline texts, evaluates formulas, and
 * steps three tween kinds frame by frame to their ends.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The tables and characters the client loads, and the project's own tween extensions.
public class DataTests
{
	[Fact]
	public void EveryRegisteredTableLoadsFromTheShippedDataAndAnswers()
	{
		// Set before startup so the tables load under this culture, and the fractional 0.3 checked
		// below must still come out right.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");   // a comma-decimal device
		using (TestHost t = new TestHost())
		{
			t.Until(TestHost.CreateRoleShown);
			List<Table> tables = (List<Table>)typeof(Table).GetField("mList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			PropertyInfo asset = typeof(Table).GetProperty("assetname", BindingFlags.NonPublic | BindingFlags.Instance);
			// Both lists are sorted by name, so registration order does not matter, while a
			// missing or doubled table breaks the equality.
			Assert.Equal(typeof(Table).Assembly.GetTypes().Where(x => x.IsSubclassOf(typeof(Table))).OrderBy(x => x.Name), tables.Select(x => x.GetType()).OrderBy(x => x.Name));
			foreach (Table table in tables)
				Assert.True(ABM.Load<TextAsset>("tables", (string)asset.GetValue(table)) != null, table.GetType().Name);
			Assert.Equal(8, TankTable.Get(8).mKind);
			Assert.Equal(0.3f, TankTable.Get(8).mSpeedLostRotation);
			Assert.NotNull(ChestTable.Get(1));
			Assert.True(BotName.Overlap(BotNameOfTheData()));
		}
	}

	static string BotNameOfTheData()
	{
		return System.IO.File.ReadAllLines(System.IO.Path.Combine(Application.streamingAssetsPath, "tables", "Robot.txt"))[0].Trim();
	}

	[Fact]
	public void ParsersFollowSectionsAndSkipBlankAndCommentLines()
	{
		new RewardTable().Load("Calendar\n0 0 500 1\n\nLogin\n1 0 10 2 0\n4 1 1 3 1\n");
		Assert.Equal(500, RewardTable.CalendarReward(1).mReward.mLongParam);
		Assert.Equal(2, RewardTable.FullLoginRewards().Count);
		Assert.True(RewardTable.LoginReward(1).mIsSpecial);
		Assert.Equal(RewardType.Diamond, RewardTable.LoginReward(0).mReward.mType);

		// The name list is static and keeps earlier loads, so only its growth is checked: the
		// comment and blank lines add nothing, and the Ivan row adds one.
		int before = UserNameTable.FirstNames.Count;
		new UserNameTable().Load("// type name\n\n1 Ivan\n");
		Assert.Equal(before + 1, UserNameTable.FirstNames.Count);
	}

	[Fact]
	public void FormulaEvaluatesWithPrecedenceNegationAndCustomValues()
	{
		Assert.Equal(20f, Eval("(2+3)*4"));
		// -2*3 is -6 and 10/4 is 2.5, so -3.5 comes out only if the leading minus and both
		// products bind before the sum.
		Assert.Equal(-3.5f, Eval("-2*3+10/4"));
		Assert.Equal(0.25f, Eval("0.5*0.5"));
		Formula f = new Formula();
		f.Read("_1*2+1");
		// _1 reads custom value 1, here 5: 5*2+1 is 11.
		f.SetCustomValue(1, 5);
		Assert.Equal(11f, f.Evaluate());
	}

	static float Eval(string s)
	{
		Formula f = new Formula();
		f.Read(s);
		f.Reset();
		return f.Evaluate();
	}

	[Fact]
	public void TweenKindsInterpolateAndFinish()
	{
		EngineLoop.Reset();
		GameObject go = new GameObject("tweens");
		float f = 0; string s = "0"; Vector3 v = Vector3.zero;
		bool finished = false;
		TweenFloat tf = TweenFloat.Begin(go, () => f, x => f = x, 10f, 1f);
		tf.SetOnFinished(() => finished = true);
		TweenString.Begin(new GameObject("s"), () => s, x => s = x, "100", 1f);
		TweenVector3.Begin(new GameObject("v"), () => v, x => v = x, new Vector3(2, 4, 6), 1f);
		// 15 steps of 1/30 s are half the one-second duration, so each value sits near its
		// midpoint (5, 50, 2), with some slack.
		for (int i = 0; i < 15; i++) EngineLoop.Step(1f / 30f);
		Assert.InRange(f, 4f, 6f);
		Assert.InRange(int.Parse(s), 40, 60);
		Assert.InRange(v.y, 1.6f, 2.4f);
		// Another 30 steps reach 1.5 s, past the end, giving exact targets, the finished callback
		// and a disabled tween.
		for (int i = 0; i < 30; i++) EngineLoop.Step(1f / 30f);
		Assert.Equal(10f, f);
		Assert.Equal("100", s);
		Assert.Equal(new Vector3(2, 4, 6), v);
		Assert.True(finished);
		Assert.False(tf.enabled);
		EngineLoop.Reset();
	}
}
