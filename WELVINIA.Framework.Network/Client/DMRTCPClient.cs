/*
 * Keeps one TCP connection to a device and runs blocking request/response exchanges over it.
 * Connect retries once a second for about thirty seconds, then sets socket timeouts and
 * keep-alive, and Send only works after it, since Send throws when IsConnected is false. Send
 * writes a request, optionally followed by a file, a pad byte and a checksum. It then reads a
 * fixed-length header whose length field decides how many body bytes follow, kept in memory or
 * streamed to a file, and hands the result to ResponseHandler. WorkingStatus is the shared state:
 * Send moves it from Idle to Working and back, and setting it to ToBeStopped from outside makes
 * Connect and Send return early at their next check.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.IO;
using System.Threading;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Network.Domain;


    #region コメント

    /// <summary>
    /// DMRTCPClient
    /// </summary>
    /// <remarks>
    /// WELVINIA システム専用に製作しられた TCP クライアントです。
    /// </remarks>

    #endregion

namespace WELVINIA.Framework.Network.Client
{
    public class DMRTCPClient
    {

        #region フィールド

        //Response Handler
        public event ResponseHandler ResponseHandler;
        private const int bytesperlong = 4;
        private const int bitsperbyte = 8;
        /// <summary>
        /// Chunk size for streaming an outgoing file and the base unit for receive buffers; both
        /// constructors set it to 1024. It also sizes the header buffer in Send, so it must be at
        /// least HEADER_LENGTH and, because the length field is copied from offset 32, at least 36.
        /// </summary>
        private int bufferSize;
        /// <summary>
        /// Incremented once for each Send call that gets past the connection and status checks,
        /// before anything is written.
        /// </summary>
        private int sentPackageCnt;
        /// <summary>
        /// Replaced by a new TcpClient on every connect attempt; null until Connect first runs.
        /// </summary>
        private TcpClient client;

        #endregion

        #region プロパティ
        /// <summary>
        /// Device
        /// </summary>
        public Device Device { get; set; }

        /// <summary>
        /// IPAdress
        /// </summary>
        public string IPAddress { get; set; }

        /// <summary>
        /// Port
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Works Or Idle Status
        /// </summary>
        public ClientWorkingStatus WorkingStatus { get; set; }

        /// <summary>
        /// Is Client Still Connect With Remote Device
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// 送信バッファのサイズ
        /// </summary>
        public int BufferSize
        {
            get
            {
                return this.bufferSize;
            }
            set
            {
                this.bufferSize = value;
            }
        }

        /// <summary>
        /// TCPの送信バッファサイズ
        /// </summary>
        public int TCPSendBufferSize
        {
            get
            {
                // Before Connect creates the client this reports 0 instead of throwing.
                if (this.client != null)
                {
                    return this.client.SendBufferSize;
                }

                return 0;
            }
            set
            {
                // Unlike the getter, setting a size before Connect throws NullReferenceException,
                // so sizes can only be changed once a client exists.
                if (this.client != null)
                {
                    this.client.SendBufferSize = value;
                }
                else
                    throw new NullReferenceException();
            }
        }

        /// <summary>
        /// TCPの受信バッファサイズ
        /// </summary>
        public int TCPReceiveBufferSize
        {
            get
            {
                if (this.client != null)
                {
                    return this.client.ReceiveBufferSize;
                }

                return 0;
            }
            set
            {
                if (this.client != null)
                {
                    this.client.ReceiveBufferSize = value;
                }
                else
                    throw new NullReferenceException();
            }
        }

        /// <summary>
        /// Network Timeout (mini second)
        /// </summary>
        /// <value>The timeout.</value>
        public int NetworkTimeout { get; set; }

        /// <summary>
        /// Connection Status With Remote Device
        /// </summary>
        public bool ConnectionStatus
        {
            get
            {
                bool status = true;

                // False unless the IsConnected flag, the client and its socket's Connected flag
                // all agree; only then is the OS table of active TCP connections searched for the
                // entry with the same local and remote endpoints.
                if (this.IsConnected)
                {
                    if (this.client != null)
                    {
                        if (this.client.Client.Connected)
                        {
                            IPGlobalProperties ipProperties = IPGlobalProperties.GetIPGlobalProperties();
                            TcpConnectionInformation[] tcpConnections = ipProperties.GetActiveTcpConnections();
                            TcpState state;
                            foreach (TcpConnectionInformation tcpc in tcpConnections)
                            {
                                state = tcpc.State;
                                if (tcpc.LocalEndPoint.Equals(this.client.Client.LocalEndPoint) && tcpc.RemoteEndPoint.Equals(this.client.Client.RemoteEndPoint))
                                {
                                    // The matching entry decides: Established gives true, and any
                                    // other state, such as CloseWait after the device closed its
                                    // side, gives false. If no entry matches, status keeps its
                                    // initial true.
                                    if (state == TcpState.Established)
                                    {
                                        status = true;
                                        break;
                                    }
                                    else
                                    {
                                        status = false;
                                        break;
                                    }
                                }
                            }

                        }
                        else
                        {
                            status = false;
                        }
                    }
                    else
                    {
                        status = false;
                    }
                }
                else
                {
                    status = false;
                }

                return status;
            }
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// DMRTCPClient Contructor
        /// </summary>
        /// <param name="device">Device</param>
        /// <param name="timeOut">Timeout (mini second) </param>
        public DMRTCPClient(Device device, int timeOut)
        {
            this.Device = device;
            // Address and port are copied from the device once, so later changes to the Device's
            // IP or Port do not reach this client.
            this.IPAddress = device.IP;
            this.Port = device.Port;
            // Default chunk size; set BufferSize after construction to use another.
            bufferSize = 1024;

            // Zero or negative timeouts fall back to 60000 ms, so NetworkTimeout always starts
            // positive.
            if (timeOut > 0)
                this.NetworkTimeout = timeOut;
            else
                this.NetworkTimeout = 60000;

            this.WorkingStatus = ClientWorkingStatus.Idle;
            this.IsConnected = false;
        }

        /// <summary>
        /// DMRTCPClient Contructor
        /// </summary>
        /// <param name="ip">IP Address</param>
        /// <param name="port">Port</param>
        /// <param name="timeOut">Timeout (mini second) </param>
        public DMRTCPClient(string ip, int port, int timeOut)
        {
            // This constructor leaves Device null.
            IPAddress = ip;
            Port = port;
            bufferSize = 1024;

            if (timeOut > 0)
                this.NetworkTimeout = timeOut;
            else
                this.NetworkTimeout = 60000;

            this.WorkingStatus = ClientWorkingStatus.Idle;
            this.IsConnected = false;
        }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// Connect to  remote device
        /// </summary>
        public void Connect()
        {
            // Milliseconds charged to failed attempts. Each failure adds 1000, so the loop allows
            // 31 attempts (timeSpan 0 through 30000) before timeSpan reaches 31000.
            int timeSpan = 0;
            try
            {
                while (timeSpan <= 30000)
                {
                    
                    // A fresh TcpClient is created for each attempt because the previous one was
                    // closed after its failure.
                    this.client = new TcpClient();
                    // Wait(1000) returns false when the connect has not finished within one
                    // second. If the connect fails outright, for example when refused, Wait throws
                    // AggregateException; the catch below then clears IsConnected and rethrows, so
                    // no further attempts are made.
                    if (!this.client.ConnectAsync(this.IPAddress, this.Port).Wait(1000))
                    {
                        timeSpan += 1000;
                        this.client.Close();
                        // Each timed-out attempt costs about two seconds, one waiting and one
                        // sleeping, so 31 failures take roughly 62 seconds.
                        System.Threading.Thread.Sleep(1000);
                        this.IsConnected = false;
                    }
                    else
                    {
                        this.IsConnected = true;
                        break;
                    }
                    

                    // The stop request is only seen after a failed attempt. It resets status to
                    // Idle and leaves without a TimeoutException, because timeSpan is then below
                    // 31000.
                    if (this.WorkingStatus == ClientWorkingStatus.ToBeStopped)
                    {
                        this.WorkingStatus = ClientWorkingStatus.Idle;
                        this.IsConnected = false;
                        break;
                    }
                }

                // Socket options are applied only after a successful connect; a stopped or
                // exhausted loop skips them.
                if(this.WorkingStatus != ClientWorkingStatus.ToBeStopped && this.IsConnected)
                {
                    if (this.TCPReceiveBufferSize != 0)
                    {
                        this.client.ReceiveBufferSize = this.TCPReceiveBufferSize;
                    }

                    if (this.TCPSendBufferSize != 0)
                    {
                        this.client.SendBufferSize = this.TCPSendBufferSize;
                    }

                    // With a 500 ms receive timeout, a Read that sees no data throws IOException
                    // wrapping SocketException 10060 (timed out). Send's receive loops treat that
                    // as a retry rather than a failure.
                    this.client.ReceiveTimeout = 500;
                    this.client.SendTimeout = 1000;
                    // Keep-alive probes start after 30 s idle and repeat every second; a false
                    // return from SetKeepAlive is ignored.
                    this.SetKeepAlive(this.client.Client, 30000, 1000);
                }
               
            }
            catch
            {
                this.IsConnected = false;
                throw;
            }
            // timeSpan only reaches 31000 when all 31 attempts timed out; a stop request leaves
            // earlier with a smaller timeSpan and no exception.
            if (timeSpan == 31000 && !this.IsConnected)
                throw new TimeoutException();
        }

        /// <summary>
        /// Disconnect with the remote device
        /// </summary>
        public void Disconnect()
        {
            // Before Connect the client is null and only IsConnected is cleared.
            if (this.client != null && this.client.Client != null)
            {
                if (this.client.Connected)
                {
                    // The stream is fetched only while connected, because GetStream throws
                    // InvalidOperationException on an unconnected client.
                    NetworkStream stream = this.client.GetStream();
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                }

                this.client.Close();
            }

            this.IsConnected = false;
        }


        /// <summary>
        /// Send Data Block Function
        /// </summary>
        public void  Send(byte[] data2Send, string sendingFilePath, string receivingFilePath,byte[] sendingChecksum)
        {
            byte[] bytes = null;
            NetworkStream stream = null;
            try
            {
                // This exception is not handled inside Send; it reaches the caller after finally
                // resets status to Idle.
                if (!IsConnected)
                {
                    throw new Exception("TcpClient not connected !");
                }

                // Idle becomes Working, and ToBeStopped returns before anything is written. A
                // status already Working is left as it is and the send goes ahead.
                if (this.WorkingStatus == ClientWorkingStatus.Idle)
                {
                    this.WorkingStatus = ClientWorkingStatus.Working;
                }
                else if (this.WorkingStatus == ClientWorkingStatus.ToBeStopped)
                {
                    return;
                }

                stream = this.client.GetStream();
                stream.Flush();

                //count the sending packages
                sentPackageCnt++;

                try
                {
                    //写数据包
                    if (string.IsNullOrEmpty(sendingFilePath))
                    {
                        // Without a file, data2Send is the whole request and sendingChecksum is
                        // not sent.
                        stream.Write(data2Send, 0, data2Send.Length);
                    }
                    else
                    {
                        //If file not exist
                        if (!File.Exists(sendingFilePath))
                        {
                            // Existence is checked before the header goes out, so a missing file
                            // sends nothing at all.
                            throw new FileNotFoundException();
                        }

                        //Write data to stream
                        stream.Write(data2Send, 0, data2Send.Length);

                        using (FileStream fs = new FileStream(sendingFilePath, FileMode.Open, FileAccess.Read))
                        {
                            // Number of chunks: a 2500-byte file with BufferSize 1024 gives
                            // ceil(2500 / 1024) = 3.
                            int times = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(fs.Length) / Convert.ToDouble(BufferSize)));
                            int dataLength = (int)fs.Length;
                            int pkgSize = 0;

                            //Write data from file to stream
                            for (int i = 0; i < times; i++)
                            {
                                // dataLength holds the bytes still to send. For 2500 bytes the
                                // chunks are 1024, 1024 and the remaining 452.
                                if (dataLength > BufferSize)
                                {
                                    pkgSize = this.bufferSize;
                                    dataLength -= pkgSize;
                                }
                                else
                                {
                                    pkgSize = dataLength;
                                }
                                bytes = new byte[pkgSize];

                                fs.Read(bytes, 0, pkgSize);
                                stream.Write(bytes, 0, pkgSize);
                                // A 10 ms pause follows each chunk, and the stop flag is polled
                                // after it. Stopping mid-file returns with no pad byte, checksum
                                // or response read.
                                System.Threading.Thread.Sleep(10);

                                //if server requested interrupt sending data
                                //status will set to ToBeStopped 
                                if (this.WorkingStatus == ClientWorkingStatus.ToBeStopped)
                                {
                                    fs.Close();
                                    return;
                                }
                            }

                            //Write the pad byte of an odd-length file (counted in SizeOfData)
                            if (fs.Length % 2 != 0)
                            {
                                // One zero byte pads an odd-length file, so a 2501-byte file puts
                                // 2502 bytes on the wire before the checksum.
                                stream.WriteByte(0);
                            }

                            fs.Close();
                        }
                        //Write Check Sum Data
                        stream.Write(sendingChecksum, 0, sendingChecksum.Length);
                    }
                }
                catch (Exception ex)
                {
                    // Socket errors arrive wrapped in IOException. 10054 (reset by peer) and 10053
                    // (aborted) become TimeoutException, any code other than 10060 (timed out) is
                    // rethrown, and 10060 falls through to the stop check below.
                    if (ex is System.IO.IOException && ex.InnerException != null && ex.InnerException is System.Net.Sockets.SocketException)
                    {
                        if (((System.Net.Sockets.SocketException)ex.InnerException).ErrorCode == 10054 || ((System.Net.Sockets.SocketException)ex.InnerException).ErrorCode == 10053)
                            throw new TimeoutException();
                        else if (((System.Net.Sockets.SocketException)ex.InnerException).ErrorCode != 10060)
                            throw ex;
                    }

                    if (ex is IOException || ex is TimeoutException)
                    {
                        // A write failure during a stop request ends Send quietly; otherwise the
                        // exception propagates.
                        if (this.WorkingStatus == ClientWorkingStatus.ToBeStopped)
                        {
                            return;
                        }
                        throw;
                    }
                    else
                        throw ex;
                }

                //読み込むデータバッファを作る。
                byte[] bytesToRead = new byte[BufferSize];
                byte[] receivedBytes = null;
                byte[] responseBytes = null;
                FileStream receivingFs = null;
                // datasize counts header bytes read, offset counts total response bytes,
                // receivedOffset counts bytes held in receivedBytes, and errortime accumulates 200
                // per receive timeout.
                int datasize = 0;
                int offset = 0;
                int readSize = 0;
                int receivedOffset = 0;
                int errortime = 0;

                // Waits for the first header bytes. With the default 60000 ms NetworkTimeout, 300
                // timeouts (about 150 s at 500 ms each) end in TimeoutException, and any socket
                // error other than 10060 also becomes TimeoutException.
                while (datasize == 0)
                {
                    try
                    {
                        // Reads at most HEADER_LENGTH bytes, so no body bytes land in bytesToRead.
                        datasize = stream.Read(bytesToRead, 0, WELVINIAHeaderBaseClass.HEADER_LENGTH);
                    }
                    catch (Exception ex)
                    {
                        if (ex is IOException && ex.InnerException != null && ex.InnerException is SocketException)
                        {
                            if (((System.Net.Sockets.SocketException)ex.InnerException).ErrorCode == 10054)
                                throw new TimeoutException();
                            else if (((System.Net.Sockets.SocketException)ex.InnerException).ErrorCode != 10060)
                                throw new TimeoutException();
                        }

                        if (ex is IOException || ex is TimeoutException)
                        {
                            if (this.WorkingStatus == ClientWorkingStatus.ToBeStopped)
                            {
                                bytesToRead = null;
                                receivedBytes = null;
                                return;
                            }

                            errortime += 200;
                            if (errortime >= this.NetworkTimeout)
                                throw new TimeoutException();
                            continue;
                        }
                        else
                            throw ex;
                    }

                    // Polled after a successful read too, so a stop request discards the response.
                    if (this.WorkingStatus == ClientWorkingStatus.ToBeStopped)
                    {
                        bytesToRead = null;
                        receivedBytes = null;
                        return;
                    }

                    break;
                }

                // A Read that returns 0 without an exception means the peer closed the connection;
                // it is reported as TimeoutException.
                if (datasize == 0)
                    throw new TimeoutException();

                // TCP may deliver the header in pieces, so reading continues until exactly
                // HEADER_LENGTH bytes are in bytesToRead.
                while (datasize < WELVINIAHeaderBaseClass.HEADER_LENGTH)
                {
                    int headerRead = stream.Read(bytesToRead, datasize, WELVINIAHeaderBaseClass.HEADER_LENGTH - datasize);
                    if (headerRead == 0)
                        throw new TimeoutException();
                    datasize += headerRead;
                }

                // After this, offset equals HEADER_LENGTH, so readingDataSize starts at 0.
                offset += datasize;

                byte[] bytedataSize = new byte[4];
                // The body length is the 4-byte field at offset 32 of the received header,
                // converted by ByteConverter.
                Array.Copy(bytesToRead, 32, bytedataSize, 0, 4);

                int dataSize = Infrastructure.Converter.ByteConverter.ConvertByteArrayToInt32(bytedataSize);
                int readingDataSize = offset - WELVINIAHeaderBaseClass.HEADER_LENGTH;
                errortime = 0;
                Thread.Sleep(100);
                // A negative length skips body reading entirely, and the response is the header
                // alone.
                if (dataSize >= 0)
                {
                    if (readingDataSize > dataSize)
                    {
                        throw new ArgumentOutOfRangeException();
                    }

                    if (string.IsNullOrEmpty(receivingFilePath))
                    {
                        // In the in-memory case the buffer starts at min(dataSize, BufferSize).
                        // When dataSize is 0 it stays null, the read loop is skipped and only the
                        // header is returned.
                        if (readingDataSize < dataSize)
                            receivedBytes = new byte[Math.Min(dataSize, BufferSize)];

                    }
                    else
                    {
                        //Write data to file

                        receivingFs = new FileStream(receivingFilePath, FileMode.Create, FileAccess.Write);

                        // In the file case the buffer comes from four tiers of BufferSize: up to
                        // 1x, 100x, 1000x, else 10000x. With BufferSize 1024, a 50000-byte body
                        // gets a 102400-byte buffer, and FileMode.Create replaces any existing
                        // file.
                        if (dataSize <= BufferSize)
                        {
                            receivedBytes = new byte[BufferSize];
                        }
                        else
                        {
                            if (dataSize <= BufferSize * 100)
                            {
                                receivedBytes = new byte[BufferSize * 100];
                            }
                            else
                            {
                                if (dataSize <= BufferSize * 1000)
                                {
                                    receivedBytes = new byte[BufferSize * 1000];
                                }
                                else
                                {
                                    receivedBytes = new byte[BufferSize * 10000];
                                }
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(receivingFilePath))
                    {
                        // Reads until the body bytes received reach dataSize; offset and
                        // receivedOffset advance together.
                        while (readingDataSize < dataSize)
                        {
                            try
                            {
                                if (receivedOffset == receivedBytes.Length && receivedBytes.Length < dataSize)
                                {
                                    // A full buffer smaller than dataSize grows to min(dataSize,
                                    // max(2 x length, BufferSize)). For dataSize 5000 and
                                    // BufferSize 1024 the sizes go 1024, 2048, 4096, 5000, and
                                    // each Read asks only for the free space left.
                                    Array.Resize(ref receivedBytes, (int)Math.Min(dataSize, Math.Max(2L * receivedBytes.Length, BufferSize)));
                                }

                                readSize = stream.Read(receivedBytes, receivedOffset, receivedBytes.Length - receivedOffset);
                                receivedOffset += readSize;
                                offset += readSize;

                                readingDataSize = offset - WELVINIAHeaderBaseClass.HEADER_LENGTH;
                            }
                            catch (Exception ex)
                            {
                                if (ex is IOException && ex.InnerException != null && ex.InnerException is SocketException)
                                {
                                    if (((System.Net.Sockets.SocketException)ex.InnerException).ErrorCode == 10054)
                                        throw new TimeoutException();
                                    else if (((System.Net.Sockets.SocketException)ex.InnerException).ErrorCode != 10060)
                                        throw new TimeoutException();
                                }

                                if (ex is IOException || ex is TimeoutException)
                                {
                                    if (this.WorkingStatus == ClientWorkingStatus.ToBeStopped)
                                    {
                                        bytesToRead = null;
                                        receivedBytes = null;
                                        return;
                                    }

                                    // A 10060 timeout returns during a stop request; otherwise the
                                    // same read is tried again.
                                    errortime += 200;
                                    continue;
                                }
                                else
                                    throw ex;
                            }

                            // A zero-byte read means the peer closed before the full body arrived.
                            if (readSize == 0)
                                throw new TimeoutException();

                            Thread.Sleep(10);

                            if (this.WorkingStatus == ClientWorkingStatus.ToBeStopped)
                            {
                                bytesToRead = null;
                                receivedBytes = null;
                                return;
                            }
                        }
                    }
                    else
                    {
                        while (readingDataSize < dataSize)
                        {

                            try
                            {
                                // Each read fills up to the whole buffer and goes straight to the
                                // file, so only the header stays in memory.
                                readSize = stream.Read(receivedBytes, 0, receivedBytes.Length);
                                receivingFs.Write(receivedBytes, 0, readSize);
                                offset += readSize;
                                readingDataSize = offset - WELVINIAHeaderBaseClass.HEADER_LENGTH;
                            }
                            catch (Exception ex)
                            {
                                // The file is closed before any exception that leaves Send: non-IO
                                // errors, a stop request, or a socket error other than 10060. A
                                // plain 10060 timeout keeps the file open for the retry.
                                if (!(ex is IOException || ex is TimeoutException) || this.WorkingStatus == ClientWorkingStatus.ToBeStopped || (ex is IOException && ex.InnerException is SocketException && ((SocketException)ex.InnerException).ErrorCode != 10060))
                                    receivingFs.Close();

                                if (ex is IOException && ex.InnerException != null && ex.InnerException is SocketException)
                                {
                                    if (((System.Net.Sockets.SocketException)ex.InnerException).ErrorCode == 10054)
                                        throw new TimeoutException();
                                    else if (((System.Net.Sockets.SocketException)ex.InnerException).ErrorCode != 10060)
                                        throw new TimeoutException();
                                }

                                if (ex is IOException || ex is TimeoutException)
                                {
                                    if (this.WorkingStatus == ClientWorkingStatus.ToBeStopped)
                                    {
                                        bytesToRead = null;
                                        receivedBytes = null;
                                        return;
                                    }

                                    errortime += 200;
                                    continue;
                                }
                                else
                                    throw ex;
                            }

                            // If the peer closes mid-transfer, the partial file is closed and
                            // TimeoutException is raised.
                            if (readSize == 0)
                            {
                                receivingFs.Close();
                                throw new TimeoutException();
                            }

                            Thread.Sleep(10);

                            if (this.WorkingStatus == ClientWorkingStatus.ToBeStopped)
                            {
                                if (receivingFs != null)
                                    receivingFs.Close();

                                receivingFs = null;
                                bytesToRead = null;
                                receivedBytes = null;
                                return;
                            }

                        }

                        if (receivingFs != null)
                            receivingFs.Close();

                        receivingFs = null;


                    }

                    if (string.IsNullOrEmpty(receivingFilePath))
                    {
                        // The in-memory response is the header followed by every body byte read,
                        // so a complete body gives HEADER_LENGTH + dataSize bytes.
                        responseBytes = new byte[offset];
                        Array.Copy(bytesToRead, responseBytes, datasize);

                        if (receivedBytes != null)
                        {
                            Array.Copy(receivedBytes, 0, responseBytes, datasize, receivedBytes.Length);
                        }
                    }
                    else
                    {
                        if (receivingFs != null)
                            receivingFs.Close();

                        receivingFs = null;

                        // For a file transfer only the header is passed on; the body is in the
                        // file at receivingFilePath.
                        responseBytes = new byte[datasize];
                        Array.Copy(bytesToRead, responseBytes, datasize);
                    }
                }
                else
                {
                    responseBytes = new byte[datasize];
                    Array.Copy(bytesToRead, responseBytes, datasize);
                }

                bytesToRead = null;
                receivedBytes = null;

                // The handler runs synchronously on the caller's thread, and only if no stop
                // request arrived; with no subscriber the response is dropped.
                if (this.ResponseHandler != null && this.WorkingStatus == ClientWorkingStatus.Working)
                {
                    this.ResponseHandler(responseBytes);  // Process Response from Remote Device
                }

                // Status returns to Idle here and again in finally, so every exit from Send,
                // including early returns and exceptions, leaves it Idle.
                this.WorkingStatus = ClientWorkingStatus.Idle;
            }
            catch
            {
                throw;
            }

            finally
            {
                //reset Client Status to Idle
                this.WorkingStatus = ClientWorkingStatus.Idle;
            }

        }

        #endregion

        /// <summary>
        /// Depend on the data size to reset time
        /// </summary>
        /// <param name="packedSize">data size</param>
        /// <returns></returns>
        protected int GetTimeoutBasedOnDataSize(int packedSize)
        {
            //1KB = 1024
            if (packedSize <= 1024)
            {
                // The thresholds are inclusive: 1024 bytes gives 30000 ms, 2000 bytes gives 600000
                // ms, and 1048577 bytes or more gives 1800000 ms.
                return 30 * 1000; //30 seconds  
            }
            //1MB = 1024 x 1024
            else if (packedSize <= 1048576)
            {
                return 10 * 60 * 1000; // 10 minutes
            }

            return 30 * 60 * 1000; // 30 minutes
        }

        /// <summary>
        /// Builds the tcp_keepalive structure (on/off, idle time, interval, 4 bytes each,
        /// little-endian) and applies it with IOControl. It returns false instead of throwing when
        /// the socket rejects it.
        /// </summary>
        private bool SetKeepAlive(Socket sock, ulong time, ulong interval)
        {
            try
            {
                // typedef struct tcp_keepalive {
                //    u_long  onoff;
                //    u_long  keepalivetime;
                //    u_long  keepaliveinterval;
                // } TCP_KEEPALIVE;
                // sizeOf(tcp_keepalive) = u_long  x 3  = 4 byte  x 3  = 12 byte

                byte[] inOptionValues = new byte[12];

                //array of parameter for keep alive method
                UInt64[] dwords = new UInt64[3];

                // A zero time or interval writes onoff = 0, which turns keep-alive off; the two
                // values are still written.
                if (time == 0 || interval == 0) // 如果 keepalivetime  值为 0
                {
                    dwords[0] = 0;  // 则关闭 keep - alive 功能
                }
                else
                {
                    dwords[0] = 1;  // 开启 keep -alive 功能
                }
                dwords[1] = time; // 设置 keep -alive 空闲时间 。   

                dwords[2] = interval; // 设置 keep -alive 间隔时间

                //set in option value
                for (int i = 0; i < dwords.Length; i++)
                {
                    // Only the low 32 bits of each ulong are kept, least significant byte first.
                    // Time 30000 (0x7530) becomes bytes 0x30, 0x75, 0x00, 0x00 at offsets 4 to 7.
                    inOptionValues[i * 4 + 3] = (byte)(dwords[i] >> 24 & 0xff);

                    inOptionValues[i * 4 + 2] = (byte)(dwords[i] >> 16 & 0xff);

                    inOptionValues[i * 4 + 1] = (byte)(dwords[i] >> 8 & 0xff);

                    inOptionValues[i * 4 + 0] = (byte)(dwords[i] & 0xff);
                }

                //store parameters setting for keep alive to option value
                byte[] outOptionValues = BitConverter.GetBytes(0);

                //control socket
                sock.IOControl(IOControlCode.KeepAliveValues, inOptionValues, outOptionValues);
            }
            catch (Exception)
            {
                return false;
            }

            return true;

        }
    }
}
