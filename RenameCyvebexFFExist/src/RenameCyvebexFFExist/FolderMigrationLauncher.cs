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
                RemaneCyvebex r = new RemaneCyvebex();
                r.ChangeFolderName();

               
            }
            catch
            {
            }
        }
    }
}
