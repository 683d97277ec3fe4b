/*
 * Adds two commands to the host CRM's Tools menu and its Contact Detail Toolbar after logon, and
 * takes them down again before logoff. Each command starts an external executable with either an
 * ACQUIRE or a SHOWSET argument. OnLoad keeps the application object and subscribes to logon and
 * logoff. AddMenuItem registers each URN as a named command, so the menu button and the toolbar
 * button both dispatch to Acquire or SetDlg. Install folders come from HKLM registry values, and
 * processes start through kernel32 CreateProcess using the structs declared at the end of the
 * file.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Act.UI;
using Act.UI.Agent;
using Act.UI.Core;
using Act.Framework;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Drawing;

namespace CS_App_Simple01
{
	/// <summary>
	/// PlugInです。
	/// </summary>
	public class BizCardPlugin : IPlugin
	{	
		/// <summary>
		/// Set in OnLoad. Every other member reads it, so none of them works before OnLoad has run.
		/// </summary>
		private ActApplication ActApp;

		public BizCardPlugin()
		{
		}

		public void OnLoad(ActApplication APP)
		{
			ActApp = APP;

			// メニュー追加
			APP.AfterLogon += new System.EventHandler(this.AfterLogon);
			APP.BeforeLogoff += new System.EventHandler(this.BeforeLogoff);
		}
		public void OnUnLoad()
		{
		}

		#region ------------- ACT!メニュー処理 -------------
		private void AfterLogon(object Sender, System.EventArgs e)
		{
			// The URN is both the command name registered with the host and the key of the menu
			// and toolbar controls. Its last segment is cut off by GetParentControlURN to find the
			// Tools menu.
			AddMenuItem("act-ui://com.act/application/menu/tools/Test", "BizCard", new CommandHandler(this.Acquire));
			AddMenuItem("act-ui://com.act/application/menu/tools/Test1", "BizCard Setting", new CommandHandler(this.SetDlg));
			// Paired with the unsubscribe in BeforeLogoff, so repeated logon cycles don't stack
			// handlers.
			ActApp.ActFramework.Database.BeforeDatabaseLock +=new Act.Framework.Database.DatabaseLockHandler(this.BeforeDatabaseLock);
		}

		private void BeforeLogoff(object Sender, System.EventArgs e)
		{
			// Each call revokes the command for the URN and removes its toolbar button.
			RemoveToolBarItem("act-ui://com.act/application/menu/tools/Test");
			RemoveToolBarItem("act-ui://com.act/application/menu/tools/Test1");
			ActApp.ActFramework.Database.BeforeDatabaseLock -=new Act.Framework.Database.DatabaseLockHandler(this.BeforeDatabaseLock);
		}
		
		/// <summary>
		/// Subscribed at logon but does nothing with the lock information.
		/// </summary>
		public void BeforeDatabaseLock(object obj, Act.Framework.Database.DatabaseLockInformation LockInfo)
		{


		}
		/// <summary>
		/// Needs HKLM\SOFTWARE\ACT\Install to exist. If the key is absent, it shows a message and
		/// adds no menu item, toolbar button or command registration.
		/// </summary>
		private void AddMenuItem(string urn, string MenuText , CommandHandler Handler)
		{

			Microsoft.Win32.RegistryKey key;
			key=Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ACT\Install",false);
			if(key==null)
			{
				MessageBox.Show("No found Regeidt for ACT!");
				return;
			}


			// Removing an existing entry first keeps a later logon from adding a second menu item
			// under the same URN.
			if(MenuItemExists(urn))

				RemoveMenuItem(urn);

	
			//add MenuItem

			Act.UI.Core.CommandBarControl parent;

			
			parent = ActApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[GetParentControlURN(urn)];

			CommandBarButton menuButton;
			menuButton = new CommandBarButton(MenuText, MenuText, null, urn, null, null);
			menuButton.DisplayStyle = CommandBarControl.ItemDisplayStyle.Text;

			// This binds the URN to the handler. The buttons carry only the URN, so clicks reach
			// the handler through this registration.
			ActApp.RegisterCommand(urn,Handler, Act.UI.RegisterType.Named);
			
			parent.AddSubItem(menuButton);



			//new toolbar 
			System.Drawing.Icon icon;
			Act.UI.Core.CommandBar toolbar;
			Act.UI.Core.CommandBarButton toolBarButton;

		

			String path = (string)key.GetValue("InstallPath");
			key.Close();

			String iconPath;
			// The icon is chosen by display text: "BizCard" gets SmBizcard.ico and any other text
			// gets BCRSet.ico, both from the install folder.
			if(MenuText=="BizCard")
			{
				iconPath = path + @"\SmBizcard.ico";
			}
			else
			{
				iconPath = path + @"\BCRSet.ico";
			}

			// The Icon constructor throws if the file is missing, and by then the menu item and
			// command are already in place.
			icon = new System.Drawing.Icon(iconPath);
			toolbar = ActApp.Explorer.CommandBarCollection["Contact Detail Toolbar"];	
			toolBarButton = new CommandBarButton(MenuText, MenuText, null, urn, icon);

			// The toolbar button shares the URN, so RemoveToolBarItem finds it by the same key.
			toolbar.ControlCollection.Add(toolBarButton);
	
		}

		private bool MenuItemExists(string urn)
		{
			// The lookup is by URN, and a null result means no such control exists.
			return ActApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[urn] !=null;
		}

		private string GetParentControlURN(string urn)
		{
			// Keeps everything before the last slash. A URN with no slash gives -1, and Substring
			// then throws.
			return urn.Substring(0, (urn.LastIndexOf("/")));
		}

		private void RemoveMenuItem(string urn)
		{
			Act.UI.Core.CommandBarControl oldmenuitem;
			Act.UI.Core.CommandBarControl parent;
			
			oldmenuitem = ActApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[urn];
			parent = ActApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[GetParentControlURN(urn)];

			parent.RemoveSubItem(oldmenuitem);}

			private void RemoveToolBarItem(String urn)
			{
 			
				ActApp.RevokeCommand(urn);

				Act.UI.Core.CommandBarControl oldtoolitem;
				oldtoolitem = ActApp.Explorer.CommandBarCollection["Contact Detail Toolbar"].ControlCollection[urn];

				ActApp.Explorer.CommandBarCollection["Contact Detail Toolbar"].ControlCollection.Remove(oldtoolitem);

			}
		#endregion	
		#region ------------- 
		/// <summary>
		/// The argument is ignored. The method reads the Path value, builds a command line such as
		/// "\"C:\X\SmBizcard.exe\" ACQUIRE" and starts it. If the key is missing, nothing happens.
		/// </summary>
		private void Acquire(String sDummy)
		{
			Microsoft.Win32.RegistryKey NewSoftKey;
			NewSoftKey=Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\NewSoft\Presto! BizCard 6",false);
			if	(NewSoftKey!=null)
			{
				String path;
				String exe_path;
				path = (string) NewSoftKey.GetValue("Path"); 
				exe_path= path + @"\SmBizcard.exe"; 
				NewSoftKey.Close(); 
				// Quoting keeps a path that contains spaces together as one program name.
				string lpcmdline = "\"" + exe_path + "\" ACQUIRE"; 
			
				STARTUPINFO csi ;
				PROCESS_INFORMATION cpi ;

				csi= default(STARTUPINFO);
				cpi=default(PROCESS_INFORMATION);
				// cb must hold the struct size before CreateProcess accepts it.
				csi.cb=Marshal.SizeOf(csi);

				if(CreateProcess(null,new StringBuilder(lpcmdline),null,null,false,0,null,null,ref csi,ref cpi) ==false)
				{
					throw new Exception("调用失败");
			
				}

				uint code=0;
				GetExitCodeProcess(cpi.hProcess,ref code);
				// Both handles returned in PROCESS_INFORMATION are closed here, and the child
				// process keeps running after that.
				CloseHandle(cpi.hProcess);
				CloseHandle(cpi.hThread);
			
			}
		}	
		/// <summary>
		/// Same flow as Acquire, but it passes SHOWSET instead of ACQUIRE.
		/// </summary>
		private void SetDlg(String sDummy)
		{
			Microsoft.Win32.RegistryKey NewSoftKey;
			NewSoftKey=Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\NewSoft\Presto! BizCard 6",false);
			if	(NewSoftKey!=null)
			{
				String path;
				String exe_path;
				path = (string) NewSoftKey.GetValue("Path"); 
				exe_path= path + @"\SmBizcard.exe"; 
				NewSoftKey.Close(); 
				string lpcmdline = "\"" + exe_path + "\" SHOWSET";
			
				STARTUPINFO csi ;
				PROCESS_INFORMATION cpi ;
				csi= default(STARTUPINFO);
				cpi=default(PROCESS_INFORMATION);
				csi.cb=Marshal.SizeOf(csi);
				if(CreateProcess(null,new StringBuilder(lpcmdline),null,null,false,0,null,null,ref csi,ref cpi) ==false)
				{
					throw new Exception("调用失败");
			
				}

				uint code=0;
				GetExitCodeProcess(cpi.hProcess,ref code);
				CloseHandle(cpi.hProcess);
				CloseHandle(cpi.hThread);
			
			}
		}
		#endregion

	
		[DllImport("User32.dll")]
		private static extern IntPtr FindWindow(string lpClassName,
			string lpWindowName);
		[DllImport("User32.dll")]
		private static extern int SendMessage(
			IntPtr hWnd, // handle to destination window
			int Msg, // message
			IntPtr wParam, // first message parameter
			string lParam // second message parameter
			);
//--------------------------------
		[DllImport("kernel32.dll",CharSet=CharSet.Ansi)]
		public static extern bool CreateProcess(
			StringBuilder lpApplicationName,
			StringBuilder lpCommandLine,
			SECURITY_ATTRIBUTES lpProcessAttributes ,
			SECURITY_ATTRIBUTES lpThreadAttributes ,
			bool bInheritHandles,
			int dwCreationFlags ,
			StringBuilder lpEnvironment ,
			StringBuilder lpCurrentDirectory ,
			ref STARTUPINFO lpStartupInfo,
			ref PROCESS_INFORMATION lpProcessInformation);

		[DllImport("KERNEL32.DLL")]
		public static extern uint WaitForSingleObject(IntPtr hHandle,uint dwMilliseconds);
		[DllImport("KERNEL32.DLL")]
		public static extern bool CloseHandle(IntPtr hObject);

		[DllImport("kernel32.dll",CharSet=CharSet.Ansi)]
		private static extern bool GetExitCodeProcess(IntPtr hProcess , ref uint lpExitCode);

	}
}


/// <summary>
/// CreateProcess fills this with the new process and thread handles and their IDs.
/// </summary>
public struct PROCESS_INFORMATION
{
	public IntPtr hProcess ;
	public IntPtr hThread ;
	public int dwProcessId ;
	public int dwThreadId ;
}

/// <summary>
/// Passed as null here, and because it is a class, null marshals as a null pointer.
/// </summary>
[StructLayout (LayoutKind.Sequential)]
public class SECURITY_ATTRIBUTES
{
	public int nLength ;
	public string lpSecurityDescriptor ;
	public bool bInheritHandle ;
 

}


/// <summary>
/// Zeroed except for cb, so the child starts with the default window settings and standard handles.
/// </summary>
public  struct STARTUPINFO
{
	public int cb ;
	public string lpReserved ;
	public string lpDesktop ;
	public int lpTitle ;
	public int dwX ;
	public int dwY ;
	public int dwXSize ;
	public int dwYSize ;
	public int dwXCountChars ;
	public int dwYCountChars ;
	public int dwFillAttribute ;
	public int dwFlags ;
	public int wShowWindow ;
	public int cbReserved2 ;
	public byte lpReserved2 ;
	public IntPtr hStdInput ;
	public IntPtr hStdOutput ;
	public IntPtr hStdError ;
}
