using System;
using Xunit;

namespace SchedListener_
{
public class ListenerTests
{
	[Fact]
	public void ShowsUsage()
	{
		using (Listener listener = new Listener(null, "/?"))
		{
			listener.Stop();
			foreach (string expected in new string[] { "schedlistener.exe", "/port:", "/install", "/uninstall", "/clearlicensehost" })
				Assert.Contains(expected, listener.Output);
		}
	}
}
}
