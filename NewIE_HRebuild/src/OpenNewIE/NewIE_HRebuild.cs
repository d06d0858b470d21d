/*
 * Reads the last user login from the current user's registry, appends it to an uninstall page URL,
 * and opens that URL in Internet Explorer. Main only constructs OpenIE, whose constructor does all
 * the work.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace OpenNewIE
{
	class StartupProgram
	{
		[STAThread]
		static void Main(string[] args)
		{
			OpenIE opener = new OpenNewIE.OpenIE();
		}
	}
	
	public class OpenIE
	{
		public OpenIE()
		{
			string cyvebexLinkTo = ReadRegisterLastUserLogin();
			if(cyvebexLinkTo.Length == 0) {
				cyvebexLinkTo = "http://dev.cyvebex.example/uninstall.html?username=";
			}
			try {
				ProcessStartInfo si = new ProcessStartInfo("iexplore", cyvebexLinkTo);
				Process p = new Process();
				p.StartInfo = si;
				p.Start();
			} catch {
				// Used when starting iexplore throws; the URL then goes to the shell's default
				// handler.
				Process.Start(cyvebexLinkTo);
			}
		}
		
		private string ReadRegisterLastUserLogin() {
			string result = "http://dev.cyvebex.example/uninstall.html?username=";
			RegistryKey aKey = null;
			try {				
				// If the key is missing, OpenSubKey returns null and GetValue throws, so the catch
				// returns the bare URL.
				aKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Cyvebex", true);				
				string lastUserLoginKeyName = "LastUserLogin";
				
				string LastUserLogin = (string)aKey.GetValue(lastUserLoginKeyName);
				// A missing or empty value leaves the URL ending in "username=".
				if(LastUserLogin!= null && LastUserLogin.Length > 0) {
					result += LastUserLogin;				
				}
				aKey.Close();									
			} catch(Exception ex) {
				if(aKey != null) {
					aKey.Close();
				}
			}	
			return result;
		}
		
	}
}
