namespace Cyvebex.Google
{
    public class CyvebexAccountGoogle : CyvebexPlaceAccountBase
    {
        public CyvebexAccountGoogle()
        {
            this.Provider = Provider.Google;
        }
    }
}
