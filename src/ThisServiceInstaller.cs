using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

// Based on Microsoft example AKA "the way it is done".

namespace SchedListener_
{
/// <summary>
/// RunInstaller(true) lets ManagedInstallerClass.InstallHelper find this installer in the assembly.
/// </summary>
[RunInstaller(true)]
public class ThisServiceInstaller : Installer
{
	/// <summary>
	/// Installs the service to run as LocalSystem with automatic start. ServiceName must equal the
	/// name ServiceBase.Run registers.
	/// </summary>
	public ThisServiceInstaller()
	{
		// Create an instance of the ServiceProcessInstaller class.
		ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();

		// Create an instance of the ServiceInstaller class.
		ServiceInstaller serviceInstaller = new ServiceInstaller();

		// Set account information for the service.
		// The service will log on using the system account.
		processInstaller.Account = ServiceAccount.LocalSystem;

		// Set information for the service.
		// The service will be started by the system automatically when the 
		// operating system is started.
		serviceInstaller.StartType = ServiceStartMode.Automatic;

		// Service name should be the same as the one in ServerService.
		serviceInstaller.ServiceName = ServerService.Name;

		// Add both subinstallers to the Installers collection.

		Installers.Add(serviceInstaller);
		Installers.Add(processInstaller);
	}
}
}
