// Stand-in for the game's web server: console entry point. Starts GameServer.Server on 127.0.0.1 and runs until
// Ctrl+C or SIGTERM. Options: --port N (or env GAMESERVER_PORT, default 8765), --settings DIR (or env GAMESERVER_SETTINGS).
// Each line typed on its console is an operator command (Operator.cs), answered on the console.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] vArgs)
		{
			int iPort = Server.DEFAULT_PORT;
			string sSettings = Environment.GetEnvironmentVariable("GAMESERVER_SETTINGS");
			string sEnvPort = Environment.GetEnvironmentVariable("GAMESERVER_PORT");
			if (!string.IsNullOrEmpty(sEnvPort))
			{
				iPort = int.Parse(sEnvPort);
			}
			for (int i = 0; i + 1 < vArgs.Length; i++)
			{
				if (vArgs[i] == "--port")
				{
					iPort = int.Parse(vArgs[++i]);
				}
				else if (vArgs[i] == "--settings")
				{
					sSettings = vArgs[++i];
				}
			}

			using (Server pServer = new Server(iPort, sSettings))
			using (ManualResetEventSlim pExit = new ManualResetEventSlim())
			{
				Action<PosixSignalContext> pOnSignal = pContext => { pContext.Cancel = true; pExit.Set(); };
				using (PosixSignalRegistration.Create(PosixSignal.SIGINT, pOnSignal))
				using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, pOnSignal))
				{
					pServer.Start();
					Console.WriteLine("GameServer listening on " + pServer.BaseUrl + " (settings: " + pServer.SettingsFolder + ")");
					Console.WriteLine(Server.OPERATOR_HELP);
					new Thread(() =>
					{
						for (string sLine = Console.ReadLine(); sLine != null; sLine = Console.ReadLine())
						{
							Console.WriteLine(pServer.Operate(sLine));
						}
					}) { IsBackground = true }.Start();
					pExit.Wait();
				}
				pServer.Stop();
			}
			return 0;
		}
	}
}
