namespace Cyvebex.LinkedIn
{
    public class CyvebexAccountLinkedIn : CyvebexPlaceAccountBase
    {
        public CyvebexAccountLinkedIn()
        {
            this.Provider = Provider.LinkedIn;
        }
    }
}
