// Stand-in for Internet Explorer: a window for the URL it is given, with IE's part for the add-in and
// no more: it loads CyvebexIE.dll from its own folder, creates the browser helper object and the
// sidebar band (the explorer bar), hands each the browser by SetSite, and navigates.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace IEStandIn
{
    public class IEWindow : Form
    {
        const string SIDEBAR_CLSID = "{AE07101B-6902-0272-AF68-0333EA26E113}";

        public readonly SHDocVw.WebBrowserClass Browser;
        public readonly object BHO;
        public readonly Control Band;

        public IEWindow()
        {
            Size = new System.Drawing.Size(1000, 700);
            TextBox page = new TextBox();
            page.Multiline = true;
            page.ReadOnly = true;
            page.ScrollBars = ScrollBars.Vertical;
            page.Dock = DockStyle.Fill;
            Controls.Add(page);
            CreateControl();

            Browser = new SHDocVw.WebBrowserClass(page);
            // shown once the add-in's own DocumentComplete handlers have run, with what they filled in
            Browser.DocumentComplete += delegate(object pDisp, ref object URL)
            {
                BeginInvoke((MethodInvoker)delegate
                {
                    Text = Browser.LocationName + " - Internet Explorer";
                    page.Text = Browser.LocationURL + Environment.NewLine + Environment.NewLine + ((mshtml.IHTMLDocument2)Browser.Document).body.innerText;
                    Console.WriteLine("page: " + Browser.LocationURL + " | " + ((mshtml.IHTMLDocument2)Browser.Document).body.innerText.Trim());
                });
            };

            Assembly addin = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(IEWindow).Assembly.Location), "CyvebexIE.dll"));
            BHO = Activator.CreateInstance(addin.GetType("Cyvebex.CyvebexBHO"));
            BHO.GetType().GetMethod("SetSite").Invoke(BHO, new object[] { Browser });

            Band = (Control)Activator.CreateInstance(addin.GetType("Cyvebex.CyvebexControl"));
            Band.Dock = DockStyle.Left;
            Band.Width = 220;
            Controls.Add(Band);
            Band.GetType().GetMethod("SetSite").Invoke(Band, new object[] { Browser });
            Browser.BrowserBarRequested += delegate(string clsid, bool show)
            {
                if (string.Compare(clsid, SIDEBAR_CLSID, true) == 0) Band.Visible = show;
            };
        }

        public void Navigate(string url)
        {
            object o = null;
            Browser.Navigate(url, ref o, ref o, ref o, ref o);
        }
    }

    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            IEWindow window = new IEWindow();
            window.Navigate(args.Length > 0 ? args[0] : "about:blank");
            Application.Run(window);
        }
    }
}
