using System.IO;

namespace Cyvebex
{
    /// <summary>
    /// The Flash control that plays the add-in's movies from its own folder.
    /// </summary>
    public class CyvebexFlashPlayer : AxShockwaveFlashObjects.AxShockwaveFlash
    {
        /// <param name="strMovie">Movie path under the add-in's folder, such as \Flex\CyvebexPlaces.swf</param>
        public void Init(string strMovie)
        {
            string strFolder = Path.GetDirectoryName(typeof(CyvebexFlashPlayer).Assembly.Location);
            LoadMovie(0, strFolder + strMovie);
        }

        public void Term()
        {
            StopPlay();
        }
    }
}
