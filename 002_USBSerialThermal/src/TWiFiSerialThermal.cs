/*
 * Talks to a thermal camera over HTTP. A background connection loop probes the host by TCP every
 * second and, once it answers, opens two long-lived GET streams: one carries framed image packets
 * and the other carries text replies. Commands go out as separate GET requests that the device
 * confirms with a token. Frame bytes are gathered in a shared buffer under a lock, cut into
 * packets between the FRAMECU2 header and FRAMEEND footer, decoded, contrast-stretched and raised
 * through OnFrameCaptured. Text replies update the min/max temperature data or complete the config
 * requests, which poll fields set by the command stream, while idle timers and a one-shot
 * post-connect check cancel or restart stalled read loops.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using USBSerialThermal.Encoding;
using USBSerialThermal.Structs;

namespace USBSerialThermal
{
    public class TWiFiSerialThermal : IUSBSerialThermal, IThermalAPI, IDisposable
    {
        #region Events
        public event Action OnSerial;
        public event Action OnConnect;
        public event Action OnDisconnect;
        public event Action OnStart;
        /// <summary>
        /// Raised for each decoded frame with a BGRA buffer, the width, the height and 0.
        /// </summary>
        public event Action<byte[], int, int, int> OnFrameCaptured;
        /// <summary>
        /// Raised with the (min, max) tuples each time a TEMP_MINMAX reply parses fully.
        /// </summary>
        public event Action<(float Temperature, int X, int Y), (float Temperature, int X, int Y)> OnTemperatureData;
        #endregion

        /// <summary>
        /// Set true only after a TEMP_MINMAX reply parses fully; a malformed reply or a disconnect
        /// sets it back to false.
        /// </summary>
        public bool IsGotThermalMinMaxData { get; private set; }
        public (float Temperature, int X, int Y) ThermalData_Min { get; private set; }
        public (float Temperature, int X, int Y) ThermalData_Max { get; private set; }
        public DateTime ThermalDataUpdateTime { get; private set; }
        public bool IsStart => isStarted;
        public bool IsReady => isReady;

        private readonly string Host;
        private readonly int Port;
        private readonly string FrameStreamUrl;
        private readonly string CommandReadUrl;
        private readonly string CommandSendUrl;

        private const int FrameLengthBytesCount = 4;
        /// <summary>
        /// Upper bound on a packet's declared payload size; a length field above this, or at or
        /// below zero, is treated as a false header match.
        /// </summary>
        private const int FrameBufferSizeLimit = 25000;
        private const int FrameReadBufferSize = 8192;
        private const int CommandReadBufferSize = 4096;

        /// <summary>
        /// Markers framing each packet on the frame stream: header, a 4-byte little-endian payload
        /// length, the payload, then the footer.
        /// </summary>
        private static readonly byte[] FrameHeader = System.Text.Encoding.ASCII.GetBytes("FRAMECU2");
        private static readonly byte[] FrameFooter = System.Text.Encoding.ASCII.GetBytes("FRAMEEND");

        private static readonly TimeSpan HostConnectTimeout = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Bounds only the wait for each stream's response headers, not the body reads, which the
        /// idle timers watch instead.
        /// </summary>
        private static readonly TimeSpan StreamConnectTimeout = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan FrameIdleTimeout = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan CommandIdleTimeout = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan ReconnectDelay = TimeSpan.FromMilliseconds(300);
        /// <summary>
        /// Delay before the one-shot check that both read loops came up after a connect.
        /// </summary>
        private static readonly TimeSpan PostConnectCheckDelay = TimeSpan.FromSeconds(4);
        /// <summary>
        /// One budget shared by a command's request, its headers and its body read.
        /// </summary>
        private static readonly TimeSpan CommandSendTimeout = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan CommandBodyReadTimeout = TimeSpan.FromSeconds(1);

        private readonly HttpClient httpClient;
        /// <summary>
        /// Guards frameBuffer, which the frame read loop fills and SetConnectionState clears on
        /// disconnect.
        /// </summary>
        private readonly object syncRoot = new object();
        private readonly List<byte> frameBuffer = new List<byte>(65536);
        /// <summary>
        /// Lets only one ConnectAsync run at a time.
        /// </summary>
        private readonly SemaphoreSlim lifecycleGate = new SemaphoreSlim(1, 1);

        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Created per read pass once that stream's headers arrive, and nulled in that pass's
        /// finally; cancelling it ends the pass but not the loop, which then reconnects.
        /// </summary>
        private CancellationTokenSource frameReadCancellationTokenSource;
        private CancellationTokenSource commandReadCancellationTokenSource;
        private Task connectionTask;
        private Task frameStreamTask;
        private Task commandStreamTask;
        private Timer frameIdleTimer;
        private Timer commandIdleTimer;
        private Timer postConnectCheckTimer;

        private bool isStarted;
        private bool isReady;
        private bool isPaused;
        private bool isSendStartEvent;
        private bool isDisposed;
        private bool isFrameLoopRunning;
        private bool isCommandLoopRunning;
        /// <summary>
        /// Bumped on each connect, so a post-connect timer scheduled for an earlier connection
        /// finds a different value and does nothing.
        /// </summary>
        private int restartSequence;
        /// <summary>
        /// UTC ticks of the last bytes seen on each stream, read by the idle timers on thread-pool
        /// threads, hence the Interlocked access; zero means no activity has been recorded yet.
        /// </summary>
        private long lastFrameActivityTicksUtc;
        private long lastCommandActivityTicksUtc;
        private string internalDebugText = string.Empty;
        /// <summary>
        /// Last command the device confirmed or answered with an empty body; SendCommandAsync skips
        /// a repeat of it.
        /// </summary>
        private string lastCommand = string.Empty;

        /// <summary>
        /// Set by the command stream when a CONFIG reply parses, and polled by
        /// GetThermalConfigAsync.
        /// </summary>
        private SThermalConfig receivedThermalConfig;
        /// <summary>
        /// Set by the command stream on a CONFIG_OK, CFG_OK or AUX_OK reply, and polled by
        /// SetThermalConfigAsync.
        /// </summary>
        private bool sendThermalConfig;

        /// <summary>
        /// The camera's own access point answers at 192.168.4.1:80; host and port may point elsewhere.
        /// </summary>
        public TWiFiSerialThermal(string host = "192.168.4.1", int port = 80)
        {
            Host = host;
            Port = port;
            FrameStreamUrl = $"http://{host}:{port}/stream";
            CommandReadUrl = $"http://{host}:{port}/getcommands";
            CommandSendUrl = $"http://{host}:{port}/command";
            // There is no client-wide timeout because the two stream responses stay open
            // indefinitely; each request bounds its own wait with a cancellation token instead.
            httpClient = new HttpClient
            {
                Timeout = Timeout.InfiniteTimeSpan
            };
        }

        #region Interface of Methods
        public void Start()
        {
            if (isDisposed)
                return;

            // A second Start while the loop task is still running is ignored; once it has
            // completed, a new token source and loop are created.
            if (connectionTask != null && !connectionTask.IsCompleted)
                return;

            cancellationTokenSource = new CancellationTokenSource();

            connectionTask = Task.Run(() => ConnectionLoopAsync(cancellationTokenSource.Token));
        }

        public void Stop()
        {
            StopConnectionLoop();

            // Runs the async teardown on the pool and blocks until it returns, which takes about
            // two seconds at most because each stream task is awaited for up to one second.
            Task.Run(() => StopStreamsAsync()).Wait();

            // OnDisconnect fires only if the connection had been started, so Stop on an idle
            // instance raises nothing.
            SetConnectionState(false, true);
        }

        public void Pause()
        {
            isPaused = true;

            // The pause command is queued before the reads are cancelled, and with isPaused set
            // each read loop returns on the resulting cancellation instead of reconnecting.
            SendCommand("PAUSECMD");

            // Once a loop has returned, the connection loop's next pass starts it again, because
            // RestartMissingLoops checks only isStarted and cancellation.
            CancelFrameRead();
            CancelCommandRead();
        }

        public void Resume()
        {
            // Clearing isPaused lets read loops that fail or are cancelled later reconnect instead
            // of returning.
            isPaused = false;

            SendCommand("RESUMCMD");
        }

        public async Task<SThermalConfig> GetThermalConfigAsync()
        {
            // Returns null at once when not connected.
            if (!isStarted)
                return null;

            // Cleared first so a config left from an earlier reply is not returned for this
            // request.
            receivedThermalConfig = null;

            // Aux request with the digit 7 after the line break; the reply arrives asynchronously
            // on the command stream as CONFIG=... and OnInternalCommand picks it up.
            SendCommand("CMDAUXIL\r\n7CMDAXEND");

            DateTime start = DateTime.Now;

            // Polls every 10 ms for up to five seconds of wall-clock time; SendCommand returns
            // before the HTTP request completes, so this window covers the send as well as the
            // reply.
            while ((DateTime.Now - start).TotalMilliseconds < 5000)
            {
                if (receivedThermalConfig != null)
                    return receivedThermalConfig;

                await Task.Delay(10).ConfigureAwait(false);
            }

            return null;
        }

        public async Task<bool> SetThermalConfigAsync(SThermalConfig ThermalConfig)
        {
            if (!isStarted)
                return false;

            // Cleared before sending so only an acknowledgement arriving after this point counts.
            sendThermalConfig = false;

            string Message = ThermalConfig.ToString();

            // The config text is framed with the digit 8 and a three-digit length, e.g. a
            // 42-character message becomes 8042 followed by the text.
            SendCommand(
                $"CMDAUXIL\r\n8{Message.Length:D3}{Message}CMDAXEND");

            DateTime start = DateTime.Now;

            while ((DateTime.Now - start).TotalMilliseconds < 5000)
            {
                // Any of the three acknowledgement replies sets the flag, including an AUX_OK sent
                // for another aux request during the same window.
                if (sendThermalConfig)
                    return true;

                await Task.Delay(10).ConfigureAwait(false);
            }

            return false;
        }

        public void SET_COMPRESSION_METHOD(EThermalCompressionMethod ThermalCompressionMethod)
        {
            // Values not listed here send nothing; choosing the same method twice in a row sends
            // the second only if the first was not confirmed, because of the repeat check in
            // SendCommandAsync.
            switch (ThermalCompressionMethod)
            {
                case EThermalCompressionMethod.None:
                    SendCommand("ENCOD_NO");
                    break;

                case EThermalCompressionMethod.LineR1:
                    SendCommand("ENCOD_R1");
                    break;

                case EThermalCompressionMethod.Quadratic:
                    SendCommand("ENCOD_Q4");
                    break;

                case EThermalCompressionMethod.LineR7:
                    SendCommand("ENCOD_R7");
                    break;

                case EThermalCompressionMethod.TileU1:
                    SendCommand("ENCOD_U1");
                    break;

                case EThermalCompressionMethod.TileU2:
                    SendCommand("ENCOD_U2");
                    break;

                case EThermalCompressionMethod.CLR_LL:
                    SendCommand("ENCOD_LL");
                    break;
            }
        }

        public void CALL_SHUTTER_EVENT()
        {
            // CMDSHTTR is exempt from the repeat check, so each call is sent.
            SendCommand("CMDSHTTR");
        }

        public Task<bool?> RECAL_ONE_POINT(int temp)
        {
            // The temperature is padded to four digits, e.g. 350 becomes 0350 and -5 becomes
            // -0005.
            SendCommand(
                $"CMDAUXIL\r\n3{temp:D4}CMDAXEND");

            // The result is always null because the send is fire-and-forget and no reply is
            // awaited; unlike the config calls, there is no isStarted check.
            return Task.FromResult<bool?>(null);
        }

        public Task<bool?> RECAL_TWO_POINT(int temp1, int temp2)
        {
            // Both values are padded to four digits, e.g. 300 and 450 follow the line break as
            // 403000450.
            SendCommand(
                $"CMDAUXIL\r\n4{temp1:D4}{temp2:D4}CMDAXEND");

            return Task.FromResult<bool?>(null);
        }

        public bool SendCommand(string command)
        {
            if (string.IsNullOrEmpty(command))
                return false;

            try
            {
                // Starts the send without awaiting it, so true means only that the send was
                // started, not that the device confirmed it; SendCommandAsync records its own
                // errors, so the continuation catches only faults that escape it.
                SendCommandAsync(command).ContinueWith(task =>
                {
                    if (task.IsFaulted && task.Exception != null)
                        internalDebugText = task.Exception.GetBaseException().Message;
                });

                return true;
            }
            catch
            {
                return false;
            }
        }

        public string GetDebugText()
        {
            return internalDebugText;
        }

        public void Dispose()
        {
            // Set first so that a concurrent or later Start returns without creating a loop.
            isDisposed = true;

            Stop();

            // Disposed after Stop has waited for the streams, so their reads have already been
            // cancelled.
            httpClient.Dispose();
            lifecycleGate.Dispose();
        }
        #endregion

        #region Main Logic
        private async Task ConnectionLoopAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Before a connection, each pass probes the host by TCP and connects only if
                    // it answers; after it, each pass restarts any read loop that has ended.
                    if (!isStarted)
                    {
                        bool reachable = await IsHostReachableAsync(cancellationToken).ConfigureAwait(false);

                        if (reachable && !cancellationToken.IsCancellationRequested)
                            await ConnectAsync(cancellationToken).ConfigureAwait(false);
                    }
                    else
                    {
                        RestartMissingLoops(cancellationToken);
                    }

                    // Paces the loop at one pass per second; cancelling the token throws here, and
                    // the catch clauses end the loop.
                    await Task.Delay(1000, cancellationToken).ConfigureAwait(false);
                }
                catch (TaskCanceledException)
                {
                    break;
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // Any other failure is recorded and retried after a short delay instead of
                    // ending the loop.
                    internalDebugText = ex.Message;

                    await DelaySafeAsync(ReconnectDelay, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        private void StopConnectionLoop()
        {
            // Exceptions from Cancel, such as a disposed source, are swallowed so Stop always goes
            // on to tear down the streams.
            try
            {
                if (cancellationTokenSource != null)
                    cancellationTokenSource.Cancel();
            }
            catch
            {
            }
        }

        private async Task StopStreamsAsync()
        {
            // Timers are disposed first so none can cancel or restart a loop during teardown.
            DisposePostConnectTimer();
            DisposeFrameIdleTimer();
            DisposeCommandIdleTimer();

            CancelFrameRead();
            CancelCommandRead();

            // Takes a snapshot of the tasks, then gives each up to one second to finish after its
            // read was cancelled; a task still running after that is dropped, not awaited further.
            Task frameTask = frameStreamTask;
            Task commandTask = commandStreamTask;

            if (frameTask != null)
                await Task.WhenAny(frameTask, Task.Delay(1000)).ConfigureAwait(false);

            if (commandTask != null)
                await Task.WhenAny(commandTask, Task.Delay(1000)).ConfigureAwait(false);

            // The fields are reset so a later connect starts fresh loops.
            frameStreamTask = null;
            commandStreamTask = null;
            frameReadCancellationTokenSource = null;
            commandReadCancellationTokenSource = null;
            isFrameLoopRunning = false;
            isCommandLoopRunning = false;
        }

        private async Task<bool> IsHostReachableAsync(CancellationToken cancellationToken)
        {
            TcpClient client = null;

            try
            {
                client = new TcpClient();

                Task connectTask = client.ConnectAsync(Host, Port);
                Task delayTask = Task.Delay(HostConnectTimeout, cancellationToken);

                // Whichever task finishes first wins; a timeout or a cancelled delay gives false,
                // and a connect that loses the race is abandoned when the client is closed below.
                Task completed = await Task.WhenAny(connectTask, delayTask).ConfigureAwait(false);

                // A connect that fails with an error still wins the race, but it leaves Connected
                // false.
                return completed == connectTask && client.Connected;
            }
            catch
            {
                return false;
            }
            finally
            {
                // The probe only tests reachability, so the socket is closed in every case.
                if (client != null)
                    client.Close();
            }
        }

        private async Task ConnectAsync(CancellationToken cancellationToken)
        {
            await lifecycleGate.WaitAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                // Re-checked inside the gate because the state may have changed while waiting.
                if (isStarted || cancellationToken.IsCancellationRequested)
                    return;

                // Set before the loops start because each read loop runs only while isStarted is
                // true.
                SetConnectionState(true, false);
                Interlocked.Increment(ref restartSequence);

                OnSerial?.Invoke();
                OnConnect?.Invoke();

                StartFrameLoop(cancellationToken);
                StartCommandLoop(cancellationToken);
                // The check fires four seconds later and carries this connection's sequence
                // number.
                SchedulePostConnectCheck(restartSequence, cancellationToken);

                // Sending STARTCMD cancels any read already open by then, so that stream is
                // reopened after ReconnectDelay.
                await SendCommandAsync("STARTCMD").ConfigureAwait(false);
            }
            finally
            {
                lifecycleGate.Release();
            }
        }

        private void SetConnectionState(bool value, bool raiseEvents)
        {
            bool oldValue = isStarted;

            isStarted = value;
            // isReady always mirrors isStarted.
            isReady = value;

            // A disconnect resets all per-connection state: the next connection raises OnStart
            // again with its first frame, sends its first command even if it repeats the last one,
            // and begins with an empty frame buffer.
            if (!value)
            {
                isPaused = false;
                isSendStartEvent = false;
                IsGotThermalMinMaxData = false;
                lastCommand = string.Empty;

                lock (syncRoot)
                {
                    frameBuffer.Clear();
                }
            }

            // OnDisconnect fires only on a true-to-false change when events are requested.
            if (raiseEvents && oldValue && !value)
                OnDisconnect?.Invoke();
        }

        private void StartFrameLoop(CancellationToken cancellationToken)
        {
            // A loop task still running is left alone, so a second reader of the same stream is
            // not started.
            if (frameStreamTask != null && !frameStreamTask.IsCompleted)
                return;

            // Passing the token to Task.Run means an already cancelled token keeps the task from
            // starting at all.
            frameStreamTask = Task.Run(() => FrameStreamLoopAsync(cancellationToken), cancellationToken);
        }

        private void StartCommandLoop(CancellationToken cancellationToken)
        {
            if (commandStreamTask != null && !commandStreamTask.IsCompleted)
                return;

            commandStreamTask = Task.Run(() => CommandStreamLoopAsync(cancellationToken), cancellationToken);
        }

        private void RestartMissingLoops(CancellationToken cancellationToken)
        {
            if (!isStarted || cancellationToken.IsCancellationRequested)
                return;

            if (frameStreamTask == null || frameStreamTask.IsCompleted)
                StartFrameLoop(cancellationToken);

            if (commandStreamTask == null || commandStreamTask.IsCompleted)
                StartCommandLoop(cancellationToken);
        }
        #endregion

        #region HTTP ReadLoop
        private async Task FrameStreamLoopAsync(CancellationToken cancellationToken)
        {
            // The post-connect check reads this flag together with the task's state.
            isFrameLoopRunning = true;

            try
            {
                // Each pass opens one HTTP response and reads it until it ends, fails or is
                // cancelled; the loop ends when the main token is cancelled or isStarted becomes
                // false.
                while (!cancellationToken.IsCancellationRequested && isStarted)
                {
                    try
                    {
                        await ReadFrameStreamOnceAsync(cancellationToken).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        // A cancelled read ends the loop only on shutdown or pause; a cancellation
                        // from the idle timer or from STARTCMD falls through and reconnects.
                        if (cancellationToken.IsCancellationRequested || isPaused)
                            return;
                    }
                    catch (Exception ex)
                    {
                        // Other errors, such as a failed status or a dropped connection, are
                        // recorded and the stream is reopened.
                        internalDebugText = "FRAME: " + ex.Message;
                    }

                    // The idle timer belongs to the response just read, so it is disposed with it;
                    // the next pass starts a new one.
                    DisposeFrameIdleTimer();

                    // Spaces out reconnect attempts, and is skipped when the loop is about to end.
                    if (!cancellationToken.IsCancellationRequested && isStarted && !isPaused)
                        await DelaySafeAsync(ReconnectDelay, cancellationToken).ConfigureAwait(false);
                }
            }
            finally
            {
                DisposeFrameIdleTimer();
                isFrameLoopRunning = false;
            }
        }

        private async Task CommandStreamLoopAsync(CancellationToken cancellationToken)
        {
            // Same reconnect structure as the frame loop, applied to the command stream and its
            // own idle timer.
            isCommandLoopRunning = true;

            try
            {
                while (!cancellationToken.IsCancellationRequested && isStarted)
                {
                    try
                    {
                        await ReadCommandStreamOnceAsync(cancellationToken).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        if (cancellationToken.IsCancellationRequested || isPaused)
                            return;
                    }
                    catch (Exception ex)
                    {
                        internalDebugText = "COMMAND: " + ex.Message;
                    }

                    DisposeCommandIdleTimer();

                    if (!cancellationToken.IsCancellationRequested && isStarted && !isPaused)
                        await DelaySafeAsync(ReconnectDelay, cancellationToken).ConfigureAwait(false);
                }
            }
            finally
            {
                DisposeCommandIdleTimer();
                isCommandLoopRunning = false;
            }
        }

        private async Task ReadFrameStreamOnceAsync(CancellationToken cancellationToken)
        {
            HttpRequestMessage request = null;
            HttpResponseMessage response = null;
            Stream stream = null;
            CancellationTokenSource connectTimeoutSource = null;
            CancellationTokenSource connectLinkedSource = null;
            CancellationTokenSource readLinkedSource = null;

            try
            {
                request = new HttpRequestMessage(HttpMethod.Get, FrameStreamUrl);

                // The ten-second limit covers only sending the request and receiving the headers;
                // the linked source also honours shutdown.
                connectTimeoutSource = new CancellationTokenSource(StreamConnectTimeout);
                connectLinkedSource = CancellationTokenSource.CreateLinkedTokenSource(
                    cancellationToken,
                    connectTimeoutSource.Token);

                // ResponseHeadersRead returns as soon as the headers arrive, so the body can be
                // read as an open-ended stream.
                response = await httpClient.SendAsync(
                    request,
                    HttpCompletionOption.ResponseHeadersRead,
                    connectLinkedSource.Token).ConfigureAwait(false);

                response.EnsureSuccessStatusCode();

                stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);

                // Marks activity at connect so the idle timer measures from now rather than from
                // an older pass.
                TouchFrameActivity();
                StartFrameIdleTimer();

                // Created only after the headers arrive, so a CancelFrameRead issued before that
                // finds no source and does not affect this pass.
                frameReadCancellationTokenSource = new CancellationTokenSource();
                readLinkedSource = CancellationTokenSource.CreateLinkedTokenSource(
                    cancellationToken,
                    frameReadCancellationTokenSource.Token);

                byte[] buffer = new byte[FrameReadBufferSize];

                while (!readLinkedSource.Token.IsCancellationRequested)
                {
                    int readCount = await stream.ReadAsync(
                        buffer,
                        0,
                        buffer.Length,
                        readLinkedSource.Token).ConfigureAwait(false);

                    // Zero bytes means the server closed the response; the pass ends normally and
                    // the loop reopens it.
                    if (readCount <= 0)
                        break;

                    TouchFrameActivity();
                    // Every chunk is appended and parsed under the buffer lock, so a packet may
                    // span any number of reads.
                    AddFrameChunk(buffer, readCount);
                }
            }
            finally
            {
                if (readLinkedSource != null)
                    readLinkedSource.Dispose();

                // The per-pass source is disposed and its field nulled, so a later CancelFrameRead
                // finds nothing to cancel.
                if (frameReadCancellationTokenSource != null)
                {
                    frameReadCancellationTokenSource.Dispose();
                    frameReadCancellationTokenSource = null;
                }

                if (connectLinkedSource != null)
                    connectLinkedSource.Dispose();

                if (connectTimeoutSource != null)
                    connectTimeoutSource.Dispose();

                if (stream != null)
                    stream.Dispose();

                if (response != null)
                    response.Dispose();

                if (request != null)
                    request.Dispose();
            }
        }

        private async Task ReadCommandStreamOnceAsync(CancellationToken cancellationToken)
        {
            HttpRequestMessage request = null;
            HttpResponseMessage response = null;
            Stream stream = null;
            CancellationTokenSource connectTimeoutSource = null;
            CancellationTokenSource connectLinkedSource = null;
            CancellationTokenSource readLinkedSource = null;

            try
            {
                request = new HttpRequestMessage(HttpMethod.Get, CommandReadUrl);

                connectTimeoutSource = new CancellationTokenSource(StreamConnectTimeout);
                connectLinkedSource = CancellationTokenSource.CreateLinkedTokenSource(
                    cancellationToken,
                    connectTimeoutSource.Token);

                response = await httpClient.SendAsync(
                    request,
                    HttpCompletionOption.ResponseHeadersRead,
                    connectLinkedSource.Token).ConfigureAwait(false);

                response.EnsureSuccessStatusCode();

                stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);

                TouchCommandActivity();
                StartCommandIdleTimer();

                // Same connect, timeout and cancellation pattern as the frame stream.
                commandReadCancellationTokenSource = new CancellationTokenSource();
                readLinkedSource = CancellationTokenSource.CreateLinkedTokenSource(
                    cancellationToken,
                    commandReadCancellationTokenSource.Token);

                byte[] buffer = new byte[CommandReadBufferSize];

                while (!readLinkedSource.Token.IsCancellationRequested)
                {
                    int readCount = await stream.ReadAsync(
                        buffer,
                        0,
                        buffer.Length,
                        readLinkedSource.Token).ConfigureAwait(false);

                    if (readCount <= 0)
                        break;

                    TouchCommandActivity();

                    // Each chunk is decoded on its own, so a reply split across two reads reaches
                    // OnInternalCommand as two separate strings, and several replies in one read
                    // arrive as one string.
                    string buf = System.Text.Encoding.ASCII.GetString(buffer, 0, readCount);

                    OnInternalCommand(buf);
                }
            }
            finally
            {
                if (readLinkedSource != null)
                    readLinkedSource.Dispose();

                if (commandReadCancellationTokenSource != null)
                {
                    commandReadCancellationTokenSource.Dispose();
                    commandReadCancellationTokenSource = null;
                }

                if (connectLinkedSource != null)
                    connectLinkedSource.Dispose();

                if (connectTimeoutSource != null)
                    connectTimeoutSource.Dispose();

                if (stream != null)
                    stream.Dispose();

                if (response != null)
                    response.Dispose();

                if (request != null)
                    request.Dispose();
            }
        }

        private async Task SendCommandAsync(string command)
        {
            // A command equal to the last confirmed one is skipped. The shutter trigger and the aux
            // requests, which each wait for an answer, are exempt so they can be sent repeatedly.
            // lastCommand is cleared on disconnect, so the first command after a reconnect is
            // always sent.
            if (command == lastCommand && command != "CMDSHTTR" && !command.StartsWith("CMDAUXIL"))
                return;

            // Starting a session makes both streams reopen, so their current reads are cancelled
            // first.
            if (command == "STARTCMD")
            {
                CancelFrameRead();
                CancelCommandRead();
            }

            // A four-character random tag, e.g. 3F9A, that the device echoes in its confirmation
            // so the reply can be matched to this request.
            string token = Guid.NewGuid().ToString("N").Substring(0, 4).ToUpperInvariant();
            // The command is URL-escaped, so the CR LF in aux commands goes out as %0D%0A.
            string url = $"{CommandSendUrl}?cmd={Uri.EscapeDataString(command)}&token={token}";
            HttpResponseMessage response = null;
            CancellationTokenSource sendTimeoutSource = null;

            try
            {
                sendTimeoutSource = new CancellationTokenSource(CommandSendTimeout);

                response = await httpClient.GetAsync(url, sendTimeoutSource.Token).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                string body = await ReadResponseBodyWithTimeoutAsync(response, sendTimeoutSource.Token).ConfigureAwait(false);
                // For example, a STARTCMD sent with token 3F9A expects CONFIRM:STARTCMD:3F9A.
                string expected = $"CONFIRM:{command}:{token}";

                // A body that lacks the expected text is rejected, but an empty body, including
                // one whose read timed out, counts as confirmed.
                if (!string.IsNullOrEmpty(body) && !body.Contains(expected))
                {
                    internalDebugText = $"Command confirmation mismatch. Expected: {expected}; Response: {body}";
                    return;
                }

                lastCommand = command;
                internalDebugText = "Sent: " + command;
            }
            catch (OperationCanceledException ex)
            {
                internalDebugText = "Command timeout: " + ex.Message;
            }
            catch (Exception ex)
            {
                internalDebugText = "Command error: " + ex.Message;
            }
            finally
            {
                if (sendTimeoutSource != null)
                    sendTimeoutSource.Dispose();

                if (response != null)
                    response.Dispose();
            }
        }

        private static async Task<string> ReadResponseBodyWithTimeoutAsync(
            HttpResponseMessage response,
            CancellationToken cancellationToken)
        {
            Task<string> readTask = response.Content.ReadAsStringAsync();
            // Either the one-second delay or the send token firing first gives an empty string
            // instead of an exception.
            Task delayTask = Task.Delay(CommandBodyReadTimeout, cancellationToken);
            Task completed = await Task.WhenAny(readTask, delayTask).ConfigureAwait(false);

            if (completed != readTask)
                return string.Empty;

            return await readTask.ConfigureAwait(false);
        }
        #endregion

        #region Frame Input/Output
        private void AddFrameChunk(byte[] buffer, int count)
        {
            lock (syncRoot)
            {
                for (int index = 0; index < count; index++)
                    frameBuffer.Add(buffer[index]);

                // Parsing runs after every append while the lock is still held, so frames are
                // decoded and events raised on the frame read thread under that lock.
                ProcessFrameBuffer();
            }
        }

        private void ProcessFrameBuffer()
        {
            while (true)
            {
                int headerIndex = IndexOf(frameBuffer, FrameHeader);

                // With no header anywhere, everything is dropped except a short tail that could
                // hold the start of a split header.
                if (headerIndex < 0)
                {
                    TrimFrameBufferTail();
                    return;
                }

                // Bytes before the header are discarded, so the header starts at index 0 in every
                // check below.
                if (headerIndex > 0)
                    frameBuffer.RemoveRange(0, headerIndex);

                int headerLength = FrameHeader.Length;

                // The 8 header bytes and 4 length bytes must all be present before the size can be
                // read; otherwise wait for more data.
                if (frameBuffer.Count < headerLength + FrameLengthBytesCount)
                    return;

                // Little-endian length, e.g. the hex bytes 10 27 00 00 give 0x2710, which is 10000
                // bytes.
                int packetSize =
                    frameBuffer[headerLength] |
                    (frameBuffer[headerLength + 1] << 8) |
                    (frameBuffer[headerLength + 2] << 16) |
                    (frameBuffer[headerLength + 3] << 24);

                // A size outside 1..25000 marks a false header; dropping one byte makes the next
                // search move past it.
                if (packetSize <= 0 || packetSize > FrameBufferSizeLimit)
                {
                    frameBuffer.RemoveAt(0);
                    continue;
                }

                // Layout is an 8-byte header, a 4-byte length, the payload and an 8-byte footer;
                // e.g. a 1000-byte payload puts the footer at offset 1012 and the packet ends at
                // 1020.
                int imageOffset = headerLength + FrameLengthBytesCount;
                int footerOffset = imageOffset + packetSize;
                int totalLength = footerOffset + FrameFooter.Length;

                // For an incomplete packet, everything is kept until the next chunk arrives.
                if (frameBuffer.Count < totalLength)
                    return;

                // A wrong footer means the header or length was not real; as with a bad size,
                // dropping one byte resyncs on the next header.
                if (!IsFooterValid(footerOffset))
                {
                    frameBuffer.RemoveAt(0);
                    continue;
                }

                // Copies the payload out before removing the whole packet, then loops to look for
                // another packet in the remaining bytes.
                byte[] encoderData = frameBuffer.GetRange(imageOffset, packetSize).ToArray();

                frameBuffer.RemoveRange(0, totalLength);

                DecodeAndSendFrame(encoderData);
            }
        }

        private bool IsFooterValid(int footerOffset)
        {
            if (frameBuffer.Count < footerOffset + FrameFooter.Length)
                return false;

            for (int index = 0; index < FrameFooter.Length; index++)
            {
                if (frameBuffer[footerOffset + index] != FrameFooter[index])
                    return false;
            }

            return true;
        }

        private void TrimFrameBufferTail()
        {
            // Keeps at most 7 bytes, one short of a full header; e.g. a 20000-byte buffer with no
            // header shrinks to its last 7 bytes, since a full header there would already have
            // been found.
            int minKeep = Math.Min(frameBuffer.Count, FrameHeader.Length - 1);

            if (frameBuffer.Count > minKeep)
                frameBuffer.RemoveRange(0, frameBuffer.Count - minKeep);
        }

        /// <summary>
        /// Linear search returning the first match position, or -1 when the source is shorter than
        /// the pattern or holds no match.
        /// </summary>
        private static int IndexOf(List<byte> source, byte[] pattern)
        {
            if (source.Count < pattern.Length)
                return -1;

            for (int index = 0; index <= source.Count - pattern.Length; index++)
            {
                bool matched = true;

                for (int patternIndex = 0; patternIndex < pattern.Length; patternIndex++)
                {
                    if (source[index + patternIndex] != pattern[patternIndex])
                    {
                        matched = false;
                        break;
                    }
                }

                if (matched)
                    return index;
            }

            return -1;
        }

        private void DecodeAndSendFrame(byte[] encodedFrame)
        {
            try
            {
                // Decodes the packet into one byte per pixel at the shared width and height; any
                // failure here or below skips the frame and records the message.
                byte[] grayFrame = TEncodeU2.DecodeImage(
                    encodedFrame,
                    TUSBSerialThermal.Width, TUSBSerialThermal.Height, 8);

                // Four bytes (BGRA) per pixel.
                byte[] bgraFrame = new byte[TUSBSerialThermal.Width * TUSBSerialThermal.Height * 4];

                TThermalImageProcessing.ConvertGrayscaleToBGRA(grayFrame, bgraFrame, TUSBSerialThermal.Width, TUSBSerialThermal.Height);

                // Stretches contrast in place on the BGRA buffer and returns that same array.
                byte[] stretchedFrame = InterpolationData(bgraFrame);

                // OnStart fires once per connection, on the first frame that decodes, because
                // SetConnectionState clears the flag on disconnect.
                if (!isSendStartEvent)
                {
                    isSendStartEvent = true;
                    OnStart?.Invoke();
                }

                // A new buffer is allocated for each frame, so handlers are not handed one that
                // the next frame overwrites.
                OnFrameCaptured?.Invoke(stretchedFrame, TUSBSerialThermal.Width, TUSBSerialThermal.Height, 0);
            }
            catch (Exception ex)
            {
                internalDebugText = ex.Message;
            }
        }
        #endregion

        #region Command Input/Output
        private void OnInternalCommand(string command)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(command))
                    return;

                // Strips the aux prefix and carriage returns, and Trim removes the leftover line
                // break, e.g. CMDAUXIL\r\nCFG_OKCMDAXEND becomes CFG_OKCMDAXEND before the cut
                // below.
                command = command
                    .Replace("CMDAUXIL", string.Empty)
                    .Replace("\r", string.Empty)
                    .Trim();

                // Everything from the first end marker onward is dropped, including any later
                // reply in the same chunk.
                int endIndex = command.IndexOf("CMDAXEND", StringComparison.Ordinal);

                if (endIndex >= 0)
                    command = command.Substring(0, endIndex);

                // The device's ready signal is answered by starting the stream; if STARTCMD was
                // the last confirmed command, the repeat check skips this send.
                if (command.StartsWith("READYCMD"))
                {
                    SendCommand("STARTCMD");
                }
                else if (command.StartsWith("TEMP_MINMAX:"))
                {
                    ParseTemperatureData(command);
                }
                else if (command.StartsWith("CONFIG="))
                {
                    // Replace removes every occurrence of the prefix, not only the leading one.
                    string configText = command.Replace("CONFIG=", string.Empty);

                    // Publishing the object is what GetThermalConfigAsync polls for, so it is set
                    // only once a full CONFIG reply has been read into it.
                    var config = new SThermalConfig();
                    if (config.FromString(configText)) receivedThermalConfig = config;
                }
                else if (command.StartsWith("CONFIG_OK") ||
                         command.StartsWith("CFG_OK") ||
                         command.StartsWith("AUX_OK"))
                {
                    sendThermalConfig = true;
                }
            }
            catch (Exception ex)
            {
                internalDebugText = ex.Message;
            }
        }

        private void ParseTemperatureData(string command)
        {
            // The expected form is TEMP_MINMAX: followed by semicolon-separated min temp, max
            // temp, min X, min Y, max X and max Y; at least eight fields are required, though only
            // the first six are read.
            string[] parts = command
                .Replace("TEMP_MINMAX:", string.Empty)
                .Split(';');

            if (parts.Length < 8)
            {
                IsGotThermalMinMaxData = false;
                return;
            }

            float minTemp;
            float maxTemp = 0;
            int minX = 0;
            int minY = 0;
            int maxX = 0;
            int maxY = 0;

            // Temperatures parse with the invariant culture, so a dot is the decimal separator,
            // e.g. 36.5; the chain stops at the first field that fails.
            bool ok =
                float.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out minTemp) &&
                float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out maxTemp) &&
                int.TryParse(parts[2], out minX) &&
                int.TryParse(parts[3], out minY) &&
                int.TryParse(parts[4], out maxX) &&
                int.TryParse(parts[5], out maxY);

            // A bad field leaves the previous min/max values in place but marks them as not
            // current.
            if (!ok)
            {
                IsGotThermalMinMaxData = false;
                return;
            }

            // The properties are updated before the event, so handlers read the same values they
            // are passed.
            ThermalData_Min = (minTemp, minX, minY);
            ThermalData_Max = (maxTemp, maxX, maxY);
            ThermalDataUpdateTime = DateTime.Now;
            IsGotThermalMinMaxData = true;

            OnTemperatureData?.Invoke(ThermalData_Min, ThermalData_Max);
        }
        #endregion

        #region Data Interpolation
        private byte[] InterpolationData(byte[] imageBytes)
        {
            // The first pass finds the lowest and highest value of the first byte of each 4-byte
            // pixel only.
            byte minValue = 255;
            byte maxValue = 0;

            for (int index = 0; index < imageBytes.Length; index += 4)
            {
                if (imageBytes[index] < minValue)
                    minValue = imageBytes[index];

                if (imageBytes[index] > maxValue)
                    maxValue = imageBytes[index];
            }

            float differenceValue = maxValue - minValue;

            // A flat image, e.g. every pixel 128, would divide by zero, so it is returned
            // unchanged.
            if (differenceValue <= 0)
                return imageBytes;

            int pixelCount = 0;

            // The second pass maps bytes 0 to 2 of every pixel from min..max onto 0..255 and skips
            // the fourth; pixelCount tracks the position within the pixel.
            for (int index = 0; index < imageBytes.Length; index++)
            {
                if (pixelCount == 3)
                {
                    pixelCount = 0;
                    continue;
                }

                // For example, with min 40 and max 240, a value of 140 gives (100/200)*255 =
                // 127.5, which the cast truncates to 127.
                float temp = (imageBytes[index] - minValue) / differenceValue;

                imageBytes[index] = (byte)(temp * 255);

                pixelCount++;
            }

            return imageBytes;
        }
        #endregion

        #region Health Check
        private void TouchFrameActivity()
        {
            // Written by the read loops and read by timer callbacks on other threads, so the
            // 64-bit value is exchanged atomically.
            Interlocked.Exchange(ref lastFrameActivityTicksUtc, DateTime.UtcNow.Ticks);
        }

        private void TouchCommandActivity()
        {
            Interlocked.Exchange(ref lastCommandActivityTicksUtc, DateTime.UtcNow.Ticks);
        }

        private void StartFrameIdleTimer()
        {
            DisposeFrameIdleTimer();

            // The first check runs after ten seconds and then every five, so a stall is caught
            // between about 10 and 15 seconds after the last bytes.
            frameIdleTimer = new Timer(state =>
            {
                long ticks = Interlocked.Read(ref lastFrameActivityTicksUtc);

                // Zero means nothing has been recorded yet, so there is nothing to measure from.
                if (ticks == 0)
                    return;

                TimeSpan elapsed = DateTime.UtcNow - new DateTime(ticks, DateTimeKind.Utc);

                if (elapsed > FrameIdleTimeout)
                {
                    internalDebugText = $"FRAME idle {elapsed.TotalSeconds:F0}s. Restarting frame stream.";
                    // Cancelling only the current read makes the frame loop reopen the stream; the
                    // timer keeps running until that pass disposes it.
                    CancelFrameRead();
                }
            },
                null,
                FrameIdleTimeout,
                TimeSpan.FromSeconds(5));
        }

        private void StartCommandIdleTimer()
        {
            DisposeCommandIdleTimer();

            // Same watchdog as the frame stream, applied to the command stream and its own
            // activity ticks.
            commandIdleTimer = new Timer(state =>
            {
                long ticks = Interlocked.Read(ref lastCommandActivityTicksUtc);

                if (ticks == 0)
                    return;

                TimeSpan elapsed = DateTime.UtcNow - new DateTime(ticks, DateTimeKind.Utc);

                if (elapsed > CommandIdleTimeout)
                {
                    internalDebugText = $"COMMAND idle {elapsed.TotalSeconds:F0}s. Restarting command stream.";
                    CancelCommandRead();
                }
            },
                null,
                CommandIdleTimeout,
                TimeSpan.FromSeconds(5));
        }

        private void CancelFrameRead()
        {
            // Cancel may throw if a finishing pass has disposed the source; that is ignored, since
            // there is then no read to cancel.
            try
            {
                if (frameReadCancellationTokenSource != null)
                    frameReadCancellationTokenSource.Cancel();
            }
            catch
            {
            }
        }

        private void CancelCommandRead()
        {
            try
            {
                if (commandReadCancellationTokenSource != null)
                    commandReadCancellationTokenSource.Cancel();
            }
            catch
            {
            }
        }

        private void DisposeFrameIdleTimer()
        {
            // The field is cleared before the old timer is disposed, and a null field makes this a
            // no-op.
            Timer timer = frameIdleTimer;
            frameIdleTimer = null;

            if (timer != null)
                timer.Dispose();
        }

        private void DisposeCommandIdleTimer()
        {
            Timer timer = commandIdleTimer;
            commandIdleTimer = null;

            if (timer != null)
                timer.Dispose();
        }

        private void DisposePostConnectTimer()
        {
            Timer timer = postConnectCheckTimer;
            postConnectCheckTimer = null;

            if (timer != null)
                timer.Dispose();
        }

        private void SchedulePostConnectCheck(int expectedSequence, CancellationToken cancellationToken)
        {
            DisposePostConnectTimer();

            // One-shot timer: it fires once after four seconds and does not repeat.
            postConnectCheckTimer = new Timer(state =>
            {
                // A reconnect since scheduling has changed the sequence, which makes this check
                // stale.
                if (Volatile.Read(ref restartSequence) != expectedSequence)
                    return;

                if (!isStarted || cancellationToken.IsCancellationRequested)
                    return;

                // A loop counts as running only if its flag is set and its task has not completed.
                bool frameRunning = isFrameLoopRunning && frameStreamTask != null && !frameStreamTask.IsCompleted;
                bool commandRunning = isCommandLoopRunning && commandStreamTask != null && !commandStreamTask.IsCompleted;

                if (!frameRunning || !commandRunning)
                {
                    internalDebugText = $"Wi-Fi loops check failed. frame={frameRunning}; command={commandRunning}";
                    // Restarts only the loops that have ended, leaving a running one alone.
                    RestartMissingLoops(cancellationToken);
                }
            },
                null,
                PostConnectCheckDelay,
                Timeout.InfiniteTimeSpan);
        }

        private static async Task DelaySafeAsync(TimeSpan delay, CancellationToken cancellationToken)
        {
            // Swallows cancellation so the loops end by re-checking their own conditions rather
            // than unwinding through an exception.
            try
            {
                await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
        }
        #endregion
    }
}
