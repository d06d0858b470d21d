// Stand-in for the Cyvebex desktop application's end of the named pipe "CyvebexIPC": prints each
// message it receives and answers the add-in's requests from what it is started with:
//   mono CyvebexApp.exe [IsLoggedIn answer] [GetCyvebexPlaces answer]
using System;
using System.IO;
using System.IO.Pipes;

namespace CyvebexAppStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            string loggedIn = args.Length > 0 ? args[0] : "false";
            string places = args.Length > 1 ? args[1] : "<Cyvebex><Command>GetCyvebexPlaces</Command></Cyvebex>";
            while (true)
            {
                using (NamedPipeServerStream pipe = new NamedPipeServerStream("CyvebexIPC", PipeDirection.InOut, 1))
                {
                    pipe.WaitForConnection();
                    string message = new StreamReader(pipe).ReadLine();
                    Console.WriteLine("received: " + message);
                    string answer = message == "IsLoggedIn" ? loggedIn
                        : message == "GetCyvebexPlaces" ? places
                        : message != null && message.Contains("<Command>GetSelectedPlace</Command>") ? message.Replace("GetSelectedPlace", "SelectedPlace")
                        : null;
                    if (answer != null)
                    {
                        StreamWriter writer = new StreamWriter(pipe);
                        writer.WriteLine(answer);
                        writer.Flush();
                        Console.WriteLine("answered: " + answer);
                    }
                }
            }
        }
    }
}
