// Stand-in for the thermal camera device (not here) as its Wi-Fi access point, on 127.0.0.1:
// GET /stream (endless TileU2 frames), GET /getcommands (endless messages, one per write) and
// GET /command?cmd=&token= (answered CONFIRM:<cmd>:<token>, then acted on as the serial camera does).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ThermalCamera
{
    public class TWiFiCamera : IDisposable
    {
        private const int FrameIntervalMs = 100;
        private const int MessageGapMs = 20;
        private readonly HttpListener listener = new HttpListener();
        private readonly CancellationTokenSource stop = new CancellationTokenSource();
        // Only the newest connection of each stream is served: an older one the host has left.
        private int streamConnection;
        private int commandsConnection;

        public TWiFiCamera(byte[] picture, float minTemp, float maxTemp)
        {
            Device = new TCameraDevice(picture, minTemp, maxTemp);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add($"http://{Host}:{Port}/");
            listener.Start();
            Task.Run(AcceptLoop);
        }

        public const string Host = "127.0.0.1";
        public int Port { get; }
        public TCameraDevice Device { get; }

        private async Task AcceptLoop()
        {
            while (!stop.IsCancellationRequested)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        private async Task Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/stream":
                        response.SendChunked = true;
                        int stream = Interlocked.Increment(ref streamConnection);
                        while (!stop.IsCancellationRequested && stream == streamConnection)
                        {
                            byte[] frame = Device.CaptureTileU2();
                            if (frame != null)
                                await Send(response, frame);
                            await Task.Delay(FrameIntervalMs, stop.Token);
                        }
                        break;
                    case "/getcommands":
                        response.SendChunked = true;
                        int commands = Interlocked.Increment(ref commandsConnection);
                        while (!stop.IsCancellationRequested && commands == commandsConnection)
                        {
                            // What the device says goes out here; its frames go out on /stream.
                            byte[] message = Device.Next();
                            if (message == null)
                            {
                                await Task.Delay(10);
                                continue;
                            }
                            await Send(response, message);
                            // The host reads each write as one message: a pause keeps two apart.
                            await Task.Delay(MessageGapMs);
                        }
                        break;
                    case "/command":
                        string command = context.Request.QueryString["cmd"] ?? string.Empty;
                        string token = context.Request.QueryString["token"] ?? string.Empty;
                        await Send(response, Encoding.ASCII.GetBytes($"CONFIRM:{command}:{token}"));
                        Device.Receive(command + "\r\n");
                        break;
                    default:
                        response.StatusCode = 404;
                        break;
                }
            }
            catch (Exception)
            {
                // The host closed the connection.
            }
            try { response.Close(); } catch (Exception) { }
        }

        private static async Task Send(HttpListenerResponse response, byte[] data)
        {
            await response.OutputStream.WriteAsync(data, 0, data.Length);
            await response.OutputStream.FlushAsync();
        }

        public void Dispose()
        {
            stop.Cancel();
            try { listener.Stop(); } catch (Exception) { }
        }
    }
}
