// Stand-in for the Flash Player ActiveX control (the AxShockwaveFlashObjects interop): a blank panel
// naming its movie. A movie here is a text file that plays the movie's part: each line is an
// ExternalInterface <invoke> request raised as FlashCall, or "fscommand COMMAND ARGS" raised as FSCommand;
// each call and the value returned to it are printed.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
    public class _IShockwaveFlashEvents_FlashCallEvent
    {
        public string request;
        public _IShockwaveFlashEvents_FlashCallEvent(string request) { this.request = request; }
    }

    public class _IShockwaveFlashEvents_FSCommandEvent
    {
        public string command;
        public string args;
        public _IShockwaveFlashEvents_FSCommandEvent(string command, string args) { this.command = command; this.args = args; }
    }

    public delegate void _IShockwaveFlashEvents_FlashCallEventHandler(object sender, _IShockwaveFlashEvents_FlashCallEvent e);
    public delegate void _IShockwaveFlashEvents_FSCommandEventHandler(object sender, _IShockwaveFlashEvents_FSCommandEvent e);

    public class AxShockwaveFlash : Control, ISupportInitialize
    {
        private string _movie = "";
        private string _returnValue;
        private string[] _script = new string[0];
        private int _line;
        private readonly Timer _player = new Timer();

        public AxShockwaveFlash()
        {
            BackColor = Color.White;
            _player.Interval = 400;
            _player.Tick += delegate { PlayLine(); };
        }

        public event _IShockwaveFlashEvents_FlashCallEventHandler FlashCall;
        public event _IShockwaveFlashEvents_FSCommandEventHandler FSCommand;

        public AxHost.State OcxState { get; set; }
        public string Movie { get { return _movie; } set { LoadMovie(0, value); } }

        public void LoadMovie(int layer, string url)
        {
            _movie = url;
            _script = File.Exists(url) ? File.ReadAllLines(url) : new string[0];
            _line = 0;
            _player.Enabled = _script.Length > 0;
            Invalidate();
        }

        public void StopPlay() { _player.Stop(); }
        public void SetReturnValue(string returnValue) { _returnValue = returnValue; }

        /// <summary>Raises FlashCall as the movie would and gives back the value the host returned.</summary>
        public string CallFromMovie(string request)
        {
            _returnValue = null;
            if (FlashCall != null) FlashCall(this, new _IShockwaveFlashEvents_FlashCallEvent(request));
            return _returnValue;
        }

        public void FSCommandFromMovie(string command, string args)
        {
            if (FSCommand != null) FSCommand(this, new _IShockwaveFlashEvents_FSCommandEvent(command, args));
        }

        private void PlayLine()
        {
            while (_line < _script.Length && _script[_line].Trim().Length == 0) _line++;
            if (_line >= _script.Length) { _player.Stop(); return; }
            string line = _script[_line++].Trim();
            Console.WriteLine(Path.GetFileName(_movie) + ": " + line);
            if (line.StartsWith("fscommand "))
            {
                string[] parts = line.Split(new char[] { ' ' }, 3);
                FSCommandFromMovie(parts[1], parts.Length > 2 ? parts[2] : "");
            }
            else
            {
                Console.WriteLine("  returned: " + CallFromMovie(line));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawString("Flash movie: " + Path.GetFileName(_movie), Font, Brushes.Gray, 4, 4);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _player.Dispose();
            base.Dispose(disposing);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
