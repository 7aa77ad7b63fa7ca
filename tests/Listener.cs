using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

// Runs schedlistener.exe under mono, as the program runs, in a fresh folder holding its m_config.

namespace SchedListener_
{
class Listener : IDisposable
{
	public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	public string Output = "";
	public int ExitCode;

	private Process process_;

	static Listener()
	{
		ChannelServices.RegisterChannel(new TcpChannel(), false);
	}

	/// <param name="config"> rows of m_config, or null for none.</param>
	/// <param name="args"> command line of the program.</param>

	public Listener(string config, string args)
	{
		Directory.CreateDirectory(Folder);
		if (config != null)
			File.WriteAllText(Path.Combine(Folder, "m_config"), config);

		string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schedlistener.exe");
		ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + args);
		startInfo.WorkingDirectory = Folder;
		startInfo.UseShellExecute = false;
		startInfo.RedirectStandardInput = true;
		startInfo.RedirectStandardOutput = true;
		process_ = Process.Start(startInfo);

		// Reads the output until the program waits for Enter or has ended.
		string line;
		while (!Output.EndsWith("Press Enter to terminate...\n") && (line = process_.StandardOutput.ReadLine()) != null)
			Output += line + "\n";
	}

	public static string Rows(string engineServerHost, string licenseServerHost, object schedServerPort)
	{
		return String.Format("EngineServerHost={0}\nLicenseServerHost={1}\nSchedServerPort={2}\n",
			engineServerHost, licenseServerHost, schedServerPort);
	}

	public static int FreePort()
	{
		TcpListener socket = new TcpListener(IPAddress.Loopback, 0);
		socket.Start();
		int port = ((IPEndPoint)socket.LocalEndpoint).Port;
		socket.Stop();
		return port;
	}

	public static T Connect<T>(int port, string service)
	{
		return (T)Activator.GetObject(typeof(T), String.Format("tcp://localhost:{0}/{1}", port, service));
	}

	// Stops the program with a line on its standard input, if it waits for one.

	public void Stop()
	{
		if (Output.EndsWith("Press Enter to terminate...\n"))
			process_.StandardInput.WriteLine();
		Output += process_.StandardOutput.ReadToEnd();
		process_.WaitForExit();
		ExitCode = process_.ExitCode;
	}

	public void Dispose()
	{
		if (!process_.HasExited)
			process_.Kill();
		Directory.Delete(Folder, true);
	}
}
}
