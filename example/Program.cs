// Does the host's part: loads the plug-in, logs on, clicks each toolbar button, logs off, logs on
// again and unloads, printing the Tools menu and the contact toolbar along the way.
using System;
using System.Threading;
using Act.UI;
using Act.UI.Core;

public static class Program
{
	public static void Main()
	{
		ActApplication app = new ActApplication();
		IPlugin plugin = new CS_App_Simple01.BizCardPlugin();
		plugin.OnLoad(app);

		app.Logon();
		Print(app, "after logon");
		foreach (CommandBarControl button in app.Explorer.CommandBarCollection["Contact Detail Toolbar"].ControlCollection)
		{
			Console.WriteLine("click " + button.Caption);
			app.Click(button);
			Thread.Sleep(500);
		}
		app.Logoff();
		Print(app, "after logoff");
		app.Logon();
		Print(app, "after second logon");
		plugin.OnUnLoad();
	}

	private static void Print(ActApplication app, string when)
	{
		Console.WriteLine(when + ":");
		foreach (CommandBarControl item in app.Explorer.CommandBarCollection["Connected Menus"].ControlCollection["act-ui://com.act/application/menu/tools"].SubItems)
			Console.WriteLine("  Tools menu: " + item.Caption + " " + item.Command);
		foreach (CommandBarControl button in app.Explorer.CommandBarCollection["Contact Detail Toolbar"].ControlCollection)
			Console.WriteLine("  Toolbar: " + button.Caption + " " + button.Command + " icon " + button.Icon.Size);
	}
}
