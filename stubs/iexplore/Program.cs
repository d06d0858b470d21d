// Stand-in for Internet Explorer: a window for the URL it is given, with IE's part for the add-in and
// no more: it loads CyvebexIE.dll from its own folder, creates the browser helper object and the
// sidebar band (the explorer bar), hands each the browser by SetSite, and navigates.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace IEStandIn
{
    static class Program
    {
        const string SIDEBAR_CLSID = "{AE07101B-6902-0272-AF68-0333EA26E113}";

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Form window = new Form();
            window.Size = new System.Drawing.Size(1000, 700);
            TextBox page = new TextBox();
            page.Multiline = true;
            page.ReadOnly = true;
            page.ScrollBars = ScrollBars.Vertical;
            page.Dock = DockStyle.Fill;
            window.Controls.Add(page);
            window.CreateControl();

            SHDocVw.WebBrowserClass browser = new SHDocVw.WebBrowserClass(page);
            browser.DocumentComplete += delegate(object pDisp, ref object URL)
            {
                window.Text = browser.LocationName + " - Internet Explorer";
                page.Text = browser.LocationURL + Environment.NewLine + Environment.NewLine + ((mshtml.IHTMLDocument2)browser.Document).body.innerText;
            };

            Assembly addin = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "CyvebexIE.dll"));
            object bho = Activator.CreateInstance(addin.GetType("Cyvebex.CyvebexBHO"));
            bho.GetType().GetMethod("SetSite").Invoke(bho, new object[] { browser });

            Control band = (Control)Activator.CreateInstance(addin.GetType("Cyvebex.CyvebexControl"));
            band.Dock = DockStyle.Left;
            band.Width = 220;
            window.Controls.Add(band);
            band.GetType().GetMethod("SetSite").Invoke(band, new object[] { browser });
            browser.BrowserBarRequested += delegate(string clsid, bool show)
            {
                if (string.Compare(clsid, SIDEBAR_CLSID, true) == 0) band.Visible = show;
            };

            object o = null;
            browser.Navigate(args.Length > 0 ? args[0] : "about:blank", ref o, ref o, ref o, ref o);
            Application.Run(window);
        }
    }
}
