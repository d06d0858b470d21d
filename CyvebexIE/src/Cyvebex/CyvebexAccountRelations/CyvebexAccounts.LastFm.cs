namespace Cyvebex.LastFm
{
    public class CyvebexAccountLastFm : CyvebexPlaceAccountBase
    {
        public CyvebexAccountLastFm()
        {
            this.Provider = Provider.Lastfm;
        }
    }
}
