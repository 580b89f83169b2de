using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;
using Interop;

namespace AlraNor
{
    /// <summary>
    /// Lets one instance run: the first takes a named mutex and listens on a named pipe; a later
    /// instance sends its command line there, and the first one hands it to
    /// SignalExternalCommandLineArgs on its UI thread. A restarted instance (after an update) may
    /// listen while the exiting one still does, so the pipe allows several listeners.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex singleInstanceMutex;
        private static string channelName;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            channelName = uniqueName + Environment.UserName;
            singleInstanceMutex = new Mutex(true, channelName, out bool firstInstance);
            if (firstInstance)
            {
                new Thread(ListenForArguments) { IsBackground = true }.Start();
            }
            else
            {
                SignalFirstInstance(CommandLineParser.SplitCommandLine(Environment.CommandLine));
            }

            return firstInstance;
        }

        public static void Cleanup()
        {
            singleInstanceMutex?.Close();
            singleInstanceMutex = null;
        }

        private static void SignalFirstInstance(IList<string> args)
        {
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", channelName, PipeDirection.Out))
            {
                client.Connect(5000);
                using (StreamWriter writer = new StreamWriter(client))
                {
                    writer.Write(string.Join("\n", args));
                }
            }
        }

        private static void ListenForArguments()
        {
            while (true)
            {
                using (NamedPipeServerStream server = new NamedPipeServerStream(channelName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances))
                {
                    server.WaitForConnection();
                    string[] args = new StreamReader(server).ReadToEnd().Split('\n');
                    Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                        ((TApplication)Application.Current).SignalExternalCommandLineArgs(args)));
                }
            }
        }
    }
}
