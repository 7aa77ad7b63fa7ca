// Remote clients call the listener's license server through this interface.

namespace DORVODOR
{
public interface ISchedulerLicenseServer
{
	void Connect(string AMachine, string APort);

	double GetServerDateTime();

	string GetServerTransaction(string AClientID);

	void AddServerTransaction(string AClientID, string ALicenceTransaction);

	string ValidateExtension(string AExtensionName);

	string GetInfo();

	void UseLicenseType(string AClientID, int ALicenseType);
}
}
