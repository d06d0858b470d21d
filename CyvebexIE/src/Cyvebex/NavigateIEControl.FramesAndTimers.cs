/*
 * Builds small XML command strings, and drives pages in a hosted Internet Explorer control by
 * scanning element trees and clicking or filling the first element that matches. Both XML builders
 * write one root element of children into a string and then turn every '+' into a space. The
 * finders walk each frame's document and pick a rule from an uppercased option string. The timer
 * handlers choose an action from userAccount.Provider; on success they clear userAccount.Action
 * and stop timerupdatePage, so a page that is not ready is tried again on the next tick.
 */
#region Using Directives
using System;
using System.Xml;
using System.IO;
using System.Net;
using System.Web;
using System.Security.Cryptography;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Collections.Generic;
using AxSHDocVw;
using System.Security.Permissions;
using SHDocVw;
using Microsoft.Win32;
using GIEWrapper;
using GIEBandObjectLib;
#endregion

namespace Cyvebex
{
    public partial class NavigateIEControl : UserControl, BrowserNavigation
    {
        #region Cyvebex Integration   
        /// <summary>
        /// Returns a "Cyvebex" element with Command, provider, placeid and urlimage children, and
        /// no XML declaration because WriteStartDocument is never called. A null strProvider throws
        /// on ToLower before anything is returned.
        /// </summary>
        public string CreateXMLCaptcha(string strUrlCaptcha, string strProvider, string strPlaceId)
        {
            // The writer targets this in-memory buffer, so the result exists only after Flush and
            // Close below.
            System.IO.StringWriter stringWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter writer =
                new System.Xml.XmlTextWriter(stringWriter);
            writer.WriteStartElement("Cyvebex");
            writer.WriteElementString("Command", "captchaplace");
            // The provider is lowercased, so "Yahoo" and "YAHOO" both give "yahoo"; the place id
            // is written unchanged.
            writer.WriteElementString("provider", strProvider.ToLower());
            writer.WriteElementString("placeid", strPlaceId);
            // UrlEncodeUnicode encodes a space as '+' and a literal '+' as "%2b", so a real plus
            // in the URL survives the replace at the end. Text inside every element is XML-escaped
            // by the writer.
            writer.WriteElementString("urlimage", System.Web.HttpUtility.UrlEncodeUnicode(strUrlCaptcha));
            writer.WriteEndElement();
            writer.Flush();
            writer.Close();

            // The replace runs over the whole XML string, not just urlimage. For example, "a b" is
            // encoded to "a+b" here and comes back as "a b", but a literal '+' in placeid also
            // becomes a space.
            return stringWriter.ToString().Replace("+", " ");
        }

        /// <summary>
        /// Returns a "Cyvebex" element with Command "ShowPlaceForm" and GUID, PlaceType, placeid,
        /// account and a fixed im value of "false". No value is URL-encoded, so the final replace
        /// only changes literal '+' characters in the arguments.
        /// </summary>
        public string SetXMLPlaceForm(string strGuid, string strProvider, string strPlaceId, string Account)
        {
            System.IO.StringWriter stringWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter writer =
                new System.Xml.XmlTextWriter(stringWriter);
            writer.WriteStartElement("Cyvebex");
            writer.WriteElementString("Command", "ShowPlaceForm");
            writer.WriteElementString("GUID", strGuid);
            writer.WriteElementString("PlaceType", strProvider);
            writer.WriteElementString("placeid", strPlaceId);
            writer.WriteElementString("account", Account);
            writer.WriteElementString("im", "false");
            writer.WriteEndElement();
            writer.Flush();
            writer.Close();

            return stringWriter.ToString().Replace("+", " ");
        }

        /// <summary>
        /// These are static, so every instance of the control shares one value per field; each
        /// starts as an empty string.
        /// </summary>
        public static string _strLastYahooUser = "";
        public static string _strLastDeliciousUser = "";
        public static string _strLastWindowsLiveUser = "";
        public static string _strLastFacebookUser = "";
        public static string _strLastFlickRUser = "";
        #endregion

        /// <summary>
        /// Clicks or fills an element in the frames of a document.
        /// </summary>
        /// <param name="doc">Document to search.</param>
        /// <param name="strElementToClick">Name of the element to click.</param>
        /// <param name="strOption">Additional Text.</param>
        /// <returns>True if found, otherwise false.</returns>	
        public static bool FindElementClickByHTML(mshtml.IHTMLDocument2 doc, string strElementToClick, string strOption)
        {
            // Only the frames of doc are searched, never doc's own elements. A document without
            // frames returns false.
            try
            {
                // frames.length is read again on every loop test, so frames added or removed
                // during the scan change the bound.
                if (doc.frames.length > 0)
                {
                    for (int i = 0; i < doc.frames.length; i++)
                    {
                        try
                        {
                            object item = i;
                            // Frames are fetched by index through a boxed int, because item takes
                            // a ref object. A frame whose document cannot be reached throws here
                            // and is skipped by the catch for each frame.
                            mshtml.IHTMLWindow2 win = (mshtml.IHTMLWindow2)doc.frames.item(ref item);
                            mshtml.IHTMLDocument2 document = win.document;

                            System.Collections.IEnumerator e = ((mshtml.HTMLDocument)document).all.GetEnumerator();
                            // The enumeration also stops at the first null entry, so any elements
                            // after it are never examined.
                            while (e.MoveNext() && e.Current != null)
                            {
                                try
                                {
                                    mshtml.IHTMLElement elementToClick = (mshtml.IHTMLElement)e.Current;

                                    // Branches are tested in order: FACEBOOK, AOL or YAHOO,
                                    // WINDOWSLIVE, MYSPACE, then any option that contains
                                    // TOGOOGLE. The option is uppercased for every element, so
                                    // case does not matter.
                                    if (strOption.ToUpper() == "FACEBOOK")
                                    {
                                        // The whole class attribute must equal strElementToClick
                                        // exactly. An element with the same classes in a different
                                        // order, or with an extra class, does not match.
                                        if (elementToClick.className == strElementToClick)
                                        {
                                            elementToClick.click();
                                            return true;
                                        }
                                    }
                                    else if (strOption.ToUpper() == "AOL" || strOption.ToUpper() == "YAHOO")
                                    {
                                        // For AOL, strElementToClick is ignored and the HTML
                                        // element must contain the literal uppercase serialization
                                        // of an editable body. For YAHOO, it must contain
                                        // strElementToClick; an empty string matches any HTML
                                        // element, because IndexOf("") is 0.
                                        if (strOption.ToUpper() == "AOL")
                                        {
                                            // The text is written to the body of the element's own
                                            // document. Returning true ends the scan of every
                                            // remaining frame.
                                            if (elementToClick.tagName == "HTML" && elementToClick.innerHTML.IndexOf("<BODY contentEditable=true>") != -1)
                                            {
                                                ((mshtml.HTMLDocument)elementToClick.document).body.innerText =
                                    "Hello,\n\r\n\rI’m emailing you about Cyvebex.  It’s a great sidebar app\r" +
                                    "for IE and Firefox and I love what it’s done for my whole\r" +
                                    "Web experience.\n\r\n\rCyvebex is a great time saver, it will alert you of events\r" +
                                    "like new messages and gives you a live Newsfeed of\r" +
                                    "what your friends are up to. Cyvebex works with AOL,\r" +
                                    "Facebook, Gmail, Hotmail/MSN, MySpace, Twitter, Youtube\r" +
                                    "and Yahoo! just to name a few.\n\r\n\rhttp://www.cyvebex.example";

                                                return true;
                                            }
                                        }
                                        else if (elementToClick.tagName == "HTML" && elementToClick.innerHTML.IndexOf(strElementToClick) != -1)
                                        {
                                            ((mshtml.HTMLDocument)elementToClick.document).body.innerText =
                                                    "Hello,\n\r\n\rI’m emailing you about Cyvebex.  It’s a great sidebar app\r" +
                                                    "for IE and Firefox and I love what it’s done for my whole\r" +
                                                    "Web experience.\n\r\n\rCyvebex is a great time saver, it will alert you of events\r" +
                                                    "like new messages and gives you a live Newsfeed of\r" +
                                                    "what your friends are up to. Cyvebex works with AOL,\r" +
                                                    "Facebook, Gmail, Hotmail/MSN, MySpace, Twitter, Youtube\r" +
                                                    "and Yahoo! just to name a few.\n\r\n\rhttp://www.cyvebex.example";

                                            return true;
                                        }
                                    }
                                    else if (strOption.ToUpper() == "WINDOWSLIVE")
                                    {
                                        // The subject is set on an element with id fSubject, but
                                        // the scan goes on. True is returned only when the editor
                                        // surface is found, so the subject is filled only if
                                        // fSubject comes before the surface.
                                        if (elementToClick.id == "fSubject")
                                            elementToClick.innerText = "You´ve got to check out Cyvebex";

                                        // Only the editor surface ends the scan; a page with a
                                        // subject field but no surface gives false.
                                        if (elementToClick.id == "RichTextEditor_surface")
                                        {
                                            elementToClick.innerText =
                                                "Hello,\n\r\n\rI’m emailing you about Cyvebex.  It’s a great sidebar app\r" +
                                                "for IE and Firefox and I love what it’s done for my whole\r" +
                                                "Web experience.\n\r\n\rCyvebex is a great time saver, it will alert you of events\r" +
                                                "like new messages and gives you a live Newsfeed of\r" +
                                                "what your friends are up to. Cyvebex works with AOL,\r" +
                                                "Facebook, Gmail, Hotmail/MSN, MySpace, Twitter, Youtube\r" +
                                                "and Yahoo! just to name a few.\n\r\n\rhttp://www.cyvebex.example";

                                            return true;
                                        }
                                    }
                                    else if (strOption.ToUpper() == "MYSPACE")
                                    {
                                        // Only an element with id punymce is filled; no subject
                                        // field is handled for this option.
                                        if (elementToClick.id == "punymce")
                                        {
                                            elementToClick.innerText =
                                                "Hello,\n\r\n\rI’m emailing you about Cyvebex.  It’s a great sidebar app\r" +
                                                "for IE and Firefox and I love what it’s done for my whole\r" +
                                                "Web experience.\n\r\n\rCyvebex is a great time saver, it will alert you of events\r" +
                                                "like new messages and gives you a live Newsfeed of\r" +
                                                "what your friends are up to. Cyvebex works with AOL,\r" +
                                                "Facebook, Gmail, Hotmail/MSN, MySpace, Twitter, Youtube\r" +
                                                "and Yahoo! just to name a few.\n\r\n\rhttp://www.cyvebex.example";

                                            return true;
                                        }
                                    }
                                    else if (strOption.ToUpper().IndexOf("TOGOOGLE") != -1 && elementToClick.tagName.ToLower() == "textarea" && elementToClick.className != null && elementToClick.className == strElementToClick)
                                    {
                                        // Takes the text after the first '|'. "TOGOOGLE|bob" gives
                                        // "bob". Without a '|', IndexOf returns -1, so the whole
                                        // option string is used.
                                        string UserName = strOption.Substring(strOption.IndexOf("|") + 1);

                                        // Sets innerText on the matched textarea. The className
                                        // null check above keeps the comparison from running on
                                        // elements that have no class.
                                        elementToClick.innerText = UserName;

                                        return true;
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    // A failure on one element, such as a property that throws, is
                                    // discarded and the scan moves to the next element.
                                    ex.ToString();
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // A failure on a whole frame is discarded and the next frame is tried.
                            ex.ToString();
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Only errors outside the frame loop, such as reading doc.frames on a null doc,
                // reach here.
                return false;
            }
            // No frame held an element that the option's rule acted on.
            return false;
        }

        /// <summary>
        /// Searches the top-level document of axWebBrowser1 first, then its frames through the
        /// overload below. Only the AMAZON option can ever return true.
        /// </summary>
        private bool FindElementClickByHTMLAx(string strElementToClick, string strOption)
        {
            try
            {
                // A Document that is null or not an HTML document throws here, and the outer catch
                // returns false.
                mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)axWebBrowser1.Document;

                // Unlike the static finder, this pass looks at the top document's own elements
                // before any frame.
                System.Collections.IEnumerator o = ((mshtml.HTMLDocument)doc).all.GetEnumerator();
                while (o.MoveNext() && o.Current != null)
                {
                    try
                    {
                        mshtml.IHTMLElement elementToClick = (mshtml.IHTMLElement)o.Current;

                        // Matches an INPUT element whose parent's whole class attribute equals
                        // strElementToClick. The root element has no parent, so reading its
                        // className throws, and the empty catch skips it.
                        if ((strOption.ToUpper() == "AMAZON" && elementToClick.parentElement.className == strElementToClick) && elementToClick.tagName == "INPUT")
                        {
                            elementToClick.click();

                            return true;
                        }
                    }
                    catch (System.Exception)
                    { }
                }

                // Reached only when no top-level INPUT matched. The frames are then searched with
                // the same rule.
                return FindElementClickByHTMLAx(doc, strElementToClick, strOption);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Walks each frame of doc with the same AMAZON rule as above: an INPUT whose parent has
        /// exactly the class strElementToClick. A document without frames returns false.
        /// </summary>
        private bool FindElementClickByHTMLAx(mshtml.IHTMLDocument2 doc, string strElementToClick, string strOption)
        {
            try
            {
                if (doc.frames.length > 0)
                {
                    for (int i = 0; i < doc.frames.length; i++)
                    {
                        try
                        {
                            object item = i;
                            mshtml.IHTMLWindow2 win = (mshtml.IHTMLWindow2)doc.frames.item(ref item);
                            mshtml.IHTMLDocument2 document = win.document;

                            System.Collections.IEnumerator e = ((mshtml.HTMLDocument)document).all.GetEnumerator();
                            while (e.MoveNext() && e.Current != null)
                            {
                                try
                                {
                                    mshtml.IHTMLElement elementToClick = (mshtml.IHTMLElement)e.Current;

                                    // The option is checked again for every element, so for any
                                    // other option this loop only enumerates and then returns
                                    // false.
                                    if ((strOption.ToUpper() == "AMAZON" && elementToClick.parentElement.className == strElementToClick) && elementToClick.tagName == "INPUT")
                                    {
                                        elementToClick.click();

                                        return true;
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    // Errors on single elements, including a root element with no
                                    // parent, are discarded and the scan continues.
                                    ex.ToString();
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            ex.ToString();
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Runs on each tick of the Windows Forms timer and retries the current provider's page
        /// action until it succeeds. A provider with no branch here does nothing, and the timer
        /// keeps ticking.
        /// </summary>
        private void timerupdatePage_Tick(object sender, System.EventArgs e)
        {
            try
            {
                // Each branch stops the timer only on success. A page that has not loaded the
                // target yet returns false and is tried again on the next tick.
                if (userAccount.Provider == Provider.Facebook)
                {
                    // CLICK ON FB COMMAND BUTTON
                    string strText =
                    "<a><b>Cyvebex Sidebar - Simplify<br /> your Browsing Experience.</b><br /><br />Cyvebex is a free add for IE<br /> and Firefox. With Cyvebex you<br /> can instantly check new email<br /> messages, status updates,<br /> online friend status and upload<br /> photos...</a>";

                    // The text is replaced before the pager button is searched for, so the
                    // replacement runs on every tick until the click works.
                    FindElementToReplace("Cyvebex", strText);

                    // For this provider userAccount.Action is not cleared; only the timer is
                    // stopped.
                    if (FindElementClickByHTML("UIThumbPagerControl_Button UIThumbPagerControl_Button_Right", userAccount.Provider.ToString()))
                        this.timerupdatePage.Stop();
                }
                else if (userAccount.Provider == Provider.Aol)
                {
                    if (FindElementClickByHTML("", "AOL"))
                    {
                        userAccount.Action = "";
                        this.timerupdatePage.Stop();
                    }
                }
                else if (userAccount.Provider == Provider.YouTube)
                {
                    // The document comes from the browser control of m_cyvebexControl, not from
                    // axWebBrowser1, which FindElementClickByHTMLAx uses.
                    mshtml.HTMLDocument doc = (mshtml.HTMLDocument)((SHDocVw.WebBrowserClass)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document;

                    // The subject is filled only after the message body is filled, and its result
                    // is ignored. A missing subject field does not stop the timer from being
                    // stopped.
                    if (FillMessageBody(doc, "compose_message"))
                    {
                        FillMessageBody(doc, "compose_subject");

                        userAccount.Action = "";
                        this.timerupdatePage.Stop();
                    }
                }
                else if (userAccount.Provider == Provider.Lastfm)
                {
                    if (FindElementClickByHTML("", "LASTFM"))
                    {
                        userAccount.Action = "";
                        this.timerupdatePage.Stop();
                    }
                }
                else if (userAccount.Provider == Provider.WindowsLive)
                {
                    // This call passes the document to the static finder, which searches only its
                    // frames.
                    mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)((SHDocVw.WebBrowserClass)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document;

                    if (FindElementClickByHTML(doc, "", "WINDOWSLIVE"))
                    {
                        userAccount.Action = "";
                        this.timerupdatePage.Stop();
                    }
                }
                else if (userAccount.Provider == Provider.Flickr)
                {
                    mshtml.HTMLDocument doc = (mshtml.HTMLDocument)((SHDocVw.WebBrowserClass)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document;

                    if (FillMessageBody(doc, "message"))
                    {
                        FillMessageBody(doc, "subject");

                        userAccount.Action = "";
                        this.timerupdatePage.Stop();
                    }
                }
                else if (userAccount.Provider == Provider.MySpace)
                {
                    mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)((SHDocVw.WebBrowserClass)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document;

                    if (FindElementClickByHTML(doc, "", "MYSPACE"))
                    {
                        userAccount.Action = "";
                        this.timerupdatePage.Stop();
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Stops its timer before acting, so the logout runs at most once per start. While
        /// WebBrowser is null, the timer keeps running and the check is repeated.
        /// </summary>
        private void timerLogoutMails_Tick(object sender, System.EventArgs e)
        {
            if (m_cyvebexControl.WebBrowser != null)
            {
                this.timerLogoutMails.Stop();

                // Only the flag checked here decides whether WindowsLiveLogin(false) runs. bAgain
                // is cleared before that call.
                if (userAccount.Provider == Provider.WindowsLive && bLoginWindowsLive)
                {
                    //AutoLogout WindowsLive
                    bAgain = false;

                    WindowsLiveLogin(false);
                }

                // Both flags are cleared before GMailLogin(false), so a later tick or login
                // callback sees them as false.
                if (userAccount.Provider == Provider.Google && bAboutBlankGmail)
                {
                    //AutoLogout Gmail
                    bAboutBlankGmail = false;
                    bGmailAgain = false;

                    GMailLogin(false);
                }
            }
        }

        /// <summary>
        /// System.Timers handler that stops itself, refreshes the browser and may re-arm the
        /// page-update timer. Because it stops first, a refresh that throws is swallowed and the
        /// timer is not restarted.
        /// </summary>
        private void timerRefreshPage_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Stopping first makes each refresh a single shot; something else has to start the
                // timer again.
                this.timerRefreshPage.Stop();

                // Refresh the page to erfresh all data
                m_cyvebexControl.WebBrowser.Refresh();

                // Only these two providers restart timerupdatePage after a refresh, so their page
                // action runs again on the reloaded page.
                if (userAccount.Provider == Provider.Flickr || userAccount.Provider == Provider.Lastfm)
                {
                    // This compares with the empty string, so a null Action does not restart the
                    // timer.
                    if (userAccount.Action == "")
                    {
                        this.timerupdatePage.Start();
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Same steps as timerLogoutMails_Tick, for use when the timer raises Elapsed instead of
        /// Tick. Any change to one should be mirrored in the other.
        /// </summary>
        private void timerLogoutMails_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (m_cyvebexControl.WebBrowser != null)
            {
                this.timerLogoutMails.Stop();

                if (userAccount.Provider == Provider.WindowsLive && bLoginWindowsLive)
                {
                    //AutoLogout WindowsLive
                    bAgain = false;

                    WindowsLiveLogin(false);
                }

                if (userAccount.Provider == Provider.Google && bAboutBlankGmail)
                {
                    //AutoLogout Gmail
                    bAboutBlankGmail = false;
                    bGmailAgain = false;

                    GMailLogin(false);
                }
            }
        }

        /// <summary>
        /// System.Timers version of the page-update handler. It adds a staged Facebook flow driven
        /// by _nFB and a Google contact step. The other providers behave as in
        /// timerupdatePage_Tick.
        /// </summary>
        private void timerupdatePage_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (userAccount.Provider == Provider.Facebook)
                {
                    // When _nFB is 1, nTimes is reset, the timer is stopped, and the current body
                    // HTML goes to CyvebexShareFacebook; no element is clicked on this tick.
                    if (_nFB == 1)
                    {
                        nTimes = 0;

                        this.timerupdatePage.Stop();

                        // The document is fetched at the time of the tick, so its body reflects
                        // whatever the page holds right then.
                        mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)((SHDocVw.WebBrowserClass)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document;
                        CyvebexShareFacebook(doc.body.innerHTML);
                    }

                    else if (_nFB == 2)
                    {
                        // The script sets an input's value before the attachment button is
                        // clicked. stepNavigate is incremented whether or not the click succeeds.
                        this.execJavaScriptIE("document.getElementById('data[url]').value = 'http://www.cyvebex.example';");
                        stepNavigate = stepNavigate + 1;

                        // On success the timer is stopped and started again, which restarts its
                        // interval. _nFB becomes 3, so later ticks take the final else branch.
                        if (FindElementClickByHTML("UIComposer_Attachment_Button", userAccount.Provider.ToString()))
                        {
                            this.timerupdatePage.Stop();

                            userAccount.Action = "";

                            this.timerupdatePage.Start();

                            _nFB = 3;
                        }
                        else
                        {
                            // On failure the timer is also stopped, so no further tick retries
                            // here unless something else starts the timer again.
                            this.timerupdatePage.Stop();

                            userAccount.Action = "";

                            // nTimes counts failed click attempts. On the fourth failure it
                            // returns to 0, so the count runs 1, 2, 3, then 0 again.
                            nTimes = nTimes + 1;

                            if (nTimes == 4)
                            {
                                nTimes = 0;
                                this.timerupdatePage.Stop();

                                userAccount.Action = "";
                            }
                        }
                    }
                    else
                    {
                        // CLICK ON FB COMMAND BUTTON
                        string strText =
                        "<a><b>Cyvebex Sidebar - Simplify<br /> your Browsing Experience.</b><br /><br />Cyvebex is a free add for IE<br /> and Firefox. With Cyvebex you<br /> can instantly check new email<br /> messages, status updates,<br /> online friend status and upload<br /> photos...</a>";

                        // _nFB values other than 1 and 2, including 3 after a successful
                        // attachment click, replace the text and then try the pager button, as the
                        // Tick handler does.
                        FindElementToReplace("Cyvebex", strText);

                        if (FindElementClickByHTML("UIThumbPagerControl_Button UIThumbPagerControl_Button_Right", userAccount.Provider.ToString()))
                            this.timerupdatePage.Stop();
                    }
                }
                else if (userAccount.Provider == Provider.Aol)
                {
                    if (FindElementClickByHTML("", "AOL"))
                    {
                        userAccount.Action = "";
                        this.timerupdatePage.Stop();
                    }
                }
                else if (userAccount.Provider == Provider.YouTube)
                {
                    mshtml.HTMLDocument doc = (mshtml.HTMLDocument)((SHDocVw.WebBrowserClass)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document;

                    if (FillMessageBody(doc, "compose_message"))
                    {
                        FillMessageBody(doc, "compose_subject");

                        userAccount.Action = "";
                        this.timerupdatePage.Stop();
                    }
                }
                else if (userAccount.Provider == Provider.Lastfm)
                {
                    if (FindElementClickByHTML("", "LASTFM"))
                    {
                        userAccount.Action = "";
                        this.timerupdatePage.Stop();
                    }
                }
                else if (userAccount.Provider == Provider.WindowsLive)
                {
                    mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)((SHDocVw.WebBrowserClass)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document;

                    // On success Action is cleared before the timer stops. The finder searches
                    // only the frames of the document.
                    if (FindElementClickByHTML(doc, "", "WINDOWSLIVE"))
                    {
                        userAccount.Action = "";

                        this.timerupdatePage.Stop();
                    }
                }
                else if (userAccount.Provider == Provider.Flickr)
                {
                    mshtml.HTMLDocument doc = (mshtml.HTMLDocument)((SHDocVw.WebBrowserClass)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document;

                    if (FillMessageBody(doc, "message"))
                    {
                        FillMessageBody(doc, "subject");

                        userAccount.Action = "";
                        this.timerupdatePage.Stop();
                    }
                }
                else if (userAccount.Provider == Provider.MySpace)
                {
                    mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)((SHDocVw.WebBrowserClass)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document;

                    if (FindElementClickByHTML(doc, "", "MYSPACE"))
                    {
                        userAccount.Action = "";
                        this.timerupdatePage.Stop();
                    }
                }
                else if (userAccount.Provider == Provider.Google && bContactGmail)
                {
                    // The timer is stopped before the fill is tried, so the Google step runs once,
                    // and its result is ignored. This branch needs bContactGmail set; otherwise
                    // Google does nothing here.
                    this.timerupdatePage.Stop();
                    bAboutBlankGmail = false;

                    mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)((SHDocVw.WebBrowserClass)m_cyvebexControl.WebBrowser.GetBrowserControl()).Document;
                    // "TOGOOGLE|" plus NameLink selects the textarea rule in the static finder.
                    // The text after the '|' (NameLink) is written into a textarea whose class is
                    // exactly "dK nr".
                    FindElementClickByHTML(doc, "dK nr", "TOGOOGLE|" + userAccount.NameLink);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Signature for a method that receives an XML string and returns nothing.
        /// </summary>
        public delegate void SetDatesPlaceDelegate(string strXML);
    }

    /// <summary>
    /// Certificate check for the ICertificatePolicy interface; despite its name, the decision
    /// depends only on the problem code passed in.
    /// </summary>
    class AcceptAllCertificatePolicy : ICertificatePolicy
    {
        #region ICertificatePolicy Members
        /// <summary>
        /// The service point, certificate and request are not inspected. Any nonzero certProb
        /// returns false and the certificate is rejected.
        /// </summary>
        public bool CheckValidationResult(ServicePoint sPoint,
                                          X509Certificate cert, WebRequest wRequest, int certProb)
        {
            // Accept only certificates without validation problems
            return certProb == 0;
        }
        #endregion
    }
}
