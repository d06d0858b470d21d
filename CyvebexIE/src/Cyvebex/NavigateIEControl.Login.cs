using System;
using System.Web;
using System.Windows.Forms;
using System.IO;
using System.Net;
using SHDocVw;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using mshtml;
using System.Security.Cryptography.X509Certificates;

namespace Cyvebex
{
    public partial class NavigateIEControl : UserControl, BrowserNavigation
    {
        private void GMailLogin(bool bLogin)
        {
            
            _nStep++;

            if (_nStep <= 1)
            {
                object oEmpty = null;
                object oPostData = System.Text.Encoding.UTF8.GetBytes("Passwd=" + HttpUtility.UrlEncode(userAccount.Password));
                object oHeaders = "Content-Type: " + Cyvebex.ContactsReader.Utility.ContentTypeUrlEncoded + "\r\n";
                if (userAccount.Account.ToLower().IndexOf("gmail.com") != -1 || 
                userAccount.Account.ToLower().IndexOf("googlemail.com") != -1 || userAccount.Account.IndexOf("@") == -1)
                {
                    _strValue = _strDestURL;

                    strNavigateURL = "http://mail.google.com/mail";

                   axWebBrowser1.Navigate(STR_GOOGLE_LOGIN +
                        HttpUtility.UrlEncode(userAccount.Account), ref oEmpty, ref oEmpty, ref oPostData, ref oHeaders);
                    return;
                }
                else
                {
                    _strValue = _strDestURL;

                    string account = userAccount.Account.Substring(0, userAccount.Account.IndexOf("@"));
                    string strDomain = userAccount.Account.Substring(userAccount.Account.IndexOf("@") + 1);
                    string str_GAPPS_LOGIN = "https://www.google.com/a/" + strDomain +
                    "/LoginAction2?service=mail&passive=true&rm=false&continue=https%3A%2F%2Fmail.google.com%2Fa%2F" + strDomain
                    + "&Email=";

                    strNavigateURL = "https://mail.google.com/a/" + strDomain;

                    axWebBrowser1.Navigate(str_GAPPS_LOGIN + account, ref oEmpty, ref oEmpty, ref oPostData, ref oHeaders);
                    return;
                }
            }

            if (_strDestURL.Trim().Length == 0)
            {
                if (strNavigateURL.Trim().Length > 0)
                {
                    m_cyvebexControl.ShowDocument(strNavigateURL);
                }
                axWebBrowser1.Stop();
            }
            else if (_strDestURL.IndexOf("&body=&cc=&bcc=") != -1 || _strDestURL.IndexOf("#compose") > -1 ||
                _strDestURL.IndexOf("://www.google.com/calendar/") > -1 || _strDestURL.IndexOf("://docs.google.com") > -1 ||
                _strDestURL.IndexOf("://www.google.com/reader/view/") > -1 || _strDestURL.IndexOf("://mail.google.com/mail/?tab=ym#settings") > -1)
            {
                m_cyvebexControl.ShowDocument(_strDestURL);
                strNavigateURL = "";
                _strValue = "";
                _strDestURL = "";
                axWebBrowser1.Stop();
            }
            else if( _strDestURL == "ShareCyvebex" )
            {
                _strDestURL = "http://mail.google.com/mail/?view=cm&fs=1&to=&su=You%c2%b4ve+got+to+check+out+Cyvebex&body=Hello%2c%0d%0dI%e2%80%99m+emailing+you+about+Cyvebex.++It%e2%80%99s+a+great+sidebar+app%0dfor+IE+and+Firefox+and+I+love+what+it%e2%80%99s+done+for+my+whole%0dWeb+experience.%0d%0dCyvebex+is+a+great+time+saver%2c+it+will+alert+you+of+events%0dlike+new+messages+and+gives+you+a+live+Newsfeed+of%0dwhat+your+friends+are+up+to.+Cyvebex+works+with+AOL%2c%0dFacebook%2c+Gmail%2c+Hotmail%2fMSN%2c+MySpace%2c+Twitter%2c+Youtube%0dand+Yahoo!+just+to+name+a+few.%0d%0dhttp%3a%2f%2fwww.cyvebex.com&cc=&bcc=" ;
                m_cyvebexControl.ShowDocument(_strDestURL);
            }
            else if (_strValue.Length > 0 || _strDestURL.Length > 0)
            {
                if (_strValue.Length > 0)
                {
                    if (_strValue.IndexOf("|") != -1)
                    {
                        //From|Subject|Date|Inbox

                        string strValue = _strValue;
                        _strValue = "";
                        _strDestURL = "";

                        string strFrom = strValue.Substring(0, strValue.IndexOf("|"));
                        strFrom = HttpUtility.UrlEncode(strFrom);

                        strValue = strValue.Substring(strValue.IndexOf("|") + 1);

                        string strSubject = strValue.Substring(0, strValue.IndexOf("|"));
                        strSubject = HttpUtility.UrlEncode(strSubject);

                        strValue = strValue.Remove(0, strValue.IndexOf("|") + 1);
                                     
                        _nRetrySearch = 0;

                        string strDate = strValue.Substring(0, strValue.IndexOf("|"));
                        if (strDate.IndexOf(" ") != -1)
                        {
                            strDate = strDate.Substring(0, strDate.IndexOf(" ")).Trim();

                            DateTime dtDate = Convert.ToDateTime(strDate);
                            dtDate = dtDate.ToUniversalTime();

                            strDate = dtDate.ToString();
                        }

                        strDate = HttpUtility.UrlEncode(strDate);

                        string strFolder = strValue.Substring(strValue.LastIndexOf("|") + 1);
             
                        string strDestination = "";

                        if (userAccount.Account.ToLower().IndexOf("gmail.com") != -1 ||
                        userAccount.Account.ToLower().IndexOf("googlemail.com") != -1 || userAccount.Account.IndexOf("@") == -1)
                        {
                            //<From /><Subject /><Date />
                            if (strFolder.ToLower().Trim() == "inbox")
                            {
                                strDestination = "http://mail.google.com/mail/h/?s=v&fv=as&as_from=" +
                                strFrom + "&as_subj=" + strSubject + "&as_within=1d&as_date=" + strDate;
                            }
                            else
                            {
                                strDestination = "http://mail.google.com/mail/h/12vv6oqkbu0rd/?s=q&q=" +
                                 strFrom + "+" + strSubject + "&nvp_site_mail=Search+Mail";
                            }
                        }
                        else
                        {
                            //<From /><Subject /><Folder />
                            string strDomain = userAccount.Account.Substring(userAccount.Account.IndexOf("@") + 1);
                            strDestination = "https://mail.google.com/a/" + strDomain +
                            "/?ui=2&ik=69f74f5dcd&view=tl&start=0&rt=h&as_from=" +
                            strFrom + "&as_subj=" + strSubject + "&as_subset=" + strFolder
                            + "&as_date=" + strDate + "&as_within=1d&search=adv";
                        }
                        _strValue = "";
                        _strDestURL = strDestination;
                    }
                    else
                    {
                        if (userAccount.Account.ToLower().IndexOf("gmail.com") == -1 &&
                            userAccount.Account.ToLower().IndexOf("googlemail.com") == -1 && userAccount.Account.IndexOf("@") != -1)
                        {
                            string strDomain = userAccount.Account.Substring(userAccount.Account.IndexOf("@") + 1);
                            _strDestURL = _strDestURL.Replace("/mail/", "/a/" + strDomain + "/");
                        }
                        _strValue = "";
                    }
                    axWebBrowser1.Navigate(_strDestURL);
                }
                else
                {
                    bool bResults = true;
                    IHTMLDocument2 doc = (IHTMLDocument2)axWebBrowser1.Document;
                    string strDocumentHTML = doc.body.innerHTML;
                    if (userAccount.Account.ToLower().IndexOf("gmail.com") != -1)
                    {
                        if (strDocumentHTML.IndexOf("&amp;th=") != -1)
                        {
                            bResults = false;
                            string strMessage = strDocumentHTML.Substring(strDocumentHTML.IndexOf("&amp;th=") + 8);
                            if (strMessage.IndexOf("\"") != -1)
                            {
                                strMessage = strMessage.Substring(0, strMessage.IndexOf("\""));
                                _strDestURL = "https://mail.google.com/mail/?shva=1#inbox/" + strMessage;
                            }
                            ShowDestination();
                        }
                    }
                    else
                    {
                        if (strDocumentHTML.IndexOf("[\"tb\",0,1,[\"") != -1)
                        {
                            bResults = false;
                            string strMessage = strDocumentHTML.Substring(strDocumentHTML.IndexOf("[\"tb\",0,1,[\"") + 12);
                            if (strMessage.IndexOf("\"") != -1)
                            {
                                strMessage = strMessage.Substring(0, strMessage.IndexOf("\""));
                                string strDomain = userAccount.Account.Substring(userAccount.Account.IndexOf("@") + 1);
                                _strDestURL = "https://mail.google.com/a/" + strDomain +
                                    "/?shva=1#inbox/" + strMessage;
                            }
                            ShowDestination();
                        }
                    }
                    if (_strDestURL.IndexOf("&as_subj=") != -1 && ((_nRetrySearch == 0 && _nStep == 6 && bResults != false) || (_nRetrySearch == 1 && bResults != false)))
                    {
                        _nStep = 2;
                        _nRetrySearch++;

                        string strSearchBegin = _strDestURL.Substring(0, _strDestURL.IndexOf("&as_subj="));

                        string strMidle = _strDestURL.Substring(_strDestURL.IndexOf("&as_subj="));
                        string strEnd = strMidle.Substring(strMidle.IndexOf("&as_within="));
                        strMidle = strMidle.Substring(0, strMidle.IndexOf("&as_within="));

                        if (strMidle.LastIndexOf("+") > -1)
                        {
                            int nSub;
                            nSub = strMidle.Length - 9;
                            nSub = nSub / 4;
                            strMidle = strMidle.Substring(0, strMidle.Length - nSub);
                            strMidle = strMidle.Substring(0, strMidle.LastIndexOf("+"));

                            strSearchBegin = strSearchBegin + strMidle + strEnd;
                            
                            _strDestURL = strSearchBegin;
                            axWebBrowser1.Navigate(strSearchBegin);
                        }
                    }
                }
            }
            EnableClickSound();

            if (userAccount.Cookies.Count == 0)
            {
                Uri uri = new Uri("http://mail.google.com/mail/");
                CookieContainer cookContainer = PlacesForm.GetUriCookieContainer(uri);
                CookieCollection ccGMail = new CookieCollection();
                ccGMail.Add(cookContainer.GetCookies(uri));

                Cookies(userAccount.Account, userAccount.Password, userAccount.PlaceID.ToString(), ccGMail);

                for (int i = 0; i < ccGMail.Count; i++)
                {
                    Cookie cookie = ccGMail[i];
                    userAccount.Cookies.Add(cookie);
                }
            }
        }

        public void DeliciousLogin(bool bWebBrowser, string strUserAccount, string strPassword)
        {
            try
            {
                strAccount = strUserAccount;
                String str_LoginPOST;

                if (bWebBrowser == true)
                {
                    DeliciousLoginWebrowser();
                    return;
                }
                else
                {
                    ServicePointManager.CertificatePolicy = new AcceptAllCertificatePolicy();
                    string str_LoginURL = "https://secure.delicious.com/login?";
                    int nLoop = 0;
                    int nMove = 0;

                    str_LoginPOST = "jump=http%3A%2F%2Fdelicious.com%2Fhome&noui=no&v=&username=" + HttpUtility.UrlEncode(strAccount) +
                        "&password=" + HttpUtility.UrlEncode(strPassword) + "&submit=Sign+In";

                    while (true)
                    {
                        HttpWebRequest http_WebReq = (HttpWebRequest)WebRequest.Create(str_LoginURL);
                        http_WebReq.KeepAlive = true;
                        http_WebReq.Method = Cyvebex.ContactsReader.Utility.Post;
                        http_WebReq.AllowAutoRedirect = false;
                        http_WebReq.Referer = "https://secure.delicious/login?jump=ub";
                        http_WebReq.UserAgent = Cyvebex.ContactsReader.Utility.UserAgent;

                        http_WebReq.ContentType = Cyvebex.ContactsReader.Utility.ContentTypeUrlEncoded;

                        http_WebReq.CookieContainer = new CookieContainer();

                        http_WebReq.ContentLength = str_LoginPOST.Length;

                        StreamWriter myWriter = new StreamWriter(http_WebReq.GetRequestStream());
                        myWriter.Write(str_LoginPOST);
                        myWriter.Close();

                        HttpWebResponse objHttpWR = (HttpWebResponse)http_WebReq.GetResponse();
                        objHttpWR.Cookies = http_WebReq.CookieContainer.GetCookies(http_WebReq.RequestUri);
                        StreamReader sr = new StreamReader(objHttpWR.GetResponseStream());
                        string strSource = sr.ReadToEnd();
                        sr.Close();

                        ccLoginDelicious = objHttpWR.Cookies;
                        objHttpWR.Close();
                        http_WebReq.Abort();

                        http_WebReq = (HttpWebRequest)WebRequest.Create(STR_DELICIOUS + "home");

                        http_WebReq.KeepAlive = true;
                        http_WebReq.Accept = "image/gif, image/jpeg, image/pjpeg, application/x-ms-application, application/vnd.ms-xpsdocument, application/xaml+xml, application/x-ms-xbap, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
                        http_WebReq.UserAgent = Cyvebex.ContactsReader.Utility.UserAgent;
                        http_WebReq.CookieContainer = new CookieContainer();
                        
                        for (int i = 0; i < ccLoginDelicious.Count; i++)
                        {
                            Cookie cookie = ccLoginDelicious[i];
                            cookie.Domain = "delicious.com";
                            http_WebReq.CookieContainer.Add(cookie);
                        }

                        objHttpWR = (HttpWebResponse)http_WebReq.GetResponse();
                        objHttpWR.Cookies = http_WebReq.CookieContainer.GetCookies(http_WebReq.RequestUri);
                        sr = new StreamReader(objHttpWR.GetResponseStream());
                        strSource = sr.ReadToEnd();
                        sr.Close();

                        objHttpWR.Close();
                        http_WebReq.Abort();

                        int nIndex = -1;
                        int nEndIndex = -1;

                        if (strSource.IndexOf("The document has moved") != -1)
                        {
                            nIndex = strSource.IndexOf("https");
                            nEndIndex = strSource.IndexOf("\"", nIndex);
                            str_LoginURL = strSource.Substring(nIndex, nEndIndex - nIndex);

                            if (nMove < 3)
                            {
                                nMove++;
                                continue;
                            }
                            else
                            {
                                DeliciousLoginWebrowser();
                                break;
                            }
                        }
                        else if ((strSource.ToLower().IndexOf("signedinas")) > 0)
                        {
                            if (_arrayCookiesDelicious.Count > 0)
                            {
                                for (int i = 0; i < _arrayCookiesDelicious.Count; i++)
                                {
                                    Cookie cookie = (Cookie)_arrayCookiesDelicious[i];
                                    CyvebexControl.ClearSetInternetCookies(cookie);
                                }
                                _arrayCookiesDelicious.Clear();
                            }

                            if (userAccount.Cookies.Count == 0)
                            {
                                for (int i = 0; i < ccLoginDelicious.Count; i++)
                                {
                                    Cookie cookie = ccLoginDelicious[i];
                                    cookie.Domain = "delicious.com";

                                    userAccount.Cookies.Add(cookie);
                                    _arrayCookiesDelicious.Add(cookie);
                                }
                                Cookies(strAccount, strPassword, userAccount.PlaceID.ToString(), ccLoginDelicious);
                            }

                            for (int i = 0; i < userAccount.Cookies.Count; i++)
                            {
                                Cookie cookie = (Cookie)userAccount.Cookies[i];
                                CyvebexControl.ClearSetInternetCookies(cookie);
                                CyvebexControl.SetInternetCookies(cookie);

                                if (i == userAccount.Cookies.Count - 1)
                                {
                                    if (_strDestURL.Trim().Length == 0)
                                    {
                                        if (strAccount.IndexOf("@") != -1)
                                        {
                                            strURLUser = strAccount.Substring(0, strAccount.IndexOf("@"));
                                        }
                                        else
                                        {
                                            strURLUser = strAccount;
                                        }
                                        strURLUser = STR_DELICIOUS + strURLUser;
                                        
                                        m_cyvebexControl.ShowDocument(strURLUser);
                                    }
                                    else
                                    {
                                        m_cyvebexControl.ShowDocument(_strDestURL);
                                    }
                                }
                            }
                            break;
                        }
                        else
                        {
                            if (nLoop >= 3)
                            {
                                userAccount.Authenticate = false;
                                m_cyvebexControl.QueueMessage(userAccount.SendMessageAuthentication());
                                break;
                            }
                            else
                            {
                                string strUsername = "";
                                string strPW = "";

                                nIndex = strSource.IndexOf("form action=");

                                if (nIndex != -1)
                                {
                                    nIndex = nIndex + 13;
                                    nEndIndex = strSource.IndexOf("\"", nIndex);
                                    str_LoginURL = strSource.Substring(nIndex, nEndIndex - nIndex);
                                }

                                nIndex = strSource.IndexOf("for=\"username\">Username");

                                if (nIndex != -1)
                                {
                                    nIndex = strSource.IndexOf("id=", nIndex) + 4;
                                    nEndIndex = strSource.IndexOf("\"", nIndex);
                                    strUsername = strSource.Substring(nIndex, nEndIndex - nIndex);

                                    nIndex = strSource.IndexOf("id=", nEndIndex);
                                    if (nIndex != -1)
                                    {
                                        nIndex = nIndex + 4;
                                        nEndIndex = strSource.IndexOf("\"", nIndex);
                                        strPW = strSource.Substring(nIndex, nEndIndex - nIndex);

                                        str_LoginPOST = strUsername + "=" + HttpUtility.UrlEncode(strAccount) +
                                           "&" + strPW + "=" + HttpUtility.UrlEncode(strPassword);
                                    }
                                }
                            }
                            nLoop++;
                            continue;
                        }
                    } 
                }
            }
            catch (Exception excp)
            {
                DeliciousLoginWebrowser();
            }
        }

    }
}
