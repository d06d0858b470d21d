namespace Cyvebex
{
    /// <summary>
    /// Opens a place's pages in the browser, signed in to its account.
    /// </summary>
    public interface BrowserNavigation
    {
        void Navigate(string strURL, string strBarHost, string strViewType, string strInbox, string strARKey);
        void NavigateForgotPassword(string strURL, string strAccount);
    }
}
