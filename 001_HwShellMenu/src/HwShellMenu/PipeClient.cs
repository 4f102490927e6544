/*
 * Sends one UTF-8 text message to a named pipe on the local machine and returns without waiting
 * for the write to finish. Send connects and starts an asynchronous write. AsyncSend runs when the
 * write completes, then ends it, flushes and closes the stream it receives as the async state.
 */
using System;
using System.Text;
using System.IO.Pipes;

namespace HwShellMenu
{
    public class PipeClient
    {
        public void Send(string msg, string pipeName, int TimeOut = 1000)
        {
            try
            {
                NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.Out, PipeOptions.Asynchronous);
                // Blocks for up to TimeOut milliseconds, 1000 by default. A timeout silently drops
                // the message, while other exceptions reach the caller.
                pipeClient.Connect(TimeOut);
                byte[] bytes = Encoding.UTF8.GetBytes(msg);
                pipeClient.BeginWrite(bytes, 0, bytes.Length, new AsyncCallback(AsyncSend), pipeClient);
            }
            catch (TimeoutException ex)
            { }
        }

        private void AsyncSend(IAsyncResult result)
        {
            try
            {
                NamedPipeClientStream pipeStream = (NamedPipeClientStream)(result.AsyncState);
                try
                {
                    pipeStream.EndWrite(result);
                    pipeStream.Flush();
                }
                finally
                {
                    pipeStream.Close();
                    pipeStream.Dispose();
                }
            }
            catch (Exception ex)
            { }
        }
    }
}
