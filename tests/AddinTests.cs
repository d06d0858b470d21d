using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;
using IEStandIn;

namespace Cyvebex.Tests
{
    // The add-in as the IE stand-in starts it (check.sh runs these under Xvfb).
    public class AddinTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly List<Form> _forms = new List<Form>();

        public AddinTests() { Directory.CreateDirectory(_dir); }

        public void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
        }

        string Page(string name, string html)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, html);
            return path;
        }

        static void Pump(Func<bool> until)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!until() && sw.ElapsedMilliseconds < 5000) { Application.DoEvents(); Thread.Sleep(5); }
        }

        IEWindow OpenIE(string url)
        {
            IEWindow window = new IEWindow();
            window.Show();
            window.Navigate(url);
            Pump(() => window.Text.StartsWith(window.Browser.LocationName));
            return window;
        }

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        // The movie's call: returns the value the form gave back, decoded.
        static string Call(object form, string function, params string[] args)
        {
            string request = new XElement("invoke", new XAttribute("name", function), new XAttribute("returntype", "xml"),
                new XElement("arguments", args.Select(a => new XElement("string", a)))).ToString();
            string result = Field<CyvebexFlashPlayer>(form, "axShockwaveFlash").CallFromMovie(request);
            return result == null ? null : XElement.Parse(result).Value;
        }

        static T Shown<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().Single(f => f.Visible);
        }

        [Fact]
        public void ShareButton_FollowsTheBrowserWidth_AndOpensTheSharePageWithThisPage()
        {
            string page = Page("article.html", "<html><head><title>My article</title></head><body><p>" + new string('x', 250) + "</p></body></html>");
            IEWindow window = OpenIE(page);
            GButtonControl button = window.Controls.OfType<GButtonControl>().Single();
            window.Width += 120;
            Pump(() => button.Location.X == window.Browser.Width - 182);
            Assert.Equal(new Point(window.Browser.Width - 182, 4), button.Location);

            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });

            XElement data = XElement.Parse(Call(Shown<GShareDetailsForm>(), "getData"));
            Assert.Equal("SnizzleDizzle", data.Element("Command").Value);
            Assert.Equal(page, HttpUtility.UrlDecode(data.Element("FullURL").Value));
            Assert.Equal("My article", HttpUtility.UrlDecode(data.Element("Title").Value));
            Assert.Equal(new string('x', 200), HttpUtility.UrlDecode(data.Element("ArticleText").Value));
        }

        [Fact]
        public void SharePage_SavesSharePlaces_SendsThemNextTime_AndCloses()
        {
            IEWindow window = OpenIE(Page("p.html", "<html><body>text</body></html>"));
            CyvebexBHO bho = (CyvebexBHO)window.BHO;
            bho.showShareControl();
            GShareDetailsForm share = Shown<GShareDetailsForm>();
            Call(share, "getData");
            Assert.Equal("False", Call(share, "hasDataReady"));

            Call(share, "saveSharePlaces", "Facebook|Twitter");
            Call(share, "close");
            Pump(() => !share.Visible);
            Assert.False(share.Visible);
            Assert.Equal("Facebook|Twitter", Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Cyvebex").GetValue("SharePlaces"));

            bho.showShareControl();
            Assert.True(share.Visible);
            XElement data = XElement.Parse(Call(share, "getData"));
            Assert.Equal("Facebook|Twitter", HttpUtility.UrlDecode(data.Element("SharePlaces").Value));
        }

        [Fact]
        public void PlacesList_OpensFromTheSidebar_ResizesAndHidesWithSetDates()
        {
            IEWindow window = OpenIE(Page("p.html", "<html><body>text</body></html>"));
            Call(window.Band, "ShowPlaceForm");
            PlacesForm places = Shown<PlacesForm>();

            Call(places, "setHeight", "300");
            Assert.Equal(310, places.Height);
            Call(places, "resize", "480||320");
            Assert.Equal(480, places.WidthFlex);
            Assert.Equal(335, places.HeightFlex);

            Call(places, "HidePlaceForm");
            Assert.False(places.Visible);
            Assert.Equal("HidePlaceForm", XElement.Parse(Call(window.Band, "getData")).Element("Command").Value);
            Call(places, "openPlacesList");
            Assert.Equal("openPlacesList", XElement.Parse(Call(window.Band, "getData")).Element("Command").Value);
        }

        [Fact]
        public void DetailsPanel_SlidesIn_OpensAnAccountAndForgotPassword_SlidesOut()
        {
            IEWindow window = OpenIE(Page("p.html", "<html><body>text</body></html>"));
            CyvebexControl band = (CyvebexControl)window.Band;
            Call(band, "ShowDetailsForm", "<Cyvebex><Command>Details</Command></Cyvebex>");
            GDetailsForm details = band.m_gDetailsForm;
            Pump(() => details.Location.X >= 0);
            Assert.True(details.Visible);
            Assert.InRange(details.Location.X, 0, 12);
            Assert.Equal("<Cyvebex><Command>Details</Command></Cyvebex>", Call(details, "getData"));

            Call(details, "showAccountDocument", "", "Hi5", "places", "empty", "me|secret|4");
            Assert.Equal("http://www.hi5.com/friend/displayHomePage.do", window.Browser.LocationURL);

            Field<CyvebexFlashPlayer>(details, "axShockwaveFlash").FSCommandFromMovie("showDocument", "http://localhost/forgot_password.html|me");
            Assert.Equal("http://localhost/forgot_password.html", window.Browser.LocationURL);

            Call(details, "close");
            Pump(() => !details.Visible);
            Assert.Null(band.m_gDetailsForm);
            Assert.False(details.Visible);
        }

        [Fact]
        public void PhotoUploader_SendsTheSelectedPlaceAndAlbumRequestsToTheApplication_AndFadesOut()
        {
            using (FakeCyvebexApp app = new FakeCyvebexApp())
            {
                IEWindow window = OpenIE(Page("p.html", "<html><body>text</body></html>"));
                CyvebexControl band = (CyvebexControl)window.Band;
                Call(band, "ShowPhotoUploader", "7");
                GPhotoUploaderForm uploader = band.m_gPhotoUploaderForm;

                Call(uploader, "getSelectedPlace");
                XElement sent = XElement.Parse(app.Next());
                Assert.Equal("GetSelectedPlace", sent.Element("Command").Value);
                Assert.Equal("7", sent.Element("PlaceID").Value);
                Assert.Equal("SelectedPlace", XElement.Parse(Call(uploader, "getData")).Element("Command").Value);

                Call(uploader, "processDataControl", "<Cyvebex><Command>GetAlbum</Command><PlaceID>7</PlaceID></Cyvebex>");
                Assert.Equal("<Cyvebex><Command>GetAlbum</Command><PlaceID>7</PlaceID></Cyvebex>", app.Next());

                Call(uploader, "close");
                Pump(() => band.m_gPhotoUploaderForm == null);
                Assert.True(uploader.IsDisposed);
            }
        }

        [Fact]
        public void OpenAccount_ShowsEachProvidersMessage_AndFillsTheYahooVerifyPage()
        {
            IEWindow window = OpenIE(Page("p.html", "<html><body>text</body></html>"));
            BrowserNavigation navigation = ((CyvebexControl)window.Band).WebNavigation;

            navigation.Navigate("", "Aol", "", "Sent Items|1234", "me|pw|1");
            Assert.Equal("http://webmail.aol.com/42951/aol/en-us/mail/display-message.aspx?folder=Sent&uid=1.1234", window.Browser.LocationURL);
            navigation.Navigate("", "Yahoo", "", "1_2+3/4|Inbox", "me|pw|1");
            Assert.Equal("http://us.mg1.mail.yahoo.com/dc/launch?.rand=1&action=showMessage&mid=1_2%2b3%2f4&fid=Inbox", window.Browser.LocationURL);
            navigation.Navigate("", "WindowsLive", "", "msg9|fld2", "me|pw|1");
            Assert.StartsWith("http://sn113w.snt113.mail.live.com/mail/InboxLight.aspx?ReadMessageId=msg9&FolderID=fld2&n=", window.Browser.LocationURL);

            navigation.Navigate("", "Yahoo", "", "", "me@yahoo.com|s'ecret|1");
            Assert.Equal("http://mail.yahoo.com/", window.Browser.LocationURL);
            Directory.CreateDirectory(_dir + "/https:/login.yahoo.com/config");
            mshtml.HTMLDocumentClass.Scripts.Clear();
            window.Navigate(Page("https://login.yahoo.com/config/login_verify2.html", "<html><body><form><input id=username><input id=passwd></form></body></html>"));
            Pump(() => mshtml.HTMLDocumentClass.Scripts.Count == 4);
            Assert.Equal("document.getElementById(\"username\").value = 'me@yahoo.com';", mshtml.HTMLDocumentClass.Scripts[0]);
            Assert.Equal("document.getElementById(\"passwd\").value = 's\\u0027ecret';", mshtml.HTMLDocumentClass.Scripts[1]);
            Assert.Equal("document.forms[0].submit();", mshtml.HTMLDocumentClass.Scripts[3]);
        }

        [Fact]
        public void OpenAccount_Gmail_SignsInThenSearchesFromSubjectDate()
        {
            IEWindow window = OpenIE(Page("p.html", "<html><body>text</body></html>"));
            CyvebexControl band = (CyvebexControl)window.Band;
            AxSHDocVw.AxWebBrowser hidden = Field<NavigateIEControl>(band, "_navigateIEControl").Controls.OfType<AxSHDocVw.AxWebBrowser>().Single();

            band.WebNavigation.Navigate("", "Google", "", "Ann Lee|Hi there|12/01/2026 10:00|Inbox", "me@gmail.com|p&w|2");
            Assert.Equal("https://www.google.com/accounts/ServiceLoginAuth?continue=http%3A%2F%2Fmail.google.com%2Fmail&service=mail&rm=false&Email=me%40gmail.com", hidden.LocationURL);
            Assert.Equal("Passwd=p%26w", hidden.PostedData);
            Pump(() => hidden.LocationURL.Contains("as_from"));
            string date = HttpUtility.UrlEncode(Convert.ToDateTime("12/01/2026").ToUniversalTime().ToString());
            Assert.Equal("http://mail.google.com/mail/h/?s=v&fv=as&as_from=Ann+Lee&as_subj=Hi+there&as_within=1d&as_date=" + date, hidden.LocationURL);
        }

        [Fact]
        public void ShareCyvebex_OpensLinkedInsComposePage_AndFillsIt()
        {
            IEWindow window = OpenIE(Page("p.html", "<html><body>text</body></html>"));
            ((CyvebexControl)window.Band).WebNavigation.Navigate("", "LinkedIn", "", "ShareCyvebex", "me|pw|1");
            Assert.Equal("http://www.linkedin.com/msgToConns?displayCreate=&trk=hb_side_cmpmsg", window.Browser.LocationURL);

            window.Navigate(Page("compose.html", "<html><body><input name='subject-msgForm'><textarea name='body-msgForm'></textarea></body></html>"));
            mshtml.HTMLDocument doc = (mshtml.HTMLDocument)window.Browser.Document;
            Pump(() => ((mshtml.IHTMLElement)doc.getElementsByName("body-msgForm").item(0, 0)).innerText.Length > 0);
            Assert.Equal("You´ve got to check out Cyvebex", ((mshtml.IHTMLElement)doc.getElementsByName("subject-msgForm").item(0, 0)).innerText);
            Assert.StartsWith("Hello,", ((mshtml.IHTMLElement)doc.getElementsByName("body-msgForm").item(0, 0)).innerText);

            // the text to replace is looked for in every frame, not the first alone
            Page("f1.html", "<html><body><p>other</p></body></html>");
            Page("f2.html", "<html><body><p>Cyvebex</p></body></html>");
            window.Navigate(Page("frames.html", "<html><body><iframe src='f1.html'></iframe><iframe src='f2.html'></iframe></body></html>"));
            Pump(() => window.Browser.LocationURL.EndsWith("frames.html"));
            Assert.True(((NavigateIEControl)((CyvebexControl)window.Band).WebNavigation).FindElementToReplace("Cyvebex", "<b>Cyvebex Sidebar</b>"));
        }

        [Fact]
        public void FillMessageBody_WritesTheTextThatEachFieldNameTakes()
        {
            mshtml.HTMLDocument doc = new mshtml.HTMLDocumentClass(Page("f.html", "<html><body><textarea name='message'></textarea><textarea name='text'></textarea><input name='subject'></body></html>"));
            Assert.True(NavigateIEControl.FillMessageBody(doc, "message"));
            Assert.True(NavigateIEControl.FillMessageBody(doc, "text"));
            Assert.True(NavigateIEControl.FillMessageBody(doc, "subject"));
            Assert.False(NavigateIEControl.FillMessageBody(doc, "missing"));
            Assert.StartsWith("Hello,\n\r\n\rI’m emailing you about Cyvebex.", ((mshtml.IHTMLElement)doc.getElementsByName("message").item(0, 0)).innerText);
            Assert.Equal("You´ve got to check out Cyvebex\n\rhttp://www.cyvebex.example", ((mshtml.IHTMLElement)doc.getElementsByName("text").item(0, 0)).innerText);
            Assert.Equal("You´ve got to check out Cyvebex", ((mshtml.IHTMLElement)doc.getElementsByName("subject").item(0, 0)).innerText);
        }

        [Fact]
        public void SidebarXml_CaptchaPlaceFormAndAuthentication()
        {
            IEWindow window = OpenIE("about:blank");
            NavigateIEControl navigation = (NavigateIEControl)((CyvebexControl)window.Band).WebNavigation;
            Assert.Equal("<Cyvebex><Command>captchaplace</Command><provider>yahoo</provider><placeid>5</placeid><urlimage>http%3a%2f%2flocalhost%2fc.png%3fa%3d1 2</urlimage></Cyvebex>",
                navigation.CreateXMLCaptcha("http://localhost/c.png?a=1 2", "Yahoo", "5"));
            Assert.Equal("<Cyvebex><Command>ShowPlaceForm</Command><GUID>g</GUID><PlaceType>Hi5</PlaceType><placeid>5</placeid><account>me</account><im>false</im></Cyvebex>",
                navigation.SetXMLPlaceForm("g", "Hi5", "5", "me"));

            CyvebexPlaceAccountBase account = CyvebexPlaceAccountBase.Create(Provider.Delicious);
            account.Account = "me";
            account.PlaceID = 8;
            account.Authenticate = false;
            Assert.Equal("<Cyvebex><Command>Authentication</Command><provider>delicious</provider><placeid>8</placeid><account>me</account><authenticate>false</authenticate></Cyvebex>",
                account.SendMessageAuthentication());
        }

        [Fact]
        public void ExternalInterface_DecodesEachValueType_AndEncodesResults()
        {
            ExternalInterfaceCall call = ExternalInterfaceSerializer.DecodeInvoke(
                "<invoke name=\"f\" returntype=\"xml\"><arguments><string>a&amp;b</string><number>2.5</number><true/><false/><null/><undefined/>" +
                "<array><property id=\"0\"><string>x</string></property></array><object><property id=\"k\"><number>1</number></property></object></arguments></invoke>");
            Assert.Equal("f", call.FunctionName);
            Assert.Equal(new object[] { "a&b", 2.5, true, false, null, null }, call.Arguments.Take(6).ToArray());
            Assert.Equal(new ArrayList { "x" }, call.Arguments[6]);
            Assert.Equal(1.0, ((Hashtable)call.Arguments[7])["k"]);

            Assert.Equal("<string>a&lt;b</string>", ExternalInterfaceSerializer.EncodeResult("a<b"));
            Assert.Equal("<true />", ExternalInterfaceSerializer.EncodeResult(true));
            Assert.Equal("<number>2.5</number>", ExternalInterfaceSerializer.EncodeResult(2.5));
            Assert.Equal("<null />", ExternalInterfaceSerializer.EncodeResult(null));
            Assert.Equal("<array><property id=\"0\"><string>x</string></property></array>", ExternalInterfaceSerializer.EncodeResult(new ArrayList { "x" }));
            Assert.Equal("<object><property id=\"k\"><false /></property></object>", ExternalInterfaceSerializer.EncodeResult(new Hashtable { { "k", false } }));
        }

        [Fact]
        public void HexFilter_EscapesCharactersPast127ByTheirWidth()
        {
            Assert.Equal("caf%u00E9 %u0101 %u4E2D", GPhotoUploaderForm.HexFilter("café ā 中"));
        }

        // The Cyvebex application's end of the pipe, for one test.
        class FakeCyvebexApp : IDisposable
        {
            readonly Queue<string> _received = new Queue<string>();
            readonly Thread _thread;
            volatile bool _stop;

            public FakeCyvebexApp()
            {
                _thread = new Thread(() =>
                {
                    while (!_stop)
                    {
                        using (NamedPipeServerStream pipe = new NamedPipeServerStream(NamedPipeListener.STR_CYVEBEX_PIPE, PipeDirection.InOut, 1))
                        {
                            try
                            {
                                pipe.WaitForConnection();
                                string message = new StreamReader(pipe).ReadLine();
                                if (message == null) continue;
                                lock (_received) _received.Enqueue(message);
                                StreamWriter writer = new StreamWriter(pipe);
                                writer.WriteLine(message.Replace("GetSelectedPlace", "SelectedPlace"));
                                writer.Flush();
                            }
                            catch (IOException) { }
                        }
                    }
                });
                _thread.IsBackground = true;
                _thread.Start();
            }

            public string Next()
            {
                Pump(() => { lock (_received) return _received.Count > 0; });
                lock (_received) return _received.Dequeue();
            }

            public void Dispose()
            {
                _stop = true;
                try { using (NamedPipeClientStream c = new NamedPipeClientStream(".", NamedPipeListener.STR_CYVEBEX_PIPE)) c.Connect(500); } catch (Exception) { }
            }
        }
    }
}
