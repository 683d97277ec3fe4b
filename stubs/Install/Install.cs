// Stand-in for the host's and the card scanner's installers, which are not on these machines: they
// write only the registry values that the plug-in reads.
// Usage: Install.exe <folder with SmBizcard.ico and BCRSet.ico> <folder with SmBizcard.exe>
using Microsoft.Win32;

public static class Install
{
	public static void Main(string[] args)
	{
		Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ACT\Install").SetValue("InstallPath", args[0]);
		Registry.LocalMachine.CreateSubKey(@"SOFTWARE\NewSoft\Presto! BizCard 6").SetValue("Path", args[1]);
	}
}
