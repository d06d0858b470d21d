namespace Cyvebex.Hi5
{
    public class CyvebexAccountHi5 : CyvebexPlaceAccountBase
    {
        public CyvebexAccountHi5()
        {
            this.Provider = Provider.Hi5;
        }
    }
}
