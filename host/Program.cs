// Entry: dotnet run --project host [-- options]; commands come from --commands <file> or standard input.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		Host host = new Host(args);
		try { host.Start(); }
		catch (DirectoryNotFoundException e) { Console.Error.WriteLine(e.Message); return 1; }   // e.g. the data file's asset folder
		Console.WriteLine("host: login 127.0.0.1:{0}, http {1}:{2}, persistent {3}", host.LoginPort, host.Ip, host.HttpPort, host.PersistentPath);
		using (TextReader input = host.CommandFile != null ? File.OpenText(host.CommandFile) : Console.In) host.Run(input);
		host.Stop();
		return 0;
	}
}
