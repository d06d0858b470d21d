/*
 * Moves an install folder to a new path ending in Cyvebex and records that path in the registry.
 * ChangeFolderName reads InstallDirNew from HKLM\SOFTWARE\Cyvebex, or uses a Gathera folder under
 * common application data when that key is absent. It then derives the target path, copies the old
 * tree with CopyAll, writes InstallDir through createRegister, and deletes the old folder last. A
 * copy failure therefore leaves the registry and the old folder unchanged.
 */
using System;
using Microsoft.Win32;
using System.Data;
using System.IO;


namespace RenameCyvebexFFExist
{
    /// <summary>
    /// Summary description for RenameCyvebex.
    /// </summary>
    public class RenameCyvebex
    {
        public RenameCyvebex()
        {
            
        }


        public void ChangeFolderName()
        {
            string strPcDirTmp = string.Empty;
            RegistryKey hklm = Registry.LocalMachine;
            hklm = hklm.OpenSubKey("SOFTWARE\\Cyvebex", true);
            if (hklm != null)
                hklm.Close();

            hklm = Registry.LocalMachine;
            hklm = hklm.OpenSubKey("SOFTWARE\\Cyvebex");
            
            if (hklm != null)
            {
                // A missing value ends the method with nothing copied; an empty string passes
                // through and is then skipped by the length check below.
                strPcDirTmp = (string)hklm.GetValue("InstallDirNew");
                if (strPcDirTmp == null)
                    return;
                if (strPcDirTmp.Length > 0)
                    strPcDirTmp = strPcDirTmp.TrimEnd(Convert.ToChar(@"\"));
            }
            else
                strPcDirTmp = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Gathera\";
            if (hklm != null)
                hklm.Close();
            if (strPcDirTmp.Length > 0)
            {
                strPcDirTmp = strPcDirTmp.TrimEnd(Convert.ToChar(@"\"));
                // Drops the last three characters of the trimmed path and appends \Cyvebex, so
                // D:\Apps\FooXyz becomes D:\Apps\Foo\Cyvebex; a path shorter than three characters
                // makes Substring throw.
                string strPcDirNew = strPcDirTmp.Substring(0, strPcDirTmp.Length - 3) + @"\" + "Cyvebex";
                Directory.CreateDirectory(strPcDirNew);
                CopyAll(strPcDirTmp, strPcDirNew);
                createRegister(strPcDirNew);
                // This step runs only after the copy and the registry write succeed; any failure
                // is ignored, so the old folder may remain.
                try
                {
                    if (Directory.Exists(strPcDirTmp) == true)
                        Directory.Delete(strPcDirTmp, true);
                }
                catch
                {
 
                }
            }
        }

        /// <summary>
        /// Opens the key for writing, or creates it when absent, and stores the directory under
        /// InstallDir, a different value from the InstallDirNew that ChangeFolderName reads.
        /// </summary>
        private void createRegister(string strDirectory)
        {
            RegistryKey hklm = Registry.LocalMachine;

            hklm = hklm.OpenSubKey("SOFTWARE\\Cyvebex", true);

            if (hklm == null)
            {
                hklm = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Cyvebex");

            }
            hklm.SetValue("InstallDir", strDirectory);
            hklm.Close();
        }
        /// <summary>
        /// Creates the target when needed and copies every file, overwriting existing ones, then
        /// recurses into each subfolder; exceptions are rethrown to the caller.
        /// </summary>
        public static void CopyAll(string strsource, string strtarget)
        {
           
            DirectoryInfo source = new DirectoryInfo(strsource); 
            DirectoryInfo target = new DirectoryInfo(strtarget);

             
            try
            {
                if (Directory.Exists(target.FullName) == false)
                {
                    Directory.CreateDirectory(target.FullName);
                }

                 //Copy each file into it’s new directory.
                foreach (FileInfo fi in source.GetFiles())
                {
                    // Files with this exact name are skipped in every folder the recursion visits.
                    if (fi.Name != "RenameCyvebexFFExist.exe")
                    fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
                }

                // Copy each subdirectory using recursion.
                foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
                {
                    try
                    {
                        DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                        string copySourceSubDir = diSourceSubDir.FullName;
                        string copyTargetSubDir = nextTargetSubDir.FullName;

                        copySourceSubDir = copySourceSubDir.TrimEnd(Convert.ToChar(@"\"));
                        copyTargetSubDir = copyTargetSubDir.TrimEnd(Convert.ToChar(@"\"));

                        CopyAll(copySourceSubDir, copyTargetSubDir);
                    }
                    catch (Exception exSubDir)
                    {
                        throw;
                    }
                }
 
            }
            catch (Exception ex)
            {
                throw;
            }
        }


    }
}
