using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace Cyvebex
{
    /// <summary>
    /// IPC with the Cyvebex application over named pipes: listens on a pipe named by GuidIPC for the
    /// application's messages, and sends one-line messages to the application's pipe.
    /// </summary>
    public class NamedPipeListener
    {
        public const string STR_CYVEBEX_PIPE = "CyvebexIPC";
        private const int CONNECT_TIMEOUT = 2000;

        public delegate void MessageReceivedHandler(string strMessage);
        public event MessageReceivedHandler MessageReceived;

        private string _guidIPC = Guid.NewGuid().ToString();
        private NamedPipeServerStream _pipeServer = null;
        private Thread _listenThread = null;
        private volatile bool _bListening = false;

        public string GuidIPC
        {
            get { return _guidIPC; }
        }

        public bool CreateIPCConnection()
        {
            try
            {
                _pipeServer = new NamedPipeServerStream(_guidIPC, PipeDirection.InOut, 1);
                _bListening = true;
                _listenThread = new Thread(new ThreadStart(Listen));
                _listenThread.IsBackground = true;
                _listenThread.Start();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void DestroyIPCConnection()
        {
            _bListening = false;
            if (_pipeServer != null)
            {
                _pipeServer.Dispose();
                _pipeServer = null;
            }
        }

        private void Listen()
        {
            NamedPipeServerStream pipeServer = _pipeServer;
            while (_bListening)
            {
                try
                {
                    pipeServer.WaitForConnection();
                    StreamReader reader = new StreamReader(pipeServer);
                    string strMessage = reader.ReadLine();
                    pipeServer.Disconnect();
                    if (strMessage != null && MessageReceived != null)
                        MessageReceived(strMessage);
                }
                catch (Exception)
                {
                    if (!_bListening)
                        return;
                }
            }
        }

        /// <summary>ThreadPool callback: sends the message to the application.</summary>
        public void SendIPCMessage(object oMessage)
        {
            try
            {
                SendIPCMessage(oMessage as string, false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Sends the message; with bWaitAnswer, the application's answer is received as a message.</summary>
        public bool SendIPCMessage(string strMessage, bool bWaitAnswer)
        {
            try
            {
                string strAnswer = Exchange(strMessage, bWaitAnswer);
                if (bWaitAnswer && strAnswer.Length > 0 && MessageReceived != null)
                    MessageReceived(strAnswer);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Sends a request and returns the application's answer, empty when there is none.</summary>
        public string SendReceiveIPCMessage(string strMessage)
        {
            try
            {
                return Exchange(strMessage, true);
            }
            catch (Exception)
            {
                return "";
            }
        }

        private string Exchange(string strMessage, bool bReadAnswer)
        {
            using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", STR_CYVEBEX_PIPE, PipeDirection.InOut))
            {
                pipeClient.Connect(CONNECT_TIMEOUT);
                StreamWriter writer = new StreamWriter(pipeClient);
                writer.WriteLine(strMessage.Replace("\r", "").Replace("\n", " "));
                writer.Flush();
                if (!bReadAnswer)
                    return "";
                string strAnswer = new StreamReader(pipeClient).ReadLine();
                return strAnswer == null ? "" : strAnswer;
            }
        }
    }
}
