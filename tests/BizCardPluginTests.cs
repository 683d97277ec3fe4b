/*
 * Runs the plug-in against the stub host and checks what its logon, logoff and clicks leave
 * behind. xUnit builds a new instance for each test, so each one gets its own host and its own
 * temp folder holding a copy of SmBizcard.exe. The stub installer points the icon path at the test
 * binaries and the scanner path at that folder before the plug-in loads. Tests read the Tools menu
 * and the contact toolbar, and read the log the scanner program writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Act.UI;
using Act.UI.Core;
using Xunit;

public class BizCardPluginTests
{
	private const string Tools = "act-ui://com.act/application/menu/tools";
	private readonly ActApplication app = new ActApplication();
	private readonly string bin = AppDomain.CurrentDomain.BaseDirectory;
	private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

	public BizCardPluginTests()
	{
		File.Copy(Path.Combine(bin, "SmBizcard.exe"), Path.Combine(folder, "SmBizcard.exe"));
		// Argument order matters: the first folder is the one icons are read from, the second the
		// one the scanner program is read from.
		Install.Main(new[] { bin, folder });
		IPlugin plugin = new CS_App_Simple01.BizCardPlugin();
		plugin.OnLoad(app);
	}

	private CommandBarControlCollection Menu => app.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[Tools].SubItems;
	private CommandBarControlCollection Toolbar => app.Explorer.CommandBarCollection["Contact Detail Toolbar"].ControlCollection;

	[Fact]
	public void LogonAddsBothCommandsToToolsMenuAndToolbar()
	{
		app.Logon();

		Assert.Equal(new[] { "BizCard", "BizCard Setting" }, Menu.Select(item => item.Caption));
		Assert.Equal(new[] { Tools + "/Test", Tools + "/Test1" }, Toolbar.Select(button => button.Command));
		Assert.All(Toolbar, button => Assert.Equal(16, button.Icon.Width));
	}

	[Fact]
	public void LogoffRevokesCommandsAndRemovesButtonsAndNextLogonAddsOneCopy()
	{
		app.Logon();
		app.Logoff();

		Assert.Empty(Toolbar);
		Assert.Equal(2, Menu.Count);
		// After logoff the menu items stay but their commands are gone, so each click finds no
		// handler and returns false.
		Assert.All(Menu, item => Assert.False(app.Click(item)));

		app.Logon();
		Assert.Equal(2, Menu.Count);
		Assert.Equal(2, Toolbar.Count);
	}

	[Fact]
	public void MissingIconStopsLogonBeforeItsToolbarButton()
	{
		File.Copy(Path.Combine(bin, "SmBizcard.ico"), Path.Combine(folder, "SmBizcard.ico"));
		// The icon folder now holds only SmBizcard.ico, so logon throws partway: both menu items
		// and the second command are already in place, but only the first toolbar button is.
		Install.Main(new[] { folder, folder });

		Assert.Throws<FileNotFoundException>(() => app.Logon());
		Assert.Equal(new[] { "BizCard", "BizCard Setting" }, Menu.Select(item => item.Caption));
		Assert.True(app.Click(Menu[1]));
		Assert.Equal(new[] { "BizCard" }, Toolbar.Select(button => button.Caption));
	}

	[Fact]
	public void ToolbarClicksStartTheScannerProgramWithTheirCommands()
	{
		app.Logon();

		app.Click(Toolbar[0]);
		Assert.Equal(new[] { "SmBizcard: ACQUIRE" }, Report(1));
		app.Click(Toolbar[1]);
		Assert.Equal(new[] { "SmBizcard: ACQUIRE", "SmBizcard: SHOWSET" }, Report(2));
	}

	[Fact]
	public void ClickWithoutTheScannerProgram()
	{
		app.Logon();
		File.Delete(Path.Combine(folder, "SmBizcard.exe"));
		// Assert.Throws needs the exact type System.Exception, not a subclass.
		Assert.Throws<Exception>(() => app.Click(Toolbar[0]));

		// With the scanner key gone, both clicks must return without throwing.
		Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\NewSoft");
		app.Click(Toolbar[0]);
		app.Click(Toolbar[1]);
	}

	private string[] Report(int lines)
	{
		string log = Path.Combine(folder, "SmBizcard.log");
		// Polls up to 100 times at 100 ms for the log to reach the expected line count, since it
		// may appear after Click returns; after a timeout the read below throws or the assert
		// fails.
		for (int wait = 0; wait < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < lines); wait++)
			Thread.Sleep(100);
		return File.ReadAllLines(log);
	}
}
