using System;
using System.Diagnostics;
using System.ServiceProcess;

// Logs the specified message either to the event log or, if not available, to the console.

namespace SchedListener_
{
/// <summary>
/// Messages go to the console until ServerService.OnStart sets eventLog_. After that they are
/// written under the service name.
/// </summary>
class Log
{
	public static EventLog eventLog_ = null;

	private Log()
	{
	}

	public static void LogMessage(string message)
	{
		if (eventLog_ == null)
			Console.WriteLine(message);
		else
			EventLog.WriteEntry(ServerService.Name, message, EventLogEntryType.Information);
	}

	public static void LogError(string error)
	{
		if (eventLog_ == null)
			Console.WriteLine(error);
		else
			EventLog.WriteEntry(ServerService.Name, error, EventLogEntryType.Error);
	}
}
}
