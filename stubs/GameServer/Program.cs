// Stand-in game server, run on its own: dotnet run --project stubs/GameServer [data file, default state.json beside this file]
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			StandInServer s;
			try { s = new StandInServer(args.Length > 0 ? args[0] : StandInServer.DefaultStatePath); s.Start(); }
			catch (DirectoryNotFoundException e) { Console.Error.WriteLine(e.Message); return 1; }
			Console.WriteLine("login 127.0.0.1:{0}, forward 127.0.0.1:{1}, http 127.0.0.1:{2}, assets {3}", s.LoginPort, s.ForwardPort, s.HttpPort, s.AssetFolder);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
