// Stand-in for the CRM host program's SDK, which is not on these machines: only the members that
// the plug-in and the example call. It keeps the command bars and the registered commands, raises
// logon and logoff, and runs a control's command when it is clicked.
using System;
using System.Collections.Generic;
using System.Drawing;
using Act.UI.Core;

namespace Act.UI
{
	public interface IPlugin
	{
		void OnLoad(ActApplication APP);
		void OnUnLoad();
	}

	public delegate void CommandHandler(string urn);

	public enum RegisterType { Named }

	public class ActApplication
	{
		private readonly Dictionary<string, CommandHandler> commands = new Dictionary<string, CommandHandler>();

		public event EventHandler AfterLogon;
		public event EventHandler BeforeLogoff;
		public Act.Framework.ActFramework ActFramework { get; } = new Act.Framework.ActFramework();
		public Act.UI.Agent.Explorer Explorer { get; } = new Act.UI.Agent.Explorer();

		public void RegisterCommand(string urn, CommandHandler handler, RegisterType type)
		{
			commands[urn] = handler;
		}

		public void RevokeCommand(string urn)
		{
			commands.Remove(urn);
		}

		public void Logon()
		{
			AfterLogon?.Invoke(this, EventArgs.Empty);
		}

		public void Logoff()
		{
			BeforeLogoff?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Runs the command registered under the control's URN, handing it that URN; false when none is.
		/// </summary>
		public bool Click(CommandBarControl control)
		{
			CommandHandler handler;
			if (!commands.TryGetValue(control.Command, out handler))
				return false;
			handler(control.Command);
			return true;
		}
	}
}

namespace Act.UI.Agent
{
	public class Explorer
	{
		public Dictionary<string, CommandBar> CommandBarCollection { get; } = new Dictionary<string, CommandBar>
		{
			{ "Connected Menus", new CommandBar(new CommandBarControl("Tools", "act-ui://com.act/application/menu/tools")) },
			{ "Contact Detail Toolbar", new CommandBar() },
		};
	}
}

namespace Act.UI.Core
{
	public class CommandBar
	{
		public CommandBarControlCollection ControlCollection { get; } = new CommandBarControlCollection();

		public CommandBar(params CommandBarControl[] controls)
		{
			ControlCollection.AddRange(controls);
		}
	}

	public class CommandBarControlCollection : List<CommandBarControl>
	{
		/// <summary>
		/// The control with this URN at any depth, or null.
		/// </summary>
		public CommandBarControl this[string urn]
		{
			get
			{
				foreach (CommandBarControl control in this)
				{
					CommandBarControl found = control.Command == urn ? control : control.SubItems[urn];
					if (found != null)
						return found;
				}
				return null;
			}
		}
	}

	public class CommandBarControl
	{
		public enum ItemDisplayStyle { Text }

		public string Caption { get; }
		public string Command { get; }
		public Icon Icon { get; protected set; }
		public ItemDisplayStyle DisplayStyle { get; set; }
		public CommandBarControlCollection SubItems { get; } = new CommandBarControlCollection();

		public CommandBarControl(string caption, string command)
		{
			Caption = caption;
			Command = command;
		}

		public void AddSubItem(CommandBarControl item)
		{
			SubItems.Add(item);
		}

		public void RemoveSubItem(CommandBarControl item)
		{
			SubItems.Remove(item);
		}
	}

	public class CommandBarButton : CommandBarControl
	{
		public CommandBarButton(string caption, string text, Image image, string command, Icon icon, object tag = null)
			: base(caption, command)
		{
			Icon = icon;
		}
	}
}

namespace Act.Framework
{
	public class ActFramework
	{
		public Database.DatabaseManager Database { get; } = new Database.DatabaseManager();
	}
}

namespace Act.Framework.Database
{
	public class DatabaseLockInformation
	{
	}

	public delegate void DatabaseLockHandler(object sender, DatabaseLockInformation lockInfo);

	public class DatabaseManager
	{
		public event DatabaseLockHandler BeforeDatabaseLock;
	}
}
