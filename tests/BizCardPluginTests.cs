using System;
using System.IO;
using System.Linq;
using Act.UI;
using Act.UI.Core;
using Xunit;

public class BizCardPluginTests
{
	private const string Tools = "act-ui://com.act/application/menu/tools";
	private readonly ActApplication app = new ActApplication();
	private readonly string bin = AppDomain.CurrentDomain.BaseDirectory;

	public BizCardPluginTests()
	{
		Install.Main(new[] { bin });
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
		Assert.All(Menu, item => Assert.False(app.Click(item)));

		app.Logon();
		Assert.Equal(2, Menu.Count);
		Assert.Equal(2, Toolbar.Count);
	}

	[Fact]
	public void MissingIconStopsLogonBeforeItsToolbarButton()
	{
		string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
		File.Copy(Path.Combine(bin, "SmBizcard.ico"), Path.Combine(folder, "SmBizcard.ico"));
		Install.Main(new[] { folder });

		Assert.Throws<FileNotFoundException>(() => app.Logon());
		Assert.Equal(new[] { "BizCard", "BizCard Setting" }, Menu.Select(item => item.Caption));
		Assert.True(app.Click(Menu[1]));
		Assert.Equal(new[] { "BizCard" }, Toolbar.Select(button => button.Caption));
	}
}
