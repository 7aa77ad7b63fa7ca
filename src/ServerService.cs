using System.Diagnostics;
using System.ServiceProcess;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace SchedListener_
{
using DORVODOR;

class ServerService : ServiceBase
{
	public static string Name = "BelveRio Scheduler Listener";

	private ServerImpl m_impl = null;

	public ServerService()
	{
		ServiceName = ServerService.Name;
		AutoLog = true; // will write "finished" as well.
	}

	protected override void OnStart(string[] args)
	{
		m_impl = new ServerImpl();
		// Set before Start so startup messages and errors reach the event log instead of the
		// console.
		Log.eventLog_ = EventLog;
		m_impl.Start(args);
	}

	protected override void OnStop()
	{
		if (m_impl != null)
		{
			m_impl.Dispose();
			m_impl = null;
		}
	}
}
}
