/*
 * Drives an embedded Internet Explorer control for one account. ShowDestination turns the pending
 * destination string into a provider-specific URL or start page and sets userAccount.Action.
 * Explorer_DocumentComplete then reacts to each finished page according to that Action, which
 * works as shared state: "Navigate" and "Login" allow the Yahoo sign-in fill, "Share" re-runs
 * CyvebexShare on completed pages until a provider step clears it, and "messageContact" drives a
 * Google contact click. The share helpers fill compose forms with fixed text by walking the DOM or
 * running script in the page, and several start timerupdatePage or count page loads in
 * userAccount.Step before acting. DOM failures are caught and become false results or silent
 * returns instead of exceptions.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using System.Net;

using System.Collections;





namespace Cyvebex
{
    public partial class NavigateIEControl : UserControl, BrowserNavigation
    {
        /// <summary>
        /// Chooses what the browser loads next from _strDestURL and the account's provider. A
        /// non-empty destination is rewritten per provider first: a "left|right" pair becomes a
        /// message-view URL for AOL, Yahoo and Windows Live, and a Google "#compose&amp;" link
        /// becomes a messageContact action that returns early. The special share token opens the
        /// provider's compose page with Action "Share", and anything else is shown as a plain
        /// navigation. An empty destination sets Action "Login" and shows the provider's start
        /// page; a provider with no case in the switch gets no page at all.
        /// </summary>
        private void ShowDestination()
        {
            EnableClickSound();

            if (_strDestURL.Length > 0)
            {
                // Navigate is set before the rewrites because they do not set Action themselves;
                // the Google compose branch and the share branch replace it afterwards.
                userAccount.Action = "Navigate";
                // Only the first '|' splits the value. Example: "Sent Items|123" gives folder
                // "Sent Items", which contains "Sent" and so is shortened to "Sent", and uid
                // "123", producing STR_AOL_SHOWMESSAGE + "Sent&uid=1.123".
                if ((userAccount.Provider == Provider.Aol) &&
                        (_strDestURL.IndexOf("|") != -1))
                {
                    string strFolder;
                    string strUID;
                    strFolder = _strDestURL.Substring(0, _strDestURL.IndexOf("|"));
                    if (strFolder.IndexOf("Sent") > -1)
                    {
                        strFolder = "Sent";
                    }
                    strUID = _strDestURL.Substring(_strDestURL.IndexOf("|") + 1);
                    _strDestURL = STR_AOL_SHOWMESSAGE + strFolder + "&uid=1." + strUID;
                }
                else if ((userAccount.Provider == Provider.Yahoo) &&
                    (_strDestURL.IndexOf("|") != -1))
                {
                    string strMID;
                    string strFolder;

                    int sepPos;

                    // The branch condition already required a '|', so sepPos is found here. The
                    // message id is the text before it and the folder is everything after it.
                    sepPos = _strDestURL.IndexOf("|");
                    strMID = "";
                    if (sepPos != -1)
                    {
                        strMID = _strDestURL.Substring(0, sepPos);
                        // After HttpUtility.UrlEncode, any remaining '+', '/' and '\' characters
                        // are swapped for their percent codes so the id stays one query value. The
                        // folder text is appended without encoding.
                        strFolder = _strDestURL.Substring(sepPos + 1);

                        // URL must be encoded
                        _strDestURL = STR_YAHOO_SHOWMESSAGE_FIRST_PARTS + System.Web.HttpUtility.UrlEncode(strMID).Replace("+", "%2b").Replace("/", "%2f").Replace("\\", "%5c") +
                            STR_YAHOO_SHOWMESSAGE_SECONDS_PARTS + strFolder;
                    }
                }
                else if ((userAccount.Provider == Provider.WindowsLive) &&
                    (_strDestURL.IndexOf("|") != -1))
                {
                    int sepPos;
                    string[] strParts;
                    long nTemp;

                    sepPos = _strDestURL.IndexOf("|");
                    if (sepPos != -1)
                    {
                        // Splitting on every '|' means only the first two parts are used. For
                        // example, "M1|F2" gives ReadMessageId=M1 and FolderID=F2, and any third
                        // part is dropped.
                        strParts = _strDestURL.Split(Convert.ToChar("|"));

                        Random rn = new Random();
                        // Random.Next excludes its upper bound, so n is a ten-digit value from
                        // 1111111111 to 1999999998. A new Random is made on each call.
                        nTemp = rn.Next(1111111111, 1999999999);
                        // A non-blank Domain is prefixed directly to ".mail.live.com" with no
                        // scheme or separator added; a blank one falls back to a fixed host.
                        if (userAccount.Domain.Trim().Length > 0)
                        {
                            _strDestURL = userAccount.Domain + ".mail.live.com/mail/InboxLight.aspx?ReadMessageId=" +
                                strParts[0] + "&" + "FolderID=" + strParts[1] + "&" + "n=" + nTemp.ToString() + "&" + "wa=wsignin1.0";
                        }
                        else
                        {
                            _strDestURL = "http://sn113w.snt113.mail.live.com/mail/InboxLight.aspx?ReadMessageId=" +
                                strParts[0] + "&" + "FolderID=" + strParts[1] + "&" + "n=" + nTemp.ToString() + "&" + "wa=wsignin1.0";
                        }
                    }
                }
                else if ((userAccount.Provider == Provider.Google) &&
                    (_strDestURL.IndexOf("#compose&") != -1))
                {
                    string strTo;
                    // Everything after "#compose&" becomes NameLink. DocumentComplete's
                    // messageContact step later passes it to FindElementClickByHTML.
                    strTo = _strDestURL.Substring(_strDestURL.IndexOf("#compose&") + "#compose&".Length);
                    userAccount.NameLink = strTo;
                    userAccount.Action = "messageContact";
                    // The URL is cut at its first '&' anywhere in the string, not only at the one
                    // after #compose. Example: "base#compose&name" shows "base#compose" and sets
                    // NameLink to "name".
                    _strDestURL = _strDestURL.Substring(0, _strDestURL.IndexOf("&"));
                    m_cyvebexControl.ShowDocument(_strDestURL);
                    // Returning here skips the Navigate reset and the generic ShowDocument below,
                    // so Action stays "messageContact" for DocumentComplete.
                    return;
                }

                if (_strDestURL == "ShareCyvebex")
                {
                    // Share leaves Action at "Share", so each completed page re-enters
                    // CyvebexShare until a provider helper sets Action to "".
                    userAccount.Action = "Share";

                    if (userAccount.Provider == Provider.Aol)
                    {
                        // Clearing bSuccess makes CyvebexShareAOL begin again with its
                        // widget-button click on the next completed page.
                        bSuccess = false;
                        m_cyvebexControl.ShowDocument("http://webmail.aol.com/42951/aol/en-us/Suite.aspx");
                    }

                    else if (userAccount.Provider == Provider.Yahoo)
                    {
                        m_cyvebexControl.ShowDocument("http://us.mg1.mail.yahoo.com/dc/launch?action=compose&To=&intl=us&.intl=us");
                    }

                    else if (userAccount.Provider == Provider.WindowsLive)
                    {
                        long nTemp;
                        Random rn = new Random();

                        // This is the same ten-digit random n as in the read-message rewrite. A
                        // non-blank Domain again replaces the fixed host.
                        nTemp = rn.Next(1111111111, 1999999999);
                        if (userAccount.Domain.Trim().Length > 0)
                        {
                            m_cyvebexControl.ShowDocument(userAccount.Domain + ".mail.live.com/mail/EditMessageLight.aspx?n=" + nTemp.ToString());
                        }
                        else
                        {
                            m_cyvebexControl.ShowDocument("http://sn113w.snt113.mail.live.com/mail/EditMessageLight.aspx?n=" + nTemp.ToString());
                        }
                    }

                    else if (userAccount.Provider == Provider.Flickr)
                    {
                        m_cyvebexControl.ShowDocument("http://www.flickr.com/mail/write");
                    }

                    else if (userAccount.Provider == Provider.MySpace)
                    {
                        // With more than five stored cookies the compose page opens directly;
                        // otherwise STR_MYSPACE is shown instead.
                        if (userAccount.Cookies.Count > 5)
                        {
                            m_cyvebexControl.ShowDocument("http://messaging.myspace.com/index.cfm?fuseaction=mail.composeV2");
                        }
                        else
                        {
                            m_cyvebexControl.ShowDocument(STR_MYSPACE);

                        }
                    }

                    else if (userAccount.Provider == Provider.Hi5)
                    {
                        m_cyvebexControl.ShowDocument("http://www.hi5.com/friend/mail/displayComposeMail.do?newMessage=true");
                    }

                    else if (userAccount.Provider == Provider.Lastfm)
                    {
                        m_cyvebexControl.ShowDocument("http://www.last.fm/inbox/compose");
                    }

                    else if (userAccount.Provider == Provider.YouTube)
                    {
                        {
                            m_cyvebexControl.ShowDocument("http://www.youtube.com/inbox?action_compose=1");
                        }
                    }

                    else if (userAccount.Provider == Provider.Twitter)
                    {
                        m_cyvebexControl.ShowDocument("http://twitter.com/inbox");
                    }

                    else if (userAccount.Provider == Provider.LinkedIn)
                    {
                        m_cyvebexControl.ShowDocument("http://www.linkedin.com/msgToConns?displayCreate=&trk=hb_side_cmpmsg");
                    }

                    else if (userAccount.Provider == Provider.Facebook)
                    {
                        // Emptying NameLink makes CyvebexShareFacebook run its first phase, which
                        // reads the link text from the page before clicking.
                        userAccount.NameLink = "";
                        m_cyvebexControl.ShowDocument("http://www.facebook.com/inbox/?compose=1&subject=You%c2%b4ve+got+to+check+out+Cyvebex&message=Hello%2c%0a%0d%0a%0dI%e2%80%99m+emailing+you+about+Cyvebex.+It%e2%80%99s+a+great+sidebar+app+for+IE+and+Firefox+and+I+love+what+it%e2%80%99s+done+for+my+whole+Web+experience.%0a%0d%0a%0dCyvebex+is+a+great+time+saver%2c+it+will+alert+you+of+events+like+new+messages+and+gives+you+a+live+Newsfeed+of+what+your+friends+are+up+to.+Cyvebex+works+with+AOL%2c+Facebook%2c+Gmail%2c+Hotmail%2fMSN%2c+MySpace%2c+Twitter%2c+Youtube+and+Yahoo!+just+to+name+a+few.");
                    }

                   
                }
                else
                {
                    // Windows Live compose links are rebuilt with a fresh n while any "&to=" tail
                    // is kept. Example: "...EditMessageLight.aspx?n=5&to=x" becomes the chosen
                    // host's EditMessageLight.aspx?n=<new> followed by "&to=x".
                    if ((userAccount.Provider == Provider.WindowsLive) &&
                        (_strDestURL.IndexOf("EditMessageLight") != -1))
                    {
                        string strAddOn = string.Empty;

                        if (_strDestURL.IndexOf("&to=") != -1)
                        {
                            strAddOn = _strDestURL.Substring(_strDestURL.IndexOf("&to="));
                        }

                        long nTemp;
                        Random rn = new Random();

                        nTemp = rn.Next(1111111111, 1999999999);


                        if (userAccount.Domain.Trim().Length > 0)
                        {
                            _strDestURL = userAccount.Domain + ".mail.live.com/mail/EditMessageLight.aspx?n=" + nTemp.ToString() + strAddOn;
                        }
                        else
                        {
                            _strDestURL = "http://sn113w.snt113.mail.live.com/mail/EditMessageLight.aspx?n=" + nTemp.ToString() + strAddOn;

                        }
                    }

                    // This resets Action for every plain navigation, so the page that loads passes
                    // DocumentComplete's Navigate check.
                    userAccount.Action = "Navigate";
                    m_cyvebexControl.ShowDocument(_strDestURL);
                }
            }
            else
            {
                // Login lets DocumentComplete fill the Yahoo login form if the verify page appears
                // after the start page loads.
                userAccount.Action = "Login";
                switch (userAccount.Provider)
                {
                    case Provider.Aol:
                        m_cyvebexControl.ShowDocument(STR_AOL_WEBMAIL);
                        break;
                    case Provider.Yahoo:
                        m_cyvebexControl.ShowDocument(STR_YAHOO_INBOX);
                        break;
                    case Provider.Twitter:
                        m_cyvebexControl.ShowDocument("http://twitter.com/home");
                        break;

                    case Provider.Delicious:
                        // Only the part before '@' is used. Example: account "name@host" gives
                        // STR_DELICIOUS + "name"; an account without '@' is used whole.
                        if (userAccount.Account.IndexOf("@") != -1)
                        {
                            strURLUser = userAccount.Account.Substring(0, userAccount.Account.IndexOf("@"));
                        }
                        else
                        {
                            strURLUser = userAccount.Account;
                        }

                        strURLUser = STR_DELICIOUS + strURLUser;
                        m_cyvebexControl.ShowDocument(strURLUser);
                        break;
                    case Provider.Google:
                        m_cyvebexControl.ShowDocument(strNavigateURL);
                        break;
                    case Provider.WindowsLive:
                        m_cyvebexControl.ShowDocument("http://mail.live.com/mail/mail.aspx?rru=inbox");
                        break;
                    case Provider.Flickr:
                        m_cyvebexControl.ShowDocument("http://flickr.com/");

                        // The refresh timer starts only when a browser exists and this is not the
                        // first Flickr login. bFirstLoginFlickr is cleared either way, so the
                        // second and later logins schedule a refresh.
                        if (m_cyvebexControl.WebBrowser != null)
                        {
                            if (!bFirstLoginFlickr)
                            {
                                timerRefreshPage.Start();
                            }
                        }
                        bFirstLoginFlickr = false;
                        break;
                    case Provider.Facebook:
                        m_cyvebexControl.ShowDocument(strURLFacebook);
                        break;

                    case Provider.Hi5:
                        m_cyvebexControl.ShowDocument(STR_HI5_HOME);
                        break;
                    case Provider.Digg:
                        m_cyvebexControl.ShowDocument("http://digg.com/users/" + userAccount.Account);
                        break;
                    case Provider.LinkedIn:
                        m_cyvebexControl.ShowDocument(STR_LINKEDIN_HOME);
                        break;
                    case Provider.YouTube:
                        m_cyvebexControl.ShowDocument(STR_YOUTUBE);
                        break;
                    case Provider.Lastfm:
                        m_cyvebexControl.ShowDocument("https://www.last.fm/home/");
                        // Same first-login rule as Flickr, without the browser check; the first
                        // Last.fm login skips the refresh and later ones schedule it.
                        if (!_bLoginFirstLastFm)
                        {
                            timerRefreshPage.Start();
                        }
                        _bLoginFirstLastFm = false;
                        break;
                    case Provider.MySpace:
                        if (userAccount.Cookies.Count > 5)
                        {
                            m_cyvebexControl.ShowDocument(STR_MYSPACE);
                        }
                        else
                        {
                            m_cyvebexControl.ShowDocument(STR_MYSPACE);
                        }
                        break;
                    case Provider.Zootoo:
                        m_cyvebexControl.ShowDocument(STR_ZOOTOO);
                        // Zootoo follows the same first-login rule, with its own flag.
                        if (!_bLoginFirstZooToo)
                        {
                            timerRefreshPage.Start();
                        }
                        _bLoginFirstZooToo = false;
                        break;
                    case Provider.Amazon:
                        m_cyvebexControl.ShowDocument(STR_AMAZON);
                        break;
                }
            }
        }

        /// <summary>
        /// Acts as a one-shot reload. The timer stops itself before refreshing, so each Start gives
        /// one refresh. For Flickr and Last.fm with no pending Action, timerupdatePage is started
        /// afterwards. Any failure, such as a missing WebBrowser, is swallowed.
        /// </summary>
        private void timerRefreshPage_Tick(object sender, EventArgs e)
        {
            try
            {
                timerRefreshPage.Stop();

                m_cyvebexControl.WebBrowser.Refresh();
                if ((userAccount.Provider == Provider.Flickr) ||
                    (userAccount.Provider == Provider.Lastfm))
                {
                    if (userAccount.Action == "")
                    {
                        timerupdatePage.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Runs when the embedded browser finishes a document and routes on userAccount.Action, the
        /// provider and the loaded URL. The Share, Google about:blank, Windows Live logout and
        /// messageContact cases form one else-if chain, so only the first match runs. The Yahoo
        /// login check and the YouTube cookie check are evaluated separately. Nothing runs while
        /// WebBrowser is null.
        /// </summary>
        private void Explorer_DocumentComplete(object pDisp, ref object URL)
        {
            if (m_cyvebexControl.WebBrowser != null)
            {
                if ((userAccount.Action == "Navigate") ||
                    (userAccount.Action == "Login"))
                {
                    // The Yahoo form is filled only for Navigate or Login actions and only on the
                    // login_verify page.
                    if ((userAccount.Provider == Provider.Yahoo) &&
                        (((string)URL).IndexOf(@"https://login.yahoo.com/config/login_verify") > -1))
                    {
                        mshtml.HTMLDocument doc = (mshtml.HTMLDocument)(((SHDocVw.WebBrowser)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document);
                        string innerHTML = doc.body.innerHTML;
                        // Credentials are filled only when the body markup contains both the
                        // username and passwd ids; otherwise the page is left alone.
                        if ((innerHTML.IndexOf("id=username") > -1) &&
                            (innerHTML.IndexOf("id=passwd") > -1))
                        {
                            // JavaScriptStringEncode escapes quotes and backslashes in the account
                            // values so they stay inside the single-quoted script literal.
                            execJavaScriptIE("document.getElementById(\"username\").value = '" + System.Web.HttpUtility.JavaScriptStringEncode(userAccount.Account) + "';");
                            execJavaScriptIE("document.getElementById(\"passwd\").value = '" + System.Web.HttpUtility.JavaScriptStringEncode(userAccount.Password) + "';");
                            // The persistent box is unchecked before the first form on the page is
                            // submitted.
                            execJavaScriptIE("document.getElementById(\"persistent\").checked = false;");
                            execJavaScriptIE("document.forms[0].submit();");
                        }
                    }
                }

                if (userAccount.Action == "Share")
                {
                    try
                    {
                        // Both interface views of the same document are passed, because some share
                        // helpers take HTMLDocument and others IHTMLDocument2. Errors from any
                        // helper are swallowed, so the next completed page simply tries again.
                        mshtml.HTMLDocument doc = (mshtml.HTMLDocument)(((SHDocVw.WebBrowser)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document);
                        mshtml.IHTMLDocument2 doc2 = (mshtml.IHTMLDocument2)(((SHDocVw.WebBrowser)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document);
                        CyvebexShare(doc, doc2);
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                    }
                }
                else if ((userAccount.Provider == Provider.Google) &&
                    (((string)URL).IndexOf("about:blank") > -1))
                {
                    // Each stored cookie is cleared and then set again through CyvebexControl.
                    // When the list is empty, GetCookiesGmail is called and the count is checked
                    // again; if it is still zero, nothing is copied.
                    if (userAccount.Cookies.Count > 0)
                    {
                        for (int i = 0; i < userAccount.Cookies.Count; i++)
                        {
                            Cookie cookie = (Cookie)userAccount.Cookies[i];
                            CyvebexControl.ClearSetInternetCookies(cookie);
                            CyvebexControl.SetInternetCookies(cookie);
                        }
                    }
                    else if (userAccount.Cookies.Count == 0)
                    {
                        GetCookiesGmail();
                        if (userAccount.Cookies.Count > 0)
                        {
                            for (int i = 0; i < userAccount.Cookies.Count; i++)
                            {
                                Cookie cookie = (Cookie)userAccount.Cookies[i];
                                CyvebexControl.ClearSetInternetCookies(cookie);
                                CyvebexControl.SetInternetCookies(cookie);
                            }
                        }
                    }

                    // ShowDestination runs after the cookie step for every Google about:blank
                    // completion, whether or not any cookie was copied.
                    ShowDestination();
                }

                else if ((userAccount.Provider == Provider.WindowsLive) &&
                        (((string)URL).IndexOf("mail.live.com/mail/logout.aspx") != -1))
                {
                    // On the Windows Live logout page, loading is stopped, the browser is blanked
                    // and the logout timer is stopped before WindowsLiveLogin(false) runs.
                    m_cyvebexControl.WebBrowser.Stop();
                    m_cyvebexControl.WebBrowser.ShowDocument("about:blank");
                    timerLogoutMails.Stop();
                    WindowsLiveLogin(false);
                }
                else if (userAccount.Action == "messageContact")
                {
                    mshtml.IHTMLDocument2 doc2 = (mshtml.IHTMLDocument2)(((SHDocVw.WebBrowser)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document);

                    // The target is given as "TOGOOGLE|" plus NameLink from the compose branch of
                    // ShowDestination. Action is cleared only when the overload reports a match.
                    if (FindElementClickByHTML(doc2, "dK nr", "TOGOOGLE|" + userAccount.NameLink))
                    {
                        userAccount.Action = "";
                    }
                    // bContactGmail is set and the update timer started whether or not the click
                    // matched; an unmatched click leaves Action as messageContact for the next
                    // completed page.
                    bContactGmail = true;
                    timerupdatePage.Start();
                }

                if (_bShowYouTubeCookies)
                {
                    // The flag is cleared before the check, so the YouTube sign-in test runs on
                    // one completed page only. YoutubeLogin(false) is called when the page still
                    // carries the sign-in tracker call.
                    _bShowYouTubeCookies = false;
                    mshtml.HTMLDocument doc = (mshtml.HTMLDocument)(((SHDocVw.WebBrowser)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document);
                    if (doc.body.innerHTML.IndexOf(@"urchinTracker('/Events/Header_4/UtilLinks/SignIn") > -1)
                    {
                        YoutubeLogin(false);
                    }
                }
            }

        }

        /// <summary>
        /// Routes a share step to the helper for the current provider. Each helper decides for
        /// itself whether to clear Action; Google and unlisted providers do nothing, so their Share
        /// action stays pending.
        /// </summary>
        public void CyvebexShare(mshtml.HTMLDocument doc, mshtml.IHTMLDocument2 doc2)
        {
            switch (userAccount.Provider)
            {
                case Provider.LinkedIn:
                    CyvebexShareLinkedIn(doc);
                    break;
                case Provider.Twitter:
                    CyvebexShareTwitter(doc);
                    break;
                case Provider.YouTube:
                    CyvebexShareYouTube(doc);
                    break;
                case Provider.Lastfm:
                    CyvebexShareLastFM();
                    break;
                case Provider.Hi5:
                    CyvebexShareHi5(doc);
                    break;
                case Provider.MySpace:
                    CyvebexShareMySpace(doc2);
                    break;
                case Provider.Flickr:
                    CyvebexShareFlickr(doc);
                    break;
                case Provider.WindowsLive:
                    CyvebexShareWindowsLive(doc2);
                    break;
                case Provider.Yahoo:
                    CyvebexShareYahoo(doc2);
                    break;
                case Provider.Aol:
                    CyvebexShareAOL(doc2);
                    break;
                case Provider.Facebook:
                    // Facebook is not filled here. _nFB = 1 is set and timerupdatePage is started,
                    // and the later steps appear to run through CyvebexShareFacebook.
                    _nFB = 1;
                    timerupdatePage.Start();
                    break;
                case Provider.Google:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fills the message body first; the subject is filled and Action cleared only when the
        /// body field was found, so a page without it is retried on the next load.
        /// </summary>
        private void CyvebexShareLinkedIn(mshtml.HTMLDocument doc)
        {
            if (FillMessageBody(doc, "body-msgForm"))
            {
                FillMessageBody(doc, "subject-msgForm");
                userAccount.Action = "";
            }
        }

        /// <summary>
        /// Twitter has a single "text" field, which gets the short message with the link.
        /// </summary>
        private void CyvebexShareTwitter(mshtml.HTMLDocument doc)
        {
            if (FillMessageBody(doc, "text"))
            {
                userAccount.Action = "";
            }
        }

        /// <summary>
        /// Same body-then-subject order as LinkedIn, plus a start of the update timer once the body
        /// is set.
        /// </summary>
        private void CyvebexShareYouTube(mshtml.HTMLDocument doc)
        {
            if (FillMessageBody(doc, "compose_message"))
            {
                FillMessageBody(doc, "compose_subject");
                userAccount.Action = "";
                timerupdatePage.Start();
            }
        }

        /// <summary>
        /// Fills the subject and body by element id in the top document; on success Action is
        /// cleared, the page is reloaded and the update timer is started.
        /// </summary>
        private void CyvebexShareLastFM()
        {
            if (this.FindElementClickByHTML("", "LASTFM"))
            {
                userAccount.Action = "";
                m_cyvebexControl.WebBrowser.Refresh();
                timerupdatePage.Start();
            }
        }

        /// <summary>
        /// The body is set through FindElementClickByHTML's HI5 rule (id "msg-input"), then the
        /// field named "subject" is filled through FillMessageBody.
        /// </summary>
        private void CyvebexShareHi5(mshtml.HTMLDocument doc)
        {
            if (this.FindElementClickByHTML("", "HI5"))
            {
                FillMessageBody(doc, "subject");
                userAccount.Action = "";
            }
        }

        /// <summary>
        /// While userAccount.Step is 3 or less, each call only increments it, so the subject fill
        /// waits for enough completed pages. After that, each call tries the MYSPACE subject fill
        /// and starts the update timer on success; Action is not changed here.
        /// </summary>
        private void CyvebexShareMySpace(mshtml.IHTMLDocument2 doc)
        {
            if (userAccount.Step > 3)
            {
                if (this.FindElementClickByHTML("", "MYSPACE"))
                {
                    timerupdatePage.Start();
                }
            }
            else
            {
                userAccount.Step += 1;
            }
        }

        /// <summary>
        /// Same body-then-subject order, using the field names "message" and "subject", followed by
        /// a reload and an update-timer start.
        /// </summary>
        private void CyvebexShareFlickr(mshtml.HTMLDocument doc)
        {
            if (FillMessageBody(doc, "message"))
            {
                FillMessageBody(doc, "subject");
                userAccount.Action = "";
                m_cyvebexControl.WebBrowser.Refresh();
                timerupdatePage.Start();
            }
        }

        /// <summary>
        /// Sets the text of the first element whose name attribute is strTagName. The names
        /// "message", "compose_message" and "body-msgForm" get the long message, "text" gets the
        /// short line with the link, and every other name gets the subject line. When no element
        /// has the name, item(0, 0) yields no element, the assignment throws, and the catch makes
        /// the result false.
        /// </summary>
        public static bool FillMessageBody(mshtml.HTMLDocument myDoc, string strTagName)
        {
            bool bResult = false;
            try
            {
                mshtml.IHTMLElementCollection collData;
                mshtml.IHTMLElement eleData;

                collData = myDoc.getElementsByName(strTagName);
                eleData = (mshtml.IHTMLElement)collData.item(0, 0);
                if ((strTagName == "message") || (strTagName == "compose_message") || (strTagName == "body-msgForm"))
                {
                    eleData.innerText = "Hello,\n\r\n\rI’m emailing you about Cyvebex.  It’s a great sidebar app\rfor IE and Firefox and I love what it’s done for my whole\rWeb experience.\n\r\n\rCyvebex is a great time saver, it will alert you of events\rlike new messages and gives you a live Newsfeed of\rwhat your friends are up to. Cyvebex works with AOL,\rFacebook, Gmail, Hotmail/MSN, MySpace, Twitter, Youtube\rand Yahoo! just to name a few.\n\r\n\rhttp://www.cyvebex.example";
                    bResult = true;
                }
                else if (strTagName == "text")
                {
                    eleData.innerText = "You´ve got to check out Cyvebex\n\rhttp://www.cyvebex.example";
                    bResult = true;
                }
                else if (strTagName == "subject-msgForm")
                {
                    eleData.innerText = "You´ve got to check out Cyvebex";
                    bResult = true;
                }
                else
                {
                    eleData.innerText = "You´ve got to check out Cyvebex";
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            return bResult;
        }

        /// <summary>
        /// Waits until Step reaches 4, counting one step per call, then hands the whole document to
        /// the IHTMLDocument2 overload with option WINDOWSLIVE and clears Action when it matches.
        /// </summary>
        private void CyvebexShareWindowsLive(mshtml.IHTMLDocument2 doc)
        {
            if (userAccount.Step >= 4)
            {
                if (FindElementClickByHTML(doc, "", "WINDOWSLIVE"))
                {
                    userAccount.Action = "";
                }
            }
            else
            {
                userAccount.Step += 1;
            }
        }

        /// <summary>
        /// Waits until Step reaches 5, then fills the editable body through the overload. After a
        /// match, it sets the element with id "Subject" by script and clears Action.
        /// </summary>
        private void CyvebexShareYahoo(mshtml.IHTMLDocument2 doc)
        {
            if (userAccount.Step >= 5)
            {
                if (FindElementClickByHTML(doc, "contentEditable=true", "YAHOO"))
                {
                    execJavaScriptIE("document.getElementById(\"Subject\").value=\"You´ve to check out Cyvebex\";");
                    userAccount.Action = "";
                }
            }
            else
            {
                userAccount.Step += 1;
            }
        }

        /// <summary>
        /// Works in two phases kept in bSuccess. Until the widget button with id ws_widget_Button_1
        /// has been clicked, that click is tried first. Once it succeeds, which can happen in the
        /// same call, each call tries the document overload to fill the body, then sets
        /// subjectField by script and clears Action.
        /// </summary>
        private void CyvebexShareAOL(mshtml.IHTMLDocument2 doc)
        {
            if (!bSuccess)
            {
                if (FindElementClickByHTML("ws_widget_Button_1", "AOL"))
                {
                    bSuccess = true;
                }
            }
            if (bSuccess)
            {
                if (FindElementClickByHTML(doc, "", "AOL"))
                {
                    execJavaScriptIE("document.getElementById(\"subjectField\").value=\"You´ve to check out Cyvebex\";");
                    userAccount.Action = "";
                }
            }
        }

        /// <summary>
        /// Works in two phases keyed on NameLink. With an empty NameLink, it reads a link label
        /// from the raw page HTML, clicks the element with that text, sets _nFB = 2 and starts the
        /// update timer. Once NameLink is known, it clicks again, fills the data[url] field by
        /// script and tries to click the inputsubmit element.
        /// </summary>
        public void CyvebexShareFacebook(string strHtml)
        {
            if (userAccount.NameLink.Trim().Length == 0)
            {
                int intPos;
                int intPos2;
                intPos = strHtml.IndexOf(@"?pub=YOUR_PAGE_ID");
                intPos2 = -1;
                if (intPos != -1)
                {
                    intPos = strHtml.IndexOf("UITooltip_Text", intPos);
                    if (intPos != -1)
                    {
                        // Example: after the tooltip marker, "...UITooltip_Text\">X</span>" gives
                        // intPos just past '>' and intPos2 at the next '<', so NameLink becomes
                        // "X". An empty label (intPos2 == intPos) is skipped.
                        intPos = strHtml.IndexOf(">", intPos);
                        if (intPos != -1)
                        {
                            intPos = intPos + 1;
                            intPos2 = strHtml.IndexOf("<", intPos);
                            if (intPos2 > intPos)
                            {
                                userAccount.NameLink = strHtml.Substring(intPos, intPos2 - intPos);
                                linkClickIE(1, userAccount.NameLink);
                                timerupdatePage.Start();
                                _nFB = 2;
                            }
                        }
                    }
                }
            }
            else
            {
                linkClickIE(1, userAccount.NameLink);
                execJavaScriptIE("document.getElementById('data[url]').value = 'http://www.cyvebex.example';");

                // The option is Provider.ToString(), which matches the FACEBOOK rule when the
                // provider is Facebook. That rule skips the class "inputsubmit" in the top-level
                // walk, so a match can only come from the IHTMLDocument2 overload.
                if (FindElementClickByHTML("inputsubmit", userAccount.Provider.ToString()))
                {
                    userAccount.Action = "";
                    timerupdatePage.Start();
                }
            }

        }

        /// <summary>
        /// With nSubType 0, it clicks the element that doc.all returns for strButtonName as an id
        /// or name. Any other value searches A, SPAN and BUTTON elements for text equal to
        /// strButtonName, ignoring case, and clicks the first one in document order. When nothing
        /// matches, it falls back to linkClickInnerText on the same document.
        /// </summary>
        public void linkClickIE(int nSubType, string strButtonName)
        {
            try
            {
                mshtml.HTMLDocument doc = (mshtml.HTMLDocument)(((SHDocVw.WebBrowser)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document);
                if (nSubType == 0)
                {
                    mshtml.IHTMLElement myLinkElement = (mshtml.IHTMLElement)doc.all.item(strButtonName, 0);
                    myLinkElement.click();
                }
                else
                {
                    strButtonName = strButtonName.ToLower();
                    mshtml.IHTMLElement m_Element;
                    IEnumerator all = doc.all.GetEnumerator();
                    while (all.MoveNext() && all.Current != null)
                    {
                        try
                        {
                            m_Element = (mshtml.IHTMLElement)all.Current;
                            if ((m_Element.tagName.CompareTo("A") == 0) || (m_Element.tagName.CompareTo("SPAN") == 0) || (m_Element.tagName.CompareTo("BUTTON") == 0))
                            {
                                // Elements whose innerText is null throw here; the inner catch
                                // skips them and the walk continues.
                                if (m_Element.innerText.ToLower().CompareTo(strButtonName) == 0)
                                {
                                    m_Element.click();
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                        }
                    }
                    mshtml.IHTMLDocument2 doc2 = (mshtml.IHTMLDocument2)(((SHDocVw.WebBrowser)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document);
                    linkClickInnerText(doc2, strButtonName);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Runs the script in the top window of the current document through execScript with
        /// JScript. Failures, including script errors and a missing browser, are swallowed, so
        /// callers cannot tell whether the script ran.
        /// </summary>
        public void execJavaScriptIE(string strJavaScript)
        {
            try
            {
                mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)(((SHDocVw.WebBrowser)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document);
                doc.parentWindow.top.execScript(strJavaScript, "JScript");
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Replaces the markup of the first element whose innerText equals strElementToReplace
        /// exactly, and returns true. doc.all lists elements in document order with parents before
        /// children, so a container whose whole text equals the target is replaced rather than its
        /// child. When the top document has no match, the search continues into frames through the
        /// IHTMLDocument2 overload.
        /// </summary>
        public bool FindElementToReplace(string strElementToReplace, string strReplace)
        {
            try
            {
                mshtml.HTMLDocument doc = (mshtml.HTMLDocument)(((SHDocVw.WebBrowser)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document);
                mshtml.IHTMLElement m_Element;
                IEnumerator all = doc.all.GetEnumerator();
                while (all.MoveNext() && all.Current != null)
                {
                    try
                    {
                        m_Element = (mshtml.IHTMLElement)all.Current;
                        if (m_Element.innerText == strElementToReplace)
                        {
                            m_Element.innerHTML = strReplace;
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                    }
                }
                mshtml.IHTMLDocument2 doc2 = (mshtml.IHTMLDocument2)(((SHDocVw.WebBrowser)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document);
                return (FindElementToReplace(doc2, strElementToReplace, strReplace));
            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Searches each frame's document the same way, then recurses into that frame's own frames.
        /// A throw while reading one frame element ends the whole search with false, unlike the
        /// top-level walk, which skips the element and continues.
        /// </summary>
        public bool FindElementToReplace(mshtml.IHTMLDocument2 doc, string strElementToReplace, string strReplace)
        {
            try
            {
                if (doc.frames.length > 0)
                {
                    int i = 0;
                    while (i < doc.frames.length)
                    {
                        object varIndex = i;
                        // IHTMLWindow2 collections take the index as an object passed by ref, so
                        // the loop counter is boxed into varIndex.
                        mshtml.IHTMLWindow2 frame = (mshtml.IHTMLWindow2)doc.frames.item(ref varIndex);
                        mshtml.HTMLDocument doc3 = (mshtml.HTMLDocument)frame.document;
                        mshtml.IHTMLElement m_Element;
                        IEnumerator all = doc3.all.GetEnumerator();
                        while (all.MoveNext() && all.Current != null)
                        {
                            try
                            {
                                m_Element = (mshtml.IHTMLElement)all.Current;
                                if (m_Element.innerText == strElementToReplace)
                                {
                                    m_Element.innerHTML = strReplace;
                                    return true;
                                }
                            }
                            catch (Exception ex)
                            {
                                ex.ToString();
                                return false;
                            }
                        }
                        mshtml.IHTMLDocument2 doc2 = frame.document;
                        if (FindElementToReplace(doc2, strElementToReplace, strReplace))
                            return true;
                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }
            return false;
        }

        /// <summary>
        /// Walks the top document's elements and applies a rule chosen by strOption, compared in
        /// upper case except for YOUTUBE: it clicks or fills a known element and returns true on
        /// the first hit. If no element matches, it repeats the search through the IHTMLDocument2
        /// overload with the same arguments. Per-element errors are skipped, and any other failure
        /// returns false.
        /// </summary>
        public bool FindElementClickByHTML(string strElementToClick, string strOption)
        {
            try
            {
                mshtml.HTMLDocument doc = (mshtml.HTMLDocument)(((SHDocVw.WebBrowser)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document);
                mshtml.IHTMLElement m_Element;
                IEnumerator all = doc.all.GetEnumerator();
                while (all.MoveNext() && all.Current != null)
                {
                    try
                    {
                        m_Element = (mshtml.IHTMLElement)all.Current;
                        // Facebook
                        if (strOption.ToUpper() == "FACEBOOK")
                        {
                            // Facebook matches on class name. The attachment button gets a single
                            // click, any other class except "inputsubmit" gets three clicks, and
                            // "inputsubmit" never matches in this walk.
                            if ((m_Element.className == strElementToClick)
                                && (strElementToClick != "inputsubmit") && (strElementToClick != "UIComposer_Attachment_Button"))
                            {
                                // three clicks are needed to share
                                m_Element.click();
                                m_Element.click();
                                m_Element.click();
                                return true;
                            }
                            else if ((m_Element.className == strElementToClick)
                                && (strElementToClick == "UIComposer_Attachment_Button"))
                            {
                                m_Element.click();
                                return true;
                            }
                        }
                        else if (strOption.ToUpper() == "AOL")
                        {
                            // AOL either clicks the widget button by id or, when strElementToClick
                            // is anything else, finds an HTML element whose markup holds a
                            // contentEditable body and sets that document's body text to the long
                            // message.
                            if ((m_Element.id == strElementToClick)
                                && (strElementToClick == "ws_widget_Button_1"))
                            {
                                m_Element.click();
                                return true;
                            }
                            else if ((m_Element.tagName == "HTML")
                                && (m_Element.innerHTML.IndexOf("<BODY contentEditable=\"true\">") != -1))
                            {
                                mshtml.HTMLDocument doc2 = (mshtml.HTMLDocument)m_Element.document;
                                doc2.body.innerText = "Hello,\n\r\n\rI’m emailing you about Cyvebex.  It’s a great sidebar app\rfor IE and Firefox and I love what it’s done for my whole\rWeb experience.\n\r\n\rCyvebex is a great time saver, it will alert you of events\rlike new messages and gives you a live Newsfeed of\rwhat your friends are up to. Cyvebex works with AOL,\rFacebook, Gmail, Hotmail/MSN, MySpace, Twitter, Youtube\rand Yahoo! just to name a few.\n\r\n\rhttp://www.cyvebex.example";
                                return true;
                            }
                        }
                        else if (strOption.ToUpper() == "MYSPACE")
                        {
                            // MySpace sets the text of the subject field with this fixed id and
                            // returns.
                            if (m_Element.id == "ctl00_ctl00_ctl00_cpMain_cpMain_messagingMain_ComposeMessage_sendMessageCommonControl_txtSubject")
                            {
                                m_Element.innerText = "You´ve got to check out Cyvebex";
                                return true;
                            }
                        }
                        else if (strOption.ToUpper() == "HI5")
                        {
                            if (m_Element.id == "msg-input")
                            {
                                m_Element.innerText = "Hello,\n\r\n\rI’m emailing you about Cyvebex.  It’s a great sidebar app\rfor IE and Firefox and I love what it’s done for my whole\rWeb experience.\n\r\n\rCyvebex is a great time saver, it will alert you of events\rlike new messages and gives you a live Newsfeed of\rwhat your friends are up to. Cyvebex works with AOL,\rFacebook, Gmail, Hotmail/MSN, MySpace, Twitter, Youtube\rand Yahoo! just to name a few.\n\r\n\rhttp://www.cyvebex.example";
                                return true;
                            }
                        }
                        else if (strOption.ToUpper() == "LASTFM")
                        {
                            // For Last.fm, the subject is filled without returning, so the walk
                            // goes on, and true is returned only when the "body" element is
                            // reached. A page with a subject but no body leads to the fallback
                            // search.
                            if (m_Element.id == "subject")
                            {
                                m_Element.innerText = "You´ve got to check out Cyvebex";
                            }
                            if (m_Element.id == "body")
                            {
                                m_Element.innerText = "Hello,\n\r\n\rI’m emailing you about Cyvebex.  It’s a great sidebar app\rfor IE and Firefox and I love what it’s done for my whole\rWeb experience.\n\r\n\rCyvebex is a great time saver, it will alert you of events\rlike new messages and gives you a live Newsfeed of\rwhat your friends are up to. Cyvebex works with AOL,\rFacebook, Gmail, Hotmail/MSN, MySpace, Twitter, Youtube\rand Yahoo! just to name a few.\n\r\n\rhttp://www.cyvebex.example";
                                return true;
                            }
                        }
                        else if (strOption == "YOUTUBE")
                        {
                            // This option is compared without ToUpper, so only the exact
                            // upper-case "YOUTUBE" selects it. The subject is filled in passing,
                            // and true comes from the message field.
                            if (m_Element.id == "compose_subject")
                            {
                                m_Element.innerText = "You´ve got to check out Cyvebex";
                            }
                            if (m_Element.id == "compose_message")
                            {
                                m_Element.innerText = "Hello,\n\r\n\rI’m emailing you about Cyvebex.  It’s a great sidebar app\rfor IE and Firefox and I love what it’s done for my whole\rWeb experience.\n\r\n\rCyvebex is a great time saver, it will alert you of events\rlike new messages and gives you a live Newsfeed of\rwhat your friends are up to. Cyvebex works with AOL,\rFacebook, Gmail, Hotmail/MSN, MySpace, Twitter, Youtube\rand Yahoo! just to name a few.\n\r\n\rhttp://www.cyvebex.example";
                                return true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                    }
                }
                // Reached only when the top-level walk finds no match. The result of the overload
                // becomes the result of this call.
                mshtml.IHTMLDocument2 doc22 = (mshtml.IHTMLDocument2)(((SHDocVw.WebBrowser)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document);
                return FindElementClickByHTML(doc22, strElementToClick, strOption);
            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }
        }
    }

}
