using System.Diagnostics;

// Runs an engine on this computer (machine and port are null) and waits until it has exited.

namespace DORVODOR
{
public class SchedulerJobServer : ISchedulerJobServer
{
	public void Execute(string machine, string port, string engine, string args)
	{
		ProcessStartInfo startInfo = new ProcessStartInfo(engine, args);
		startInfo.UseShellExecute = false;
		using (Process process = Process.Start(startInfo))
			process.WaitForExit();
	}
}
}
