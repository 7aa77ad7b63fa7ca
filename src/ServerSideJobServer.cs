using System;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;

// Uses remoting to wrap SchedulerJobServer.

namespace SchedListener_
{
using DORVODOR;

class ServerSideJobServer : System.MarshalByRefObject, ISchedulerJobServer
{
	private SchedulerJobServer jobServer_ = new SchedulerJobServer();

	public void Execute(string machine, string port, string engine, string args)
	{
		Log.LogMessage(String.Format("Received a request to execute {0}", engine));
		// machine and port are ignored. The call blocks until the engine finishes, and an
		// exception skips the completion message.
		jobServer_.Execute(null, null, engine, args); // In this machine and port: connection is (supposed) to be already established.
		Log.LogMessage(String.Format("Execution of {0} completed", engine));
	}
}
}
