using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// A text WebSocket client. Frames are received on a background task and queued until
/// RecvString takes them on the main thread; error is set when the connection fails or breaks.
/// </summary>
public class WebSocket
{
    public string error;

    private Uri url;
    private ClientWebSocket socket = new ClientWebSocket();
    private ConcurrentQueue<string> received = new ConcurrentQueue<string>();
    private object sendLock = new object();
    private bool closed;

    public WebSocket(string url)
    {
        this.url = new Uri(url);
    }

    public void Connect()
    {
        Task.Run(Receive);
    }

    private async Task Receive()
    {
        try
        {
            await socket.ConnectAsync(url, CancellationToken.None);
            byte[] buffer = new byte[8192];
            MemoryStream frame = new MemoryStream();
            while (socket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    error = "Connection closed by the server.";
                    break;
                }
                frame.Write(buffer, 0, result.Count);
                if (result.EndOfMessage)
                {
                    received.Enqueue(Encoding.UTF8.GetString(frame.ToArray()));
                    frame.SetLength(0);
                }
            }
        }
        catch (Exception e)
        {
            // Closing the socket here ends the receive too, which is no error.
            if (!closed)
            {
                error = e.Message;
            }
        }
    }

    public bool IsOpen()
    {
        return socket.State == WebSocketState.Open;
    }

    /// <summary>
    /// Frames sent while the connection is not open are dropped.
    /// </summary>
    public void SendString(string text)
    {
        lock (sendLock)
        {
            if (!IsOpen())
            {
                return;
            }
            try
            {
                socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }

    /// <summary>
    /// The oldest received frame, or null when none waits.
    /// </summary>
    public string RecvString()
    {
        string text;
        return received.TryDequeue(out text) ? text : null;
    }

    public void ClearReceived()
    {
        received.Clear();
    }

    public void Close()
    {
        closed = true;
        socket.Abort();
    }
}
