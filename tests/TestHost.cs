using System;
using System.IO;
using UnityEngine.SceneManagement;
using Xunit;

// The engine, the client's managers and NetPacket are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the client as the host does (boot scene, game-server stand-in on loopback) and runs the host's commands.
public sealed class TestHost : IDisposable
{
	public readonly Host Host;
	public readonly StringWriter Log = new StringWriter();

	// state: edits the stand-in's starting state before it starts; args: more host options.
	public TestHost(string publisher = "Default", Action<GameServer.State> state = null, params string[] args)
	{
		// A fresh directory per test keeps persisted data from leaking between tests.
		string dir = Path.Combine(Path.GetTempPath(), "tank-test-" + Guid.NewGuid().ToString("N"));
		// The four fixed options come first; extra args follow from index 4.
		string[] all = new string[args.Length + 4];
		all[0] = "--persistent"; all[1] = dir; all[2] = "--publisher"; all[3] = publisher;
		args.CopyTo(all, 4);
		Host = new Host(all);
		Host.Out = Log;
		mState = state;
		Start();
	}

	readonly Action<GameServer.State> mState;

	// Starts (again) with the same persistent data, as a second start of the program.
	public void Start()
	{
		// A restart stops the running server first.
		if (Host.Server != null) Host.Stop();
		LocalServers.ServerData.Select(null);   // a new process selects anew (the last test's server is gone)
		// The state edits are reapplied at every start, restarts included.
		Host.StartServer = s => { if (mState != null) mState(s.State); };
		Host.Start();
	}

	public string Run(string command)
	{
		string r = Host.Execute(command);
		Log.WriteLine("> " + command + "\n" + r);
		// The host reports failures as text starting "error:"; the log is attached to show what
		// led there.
		Assert.False(r.StartsWith("error:"), r + "\n" + Log);
		return r;
	}

	public string Scene { get { return SceneManager.GetActiveScene().name; } }

	// Runs frames until the condition holds, failing once the given seconds have passed both in game time and in real time (a busy machine is slow with replies).
	public void Until(Func<bool> done, float seconds = 20f)
	{
		System.Diagnostics.Stopwatch real = System.Diagnostics.Stopwatch.StartNew();
		// Game time advances by Host.Dt per frame.
		for (float t = 0; !done(); t += Host.Dt)
		{
			Assert.True(t < seconds || real.Elapsed.TotalSeconds < seconds, "timed out\n" + Log);
			Host.Step();
		}
	}

	// Default publisher: the create-role screen, a name typed, then the lobby.
	public void LoginAs(string name)
	{
		Until(CreateRoleShown);
		Run("type Login.username " + name);
		Run("call Login.OnBtnCreateRoleClick");
		Until(() => Scene == GameUtility.LobbyLevel);
	}

	public static bool CreateRoleShown()
	{
		Login l = UnityEngine.Object.FindObjectOfType<Login>();
		// The login object can exist while the create-role part is hidden.
		return l != null && l.createRoleRoot.gameObject.activeInHierarchy;
	}

	public void Dispose()
	{
		Host.Stop();
	}
}
