using System;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;
using System.Reflection;

namespace UnRegister
{
	class Program
	{
		[STAThread]

		static void Main(string[] args)
		{

			ClassRegasm cs = new ClassRegasm();

		}
	}

	public class ClassRegasm
	{
		public ClassRegasm()
		{
			desinstalar();
		}

		public void desinstalar()
		{
			try 
			{

				//Load your assembly
				string strDLLFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System) + @"\Esaya\Cyvebex\CyvebexIE.dll";
				strDLLFilePath = strDLLFilePath.Replace("system32\\","");
				DirectoryInfo di = new DirectoryInfo(strDLLFilePath);

				


					RegistrationServices RegSvcs = new RegistrationServices(); 
					DeleteSubKey();

					Assembly asmEx=Assembly.LoadFile(strDLLFilePath);
					try
					{
						RegSvcs.UnregisterAssembly(asmEx);
						
					}
					catch 
					{
						

					}
			}
			catch 
			{
						

			}
						

		}

		private void DeleteSubKey() 
		   {
			   try 
			   {
				RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\\Microsoft\\Internet Explorer\\Extensions\\{AE07101B-6902-0272-AF68-0333EA26E114}", true); //true, this key will be writable
				rk.DeleteValue("Icon", false);
				rk.DeleteValue("HotIcon", false);
			
				rk.Close();
		   
			   }
			   catch (Exception err) 
			   {
				   err.ToString();



			   }
	   }
	}
}
