using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace WelvoRix.Windows
{
    /// <summary>
    /// Passes a line of text (the command line of a second start) to the running instance over a
    /// named pipe: the running instance serves the pipe, a later one writes to it.
    /// </summary>
    public class NamedPipeManager
    {
        private readonly string _pipeName;
        private CancellationTokenSource _cancel;

        /// <summary>Raised on a pool thread with each text received.</summary>
        public event Action<string> ReceiveString;

        public NamedPipeManager(string pipeName)
        {
            _pipeName = pipeName;
        }

        /// <summary>Serves the pipe until StopServer, one client after another.</summary>
        public void StartServer()
        {
            _cancel = new CancellationTokenSource();
            var token = _cancel.Token;
            var thread = new Thread(() =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        using var server = new NamedPipeServerStream(_pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                        server.WaitForConnectionAsync(token).GetAwaiter().GetResult();
                        using var reader = new StreamReader(server);
                        ReceiveString?.Invoke(reader.ReadLine());
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                    catch (IOException)
                    {
                    }
                }
            }) { IsBackground = true };
            thread.Start();
        }

        public void StopServer()
        {
            _cancel?.Cancel();
        }

        /// <summary>Sends text (null sends an empty line); false when no instance answers within timeout ms.</summary>
        public bool Write(string text, int timeout)
        {
            using var client = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out);
            try
            {
                client.Connect(timeout);
            }
            catch (TimeoutException)
            {
                return false;
            }
            using var writer = new StreamWriter(client);
            writer.WriteLine(text);
            writer.Flush();
            return true;
        }
    }
}
