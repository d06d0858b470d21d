using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace Cyvebex.Tests
{
    // Runs on the registry that check.sh points at a temporary folder (HOME, MONO_REGISTRY_PATH).
    public class HelperProgramsTests
    {
        static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static string OpenIEWith(string lastUserLogin)
        {
            string dir = TempDir();
            string outFile = Path.Combine(dir, "url.txt");
            File.WriteAllText(Path.Combine(dir, "iexplore"), "#!/bin/sh\necho \"$@\" > " + outFile + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(dir, "iexplore")).WaitForExit();
            RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Cyvebex");
            if (lastUserLogin == null) key.DeleteValue("LastUserLogin", false); else key.SetValue("LastUserLogin", lastUserLogin);
            key.Close();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            try { new OpenNewIE.OpenIE(); }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
            for (int i = 0; i < 100 && !File.Exists(outFile); i++) Thread.Sleep(50);
            Thread.Sleep(100);
            return File.ReadAllText(outFile).Trim();
        }

        [Fact]
        public void OpenNewIE_OpensTheUninstallPageForLastUserLogin()
        {
            Assert.Equal("http://dev.cyvebex.example/uninstall.html?username=jane", OpenIEWith("jane"));
            Assert.Equal("http://dev.cyvebex.example/uninstall.html?username=", OpenIEWith(null));
        }

        static string InstallDirNew(string root)
        {
            string oldDir = Path.Combine(root, "New");
            Directory.CreateDirectory(Path.Combine(oldDir, "Flex"));
            File.WriteAllText(Path.Combine(oldDir, "Flex", "m.swf"), "swf");
            RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Cyvebex");
            key.SetValue("InstallDirNew", oldDir);
            key.Close();
            return oldDir;
        }

        [Fact]
        public void RenameCyvebexFFExist_MovesInstallDirNewToCyvebex()
        {
            string root = TempDir();
            string oldDir = InstallDirNew(root);

            new RenameCyvebexFFExist.RenameCyvebex().ChangeFolderName();

            Assert.Equal("swf", File.ReadAllText(Path.Combine(root, "Cyvebex", "Flex", "m.swf")));
            Assert.False(Directory.Exists(oldDir));
            RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Cyvebex");
            Assert.Equal(Path.Combine(root, "Cyvebex"), Path.GetFullPath(((string)key.GetValue("InstallDir")).Replace('\\', '/')));
            key.Close();

            // a copy that fails (a file stands where the Flex folder must go) keeps the old folder
            root = TempDir();
            oldDir = InstallDirNew(root);
            Directory.CreateDirectory(Path.Combine(root, "Cyvebex"));
            File.WriteAllText(Path.Combine(root, "Cyvebex", "Flex"), "file");
            Record.Exception(() => new RenameCyvebexFFExist.RenameCyvebex().ChangeFolderName());
            Assert.Equal("swf", File.ReadAllText(Path.Combine(oldDir, "Flex", "m.swf")));
        }

        [Fact]
        public void UnRegister_DeletesTheIconsOfTheIEExtensionKey()
        {
            const string strKey = "SOFTWARE\\Microsoft\\Internet Explorer\\Extensions\\{AE07101B-6902-0272-AF68-0333EA26E114}";
            RegistryKey key = Registry.LocalMachine.CreateSubKey(strKey);
            key.SetValue("Icon", "cyvebex.ico");
            key.SetValue("HotIcon", "cyvebex.ico");
            key.SetValue("ButtonText", "Cyvebex");
            key.Close();

            new UnRegister.ClassRegasm();

            key = Registry.LocalMachine.OpenSubKey(strKey);
            Assert.Equal(new[] { "ButtonText" }, key.GetValueNames());
            key.Close();
        }
    }
}
