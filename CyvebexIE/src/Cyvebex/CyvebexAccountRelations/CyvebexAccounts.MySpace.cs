namespace Cyvebex.MySpace
{
    public class CyvebexAccountMySpace : CyvebexPlaceAccountBase
    {
        public CyvebexAccountMySpace()
        {
            this.Provider = Provider.MySpace;
        }
    }
}
