/*
 * Connects a TCP socket to a host using asynchronous DNS lookup and connect, sends byte buffers
 * asynchronously, and rebuilds the received byte stream into whole packages. Each package starts
 * with a 17-byte header. The uint at the header's start, body_num, is the package's total length
 * including the header. ReadHead and ReadBody collect bytes across reads in a ResponseObject and
 * pass each finished package to the processor callback. State changes reach the owner through
 * NetWorkChanged, and only when the state actually changes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;

namespace Pomelo.DotNetClient
{
    /// <summary>
    /// Receive state for one connection. It holds a 1024-byte read buffer, a 17-byte header buffer
    /// and a package buffer. m_pkg_buffer_offset counts how many bytes of the current package have
    /// arrived so far, header included, and m_stat says which part is being read.
    /// </summary>
    internal class ResponseObject  
    {   
        internal Socket m_working_socket;
     
        internal SessionState m_stat;

        internal const int m_socket_buffer_size = 1024;
        internal byte[] m_socket_buffer = new byte[m_socket_buffer_size];

        internal int m_pkg_buffer_offset;

        /// <summary>
        /// Header bytes gather here first, because one header can be split across reads.
        /// </summary>
        internal byte[] m_pkg_head_fixed_buffer = new byte[17];
        
        /// <summary>
        /// The package buffer is reused for every package and only ever grows. The array passed to
        /// the processor can therefore be longer than the package, and its tail may hold bytes from
        /// earlier packages, so the header's length is what bounds the data.
        /// </summary>
        internal byte[] m_pkg_buffer = new byte[512000];

        public ResponseObject() {
        }

        /// <summary>
        /// Returns to reading a header from offset 0 for the next package; the grown buffer is
        /// kept.
        /// </summary>
        internal void Reset() {
            this.m_stat = SessionState.RECIEVING_HEAD;
            this.m_pkg_buffer_offset = 0;
        }
    }

    public class AsynchronousSocket
    {
        private Socket m_socket;
    
        private object m_update_network_stat_lock = new object();
        private NetWorkState m_network_stat = NetWorkState.CLOSED; 
    
        private ResponseObject m_rsp_obj;

        private Action<byte[]> m_message_processor;
        private Action<NetWorkState> m_network_event;

        private string m_host = string.Empty;
        private int m_port = 0;
        private bool m_disposed = false;
      
        public AsynchronousSocket() 
        {
        }
    
        public void Init(string host, int port, Action<byte[]> processor, Action<NetWorkState> network = null) 
        {
            this.m_host = host;
            this.m_port = port;
            this.m_message_processor = processor;
            this.m_network_event = network;
            // Clearing the disposed flag lets an instance be used again after Dispose.
            m_disposed = false;
            this.m_network_stat = NetWorkState.CLOSED;
        }

        /// <summary>
        /// Calling Dispose twice does nothing the second time. Shutdown and Close run only while
        /// the socket reports Connected, and any exception they throw is logged rather than passed
        /// on.
        /// </summary>
        public void Dispose()
        {
            if (this.m_disposed) 
            {
                return;
            }
            this.m_disposed = true;
            this.m_host = null;
            this.m_port = 0;
        
            this.m_message_processor = null;
            // With the callbacks cleared, later failures from pending operations notify no one.
            this.m_network_event = null;

            if (m_socket != null)       
            {
                try
                {
                    Debuger.Log("[Socket] Disconnect!" + this.m_socket.Handle.ToString());
                    if (m_socket.Connected)
                    {
                        m_socket.Shutdown(SocketShutdown.Both);
                        m_socket.Close();
                    }
                }
                catch (Exception e)
                {
                    Debuger.Log("[Socket] Disconnect Exception!" + e.ToString());
                }
                // Once m_socket is null, a pending ReceiveCallback for the old socket sees a
                // mismatch and stops reading.
                m_socket = null;
            }
        }


        /// <summary>
        /// Returns as soon as the DNS lookup has started; the connect finishes in callbacks.
        /// last_addr_list is the caller's list, and this method changes it.
        /// </summary>
        public void Connect(List<string> last_addr_list)
        {
            if (this.m_disposed) 
            {
                return;
            }
            NetWorkChanged (NetWorkState.CONNECTING);
            IPAddress ip_address = null;
            bool is_ipv4 = true;
            try
            {
                Dns.BeginGetHostEntry(m_host, new AsyncCallback((result_addr) => 
                {
                    try
                    {
                        IPHostEntry hostInfo = Dns.EndGetHostEntry(result_addr);
                        IPAddress to_use = null;
                        // Addresses are scanned in resolved order, and only IPv4 and IPv6 are
                        // considered. The first one not in last_addr_list is used and added to the
                        // list. If every address has been tried, the first usable one is used and
                        // the list restarts with just that address. With resolved [A, B] and an
                        // empty list: A, then B, then A again with the list reset to [A].
                        for (int i = 0; i < hostInfo.AddressList.Length; ++i)
                        {
                            IPAddress address = hostInfo.AddressList[i];
                            if (address.AddressFamily == AddressFamily.InterNetwork ||
                                address.AddressFamily == AddressFamily.InterNetworkV6)
                            {
                                if (to_use == null)
                                {
                                    to_use = address;
                                }
                                bool is_find_last = false;
                                for (int j = 0; j < last_addr_list.Count; ++j)
                                {
                                    if (address.ToString() == last_addr_list[j])
                                    {
                                        is_find_last = true;
                                        break;                                        
                                    }
                                }
                                if (is_find_last)
                                {
                                    continue;
                                }
                                ip_address = address;
                                last_addr_list.Add(address.ToString());
                                is_ipv4 = (address.AddressFamily == AddressFamily.InterNetwork);
                                break;
                            }
                        }
                        if (ip_address == null)
                        {
                            if (to_use != null)
                            {
                                ip_address = to_use;
                                last_addr_list.Clear();
                                last_addr_list.Add(ip_address.ToString());
                            }
                            else
                            {
                                // When no IPv4 or IPv6 address is found, this throws; the catch
                                // below reports ERROR.
                                throw new Exception("can not parse host : " + m_host); 
                            }
                        }

                        string address_str = ip_address.ToString();

                        UDPSender.sendMessageOnlyDeviceid("[Socket]parse address suc, ip:" + address_str);

                        // The socket uses the chosen address's family, so a host with only IPv6
                        // addresses can still be reached.
                        m_socket = new Socket(ip_address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                        IPEndPoint remoteEP = new IPEndPoint(ip_address, m_port);
                        
                        Debuger.Log("[Socket] BeginConnect:" + address_str);
                        m_socket.BeginConnect(remoteEP, 
                            new AsyncCallback((result) =>
                            {
                                // AsyncState is the socket passed as the last argument to
                                // BeginConnect.
                                Socket client = (Socket)result.AsyncState;
                                try
                                {
                                    client.EndConnect(result);

                                    Debuger.Log("[Socket] connect success!");
                                    // PackageProtocol.Init runs before CONNECTED is reported. The
                                    // client's send thread sends only in CONNECTED, so it cannot
                                    // send before this.
                                    PackageProtocol.Init();
                                    UDPSender.sendMessageOnlyDeviceid("[Socket]connect suc, is_ipv4:" + is_ipv4);
                                    this.NetWorkChanged(NetWorkState.CONNECTED);
                                    Receive(client);
                                }
                                catch (SocketException)
                                {
                                    // A failed connect only reports ERROR. This class never
                                    // retries; the owner has to call Connect or reconnect again.
                                    this.NetWorkChanged(NetWorkState.ERROR);
                                }
                            }),
                            this.m_socket);
                    }
                    catch (Exception e)
                    {
                        // Any failure after the lookup, such as an unresolved host or no usable
                        // address, also ends in ERROR.
                        Debuger.Log("[Socket] dns exception!" + e.ToString() );
                        UDPSender.sendMessageOnlyDeviceid("[Socket] dns exception, error:" + e.Message);
                        this.NetWorkChanged(NetWorkState.ERROR);
                    }
                }),
                 new Object());
            }
            catch (Exception e)
            {
                // This catches failures that happen while starting the lookup itself, as opposed
                // to those raised inside its callback.
                Debuger.Log("[Socket] connect exception!" + e.ToString());
                UDPSender.sendMessageOnlyDeviceid("[Socket] connect exception, error:" + e.Message);
                this.NetWorkChanged(NetWorkState.ERROR);
            }
        }

        public NetWorkState GetNetWorkState()
        {
            return m_network_stat;
        }
    
        private void NetWorkChanged(NetWorkState state)
        {
            Debuger.Log("[Socket] NetWorkChanged!" + state.ToString());
            // Repeated states are dropped, so if both a send failure and a receive failure report
            // CLOSED, the handler sees CLOSED once.
            if (m_network_stat == state)
            {
                return;
            }
            m_network_stat = state;
            if (m_network_event != null)
            {
                m_network_event(state);
            }
        }

        public void send(byte[] buffer) {
            try
            {
                // If m_socket is null here, the exception is caught below and CLOSED is reported.
                m_socket.BeginSend(buffer, 0, buffer.Length, 0, new AsyncCallback(sendCallback), m_socket);
            }
            catch (Exception e)
            {
                this.NetWorkChanged(NetWorkState.CLOSED);
                Debuger.Log("[Socket] send Exception!" + e.ToString());
            }
        }
    
        /// <summary>
        /// Runs when the asynchronous send completes; a failure there also reports CLOSED.
        /// </summary>
        private void sendCallback(IAsyncResult asyncSend) 
        {
            Socket client = (Socket)asyncSend.AsyncState;
            try
            {
                Debuger.Log("[Socket] send callback!");
                client.EndSend(asyncSend);
            }
            catch (Exception e)
            {
                this.NetWorkChanged(NetWorkState.CLOSED);
                Debuger.Log("[Socket] send callback Exception!" + e.ToString());
            }
        }
    
        private void Receive(Socket client) 
        {
            try
            {
                // Every connection gets a fresh ResponseObject, so half-read data from an old
                // connection cannot mix into the new one. Each read takes up to 1024 bytes.
                Debuger.Log("[Socket] start recieve!");

                // Construct the state object
                m_rsp_obj = new ResponseObject();
                m_rsp_obj.m_working_socket = client;

                // Begin receiving the data from the remote device.                
                client.BeginReceive(m_rsp_obj.m_socket_buffer, 0, ResponseObject.m_socket_buffer_size, 0,
                    new AsyncCallback(ReceiveCallback), m_rsp_obj);
            }
            catch (Exception e)
            {
                this.NetWorkChanged(NetWorkState.CLOSED);
                Debuger.Log("[Socket] receive Exception!" + e.ToString());
            }
        }
    
        private void ReceiveCallback(IAsyncResult ar) 
        {
            try 
            {                    
                ResponseObject rsp_obj = (ResponseObject)ar.AsyncState;
                Socket client = rsp_obj.m_working_socket;
                // Callbacks from a socket that has been replaced or disposed are ignored, and no
                // new read is started, which ends that read chain.
                if (client != this.m_socket)
                {
                    return;
                }
                int read = client.EndReceive(ar);
                // The next read starts only after this chunk has been processed, so one
                // ResponseObject is never handled by two callbacks at once. Zero bytes means the
                // remote side closed the connection.
                if (read > 0) 
                {
                    ProcessBytes(rsp_obj, 0, read);
                    client.BeginReceive(rsp_obj.m_socket_buffer, 0, ResponseObject.m_socket_buffer_size, 0,
                        new AsyncCallback(ReceiveCallback), rsp_obj);
                }
                else 
                {
                    this.NetWorkChanged(NetWorkState.CLOSED);
                }
            } 
            catch(Exception e)
            {
                this.NetWorkChanged(NetWorkState.CLOSED);
                Debuger.Log("[Socket] recieve callback Exception!" + e.ToString());
            }
        }

        /// <summary>
        /// Hands the unread part of m_socket_buffer, from offset up to limit, to the reader for the
        /// current state. The readers call back into this method with whatever bytes remain, so a
        /// single read can finish several packages.
        /// </summary>
        private void ProcessBytes(ResponseObject obj, int offset, int limit) 
        {
            if (obj.m_stat == SessionState.RECIEVING_HEAD)
            {
                ReadHead(obj, offset, limit);
            } else if(obj.m_stat == SessionState.RECIEVING_BODY)
            {
                ReadBody(obj, offset, limit);
            }
        }
    
        private bool ReadHead(ResponseObject obj, int offset, int limit) 
        {
            // left is how many bytes remain in this chunk, and to_read is how many header bytes
            // are still missing. If an earlier read delivered 10 header bytes, to_read is 17 - 10
            // = 7.
            int left = limit - offset;
            int to_read = 17 - obj.m_pkg_buffer_offset;

            if (left >= to_read)
            {
                PackageProtocol.writeBytes(offset, to_read, obj.m_socket_buffer, obj.m_pkg_buffer_offset, 
                    obj.m_pkg_head_fixed_buffer);
                // The package buffer is grown when body_num is larger than the current array, and
                // the larger array stays for later packages.
                int body_num = (int)PackageProtocol.readUInt(0, obj.m_pkg_head_fixed_buffer);
                if (obj.m_pkg_buffer.Length < body_num)
                {
                    obj.m_pkg_buffer = new byte[body_num];
                }
                // The header is copied to the front of the package buffer so the processor
                // receives header and body together in one array.
                PackageProtocol.writeBytes(0, 17, 
                    obj.m_pkg_head_fixed_buffer, obj.m_pkg_buffer);
                offset += to_read;
                obj.m_pkg_buffer_offset = 17;
                obj.m_stat = SessionState.RECIEVING_BODY;
                // This recurses even when offset equals limit. A package whose body_num is 17, a
                // header with no body, is then delivered at once; otherwise ReadBody copies zero
                // bytes and waits.
                if (offset <= limit)
                {
                    ProcessBytes(obj, offset, limit);
                }
                return true;
            } else
            {
                // With too few bytes to finish the header, all of them are stored and the next
                // read carries on from there.
                PackageProtocol.writeBytes(offset, left, obj.m_socket_buffer, obj.m_pkg_buffer_offset, 
                    obj.m_pkg_head_fixed_buffer);
                obj.m_pkg_buffer_offset += left;
            }
            return false;
        }
    
        private void ReadBody(ResponseObject obj, int offset, int limit) 
        {
            // body_num is read again from the saved header on every call, because a body can span
            // several reads.
            int body_num = (int)PackageProtocol.readUInt(0, obj.m_pkg_head_fixed_buffer);
            int to_read = body_num - obj.m_pkg_buffer_offset;

            // Take body_num 50 with 17 bytes already held: 33 bytes are needed. If this chunk has
            // 40 bytes starting at offset 0, the package is finished, and the remaining 7 bytes go
            // to ReadHead for the next package.
            if ((offset + to_read) <= limit)
            {
                // Get the rest of the data.
                PackageProtocol.writeBytes(offset, to_read, obj.m_socket_buffer, obj.m_pkg_buffer_offset, 
                    obj.m_pkg_buffer);
                offset += to_read;

                if (m_message_processor != null)
                {
                    // The processor runs synchronously on the receive path, before the next read
                    // is started; for the client, that processor is ProcessMessage.
                    m_message_processor(obj.m_pkg_buffer);
                }

                // Resetting before the recursion makes any leftover bytes count as the start of
                // the next header.
                obj.Reset();
                
                if (offset < limit)
                {
                    ProcessBytes(obj, offset, limit);
                }
            } else
            {
                // Get the rest of the data.
                PackageProtocol.writeBytes(offset, limit - offset, obj.m_socket_buffer, obj.m_pkg_buffer_offset, 
                    obj.m_pkg_buffer);
                // The rest of the chunk belongs to this body, so the bytes are stored and the
                // reader waits for the next read.
                obj.m_pkg_buffer_offset += (limit - offset);
                obj.m_stat = SessionState.RECIEVING_BODY;                    
            }
        }
    }
}
