// Remote clients call the listener's engine server through this interface.

namespace DORVODOR
{
public interface ISchedulerJobServer
{
	void Execute(string machine, string port, string engine, string args);
}
}
