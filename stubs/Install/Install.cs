// Stand-in for the host's installer, which is not on these machines: it writes only the registry
// value that the plug-in reads.
// Usage: Install.exe <folder with SmBizcard.ico and BCRSet.ico>
using Microsoft.Win32;

public static class Install
{
	public static void Main(string[] args)
	{
		Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ACT\Install").SetValue("InstallPath", args[0]);
	}
}
