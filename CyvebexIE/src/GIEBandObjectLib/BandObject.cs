using System.Windows.Forms;

namespace GIEBandObjectLib
{
    /// <summary>
    /// Base of an explorer bar (band) hosted by Internet Explorer: IE hands it the browser by SetSite.
    /// </summary>
    public class BandObject : UserControl
    {
        public SHDocVw.WebBrowserClass Explorer = null;
        public string Title = "";

        public virtual void SetSite(object pUnkSite)
        {
            Explorer = pUnkSite as SHDocVw.WebBrowserClass;
        }
    }
}
