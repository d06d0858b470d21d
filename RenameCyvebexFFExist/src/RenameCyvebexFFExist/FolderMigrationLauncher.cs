/*
 * Entry point: calls RenameCyvebex.ChangeFolderName once and discards any exception, so failures
 * end the process silently.
 */
using System;
namespace RenameCyvebexFFExist
{
    class FolderMigrationLauncher
    {
        [STAThreadAttribute]
        static void Main(string[] args)
        {
            try
            {
                RenameCyvebex r = new RenameCyvebex();
                r.ChangeFolderName();

               
            }
            catch
            {
            }
        }
    }
}
