/*
 * A single shared client owns one AsynchronousSocket and two locked queues of packages. A
 * background thread moves packages from the send queue to the socket while connected. Decoded
 * incoming packages are filtered into a receive queue, which callers poll with PopReceivePackage.
 * Init stores the host, port and state handler, closes any old socket and starts the send thread;
 * Reconnect then builds a fresh socket and connects it. The socket reports state changes back
 * through NetWorkChanged, which records the state and forwards it to the handler.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Security.Cryptography;

namespace Pomelo.DotNetClient {
    public class AsynchronousClient {
        /// <summary>
        /// This handler is called from NetWorkChanged, which can run on the thread that services a
        /// socket callback rather than on the caller's thread.
        /// </summary>
        private Action<NetWorkState> m_network_event;

        private String m_host = string.Empty;
        private Thread m_send_thread;
        private int m_port = 0;
        
        /// <summary>
        /// m_socket_lock guards m_async_socket and m_network_state. m_send_lock and m_receive_lock
        /// each guard one queue and are taken one at a time.
        /// </summary>
        private object m_socket_lock = new object();
        private AsynchronousSocket m_async_socket;
        public NetWorkState m_network_state;
    
        private object m_send_lock = new object();
        private List<Package> m_send_pack_list = new List<Package>();
        private object m_receive_lock = new object();
        private List<Package> m_receive_pack_list = new List<Package>();
    
        private object m_protocol_lock = new object();
        private uint m_req_id = 1;
        private ManualResetEvent m_timeout_event = new ManualResetEvent(false);
        private bool m_need_reconnect = true;
        private int m_send_wait_timeoutMSec = 3000;

        /// <summary>
        /// Holds the addresses already tried for the current host. It is passed by reference to the
        /// socket, so each Reconnect moves on to a resolved address that has not been used yet.
        /// </summary>
        private List<string> m_last_address_list = new List<string>();

        private AsynchronousClient() {
        }

        static private AsynchronousClient g_async_instance = null;
        static public AsynchronousClient Instance() {
            if (g_async_instance == null) {
                g_async_instance = new AsynchronousClient();
            }
            return g_async_instance;
        }

        public void Init(String host, int port, Action<NetWorkState> stat = null) {
            // Keeping the list for the same host lets repeated Init and Reconnect calls rotate
            // through the host's addresses; a new host starts over.
            if (m_host != host) {
                m_last_address_list.Clear();
            }
            m_host = host;
            m_port = port;
            m_network_event = stat;
            lock (m_socket_lock) {
                this.m_network_state = NetWorkState.CLOSED;
                if (m_async_socket != null) {
                    m_async_socket.Dispose();
                    m_async_socket = null;
                }
            }

            // Only one send thread is kept. A live thread is reused, and because it reads the
            // fields on every pass, the new socket and state take effect for it.
            if (m_send_thread == null || m_send_thread.IsAlive == false) {
                Debuger.Log("[Socket] start thread!");
                m_send_thread = new Thread(new ThreadStart(SyncSendPackage));
                m_send_thread.Start();
            }
        }

        public void SyncSendPackage() {
            Debuger.Log("[Socket] thread running!");
            // The loop ends once GameUtil.IsPlaying is false; after that, the next Init starts a
            // new thread.
            while (GameUtil.IsPlaying == true) {
                try {
                    // The send is issued while m_socket_lock is held, so Reconnect or Disconnect
                    // cannot dispose or replace the socket in the middle of it. One package goes
                    // out per 10 ms pass, so five queued packages need at least about 50 ms.
                    lock (m_socket_lock) {
                        if (this.m_network_state == NetWorkState.CONNECTED) {
                        // 有需要发送的消息，发送消息
                            Package request = null;
                            lock (m_send_lock) {
                                if (m_send_pack_list.Count > 0) {
                                    Debuger.Log("[Socket] m_send_pack_list.Count > 0 !" + m_send_pack_list.Count.ToString());                                    
                                    // The queue is first in, first out.
                                    request = m_send_pack_list[0];
                                    m_send_pack_list.RemoveAt(0);
                                }
                            }
                            //不能放到Lock里面 可能会有socket错误导致长时间锁住
                            if (request != null) {
                                Debuger.Log("[Socket] sending request!");
                                byte[] buffer = PackageProtocol.encode(request);
                                if (m_async_socket != null) {
                                    m_async_socket.send(buffer);
                                } 
                                Debuger.Log("send suc, seq:" + request.m_request.seq);
                            } 
                        }
                    }

                    // An exception skips this sleep, and the loop goes straight into its next
                    // pass.
                    Thread.Sleep(10);
                } catch (Exception e) {
                    Debuger.Log("[Socket] send package thread error: " + e.Message);
                }
            }
            Debuger.Log("sending thread stop!!!");
        }

        public void Reconnect() {
            Debuger.Log("[Socket]Reconnect!!!");
            // Queued requests and unread responses are dropped, so nothing from the old connection
            // is sent or read after reconnecting.
            lock (m_send_lock) {
                m_send_pack_list.Clear();
            }
            lock (m_receive_lock) {
                m_receive_pack_list.Clear();
            }
            
            // Connect reports CONNECTING synchronously on this thread while the lock is held; C#
            // locks are re-entrant, so NetWorkChanged can take the same lock. CONNECTED or ERROR
            // arrives later from the socket's callbacks.
            lock (m_socket_lock) {
                this.m_network_state = NetWorkState.CLOSED;
                if (m_async_socket != null) {
                    m_async_socket.Dispose();
                    m_async_socket = null;
                }
                m_async_socket = new AsynchronousSocket();
                m_async_socket.Init(m_host, m_port, ProcessMessage, NetWorkChanged);
                m_async_socket.Connect(m_last_address_list);
            }
        }
        
        public void Disconnect() {
            //发送消息队列清空
            lock (m_send_lock) {
                m_send_pack_list.Clear();
            }
            lock (m_receive_lock) {
                m_receive_pack_list.Clear();
            }
            // Dispose clears the socket's callbacks, so no further state changes from it reach
            // this client.
            lock (m_socket_lock) {
                this.m_network_state = NetWorkState.CLOSED;
                if (m_async_socket != null) {
                    m_async_socket.Dispose();
                    m_async_socket = null;
                }
            }
        }
    
        public void NetWorkChanged(NetWorkState state) {
            Debuger.Log("[Socket] socket client NetWorkChanged!" + state.ToString());
            // Only the assignment is locked; the handler is called after the lock is released.
            lock (m_socket_lock) { 
                this.m_network_state = state;
            }
            if (this.m_network_event != null) {
                this.m_network_event(state);
            }
        }
    
        internal void ProcessMessage(byte[] bytes) {
            Debuger.Log("[Socket] socket client ProcessMessage!");
            // This runs on the socket's receive path, and m_protocol_lock keeps decodes from
            // overlapping.
            lock (m_protocol_lock) {
                Package rsp = PackageProtocol.decode(bytes);
                // This reads m_response_list[0], so a decoded package must have at least one
                // response. When m_is_invalid_pkg is false, the package is only logged and
                // dropped.
                if (rsp.m_is_invalid_pkg == true) {
                    {
                        // Service type 2002 is matched and nothing is done with it. The listed
                        // types are queued, and any other type is dropped without being queued.
                        if (rsp.m_response_list[0].service_type == 2002) {
                        }
                        else if (rsp.m_response_list[0].service_type == 2004 ||
                                 rsp.m_response_list[0].service_type == 2011 ||
                                 rsp.m_response_list[0].service_type == 2013 ||
                                 rsp.m_response_list[0].service_type == 2006 ||
                                 rsp.m_response_list[0].service_type == 34080
                            ) {
                            AddReceivePackage(rsp);
                        }
                        else if (rsp.m_response_list[0].service_type == 2008 ||
                            rsp.m_response_list[0].service_type == 2015 ||
                            rsp.m_response_list[0].service_type == 2014) {
                                AddReceivePackage(rsp);
                        }
                    }
                } else {
                    Debuger.Log("m_is_invalid_pkg!!!");
                }
            }
        }
    
        public void AddReceivePackage(Package pkg) {
            lock (m_receive_lock) {
                m_receive_pack_list.Add(pkg);
            }
        }
    
        public void AddSendPackage(Package pkg) {
            Debuger.Log("[Socket] socket client AddSendPackage!");
            lock (m_send_lock) {
                m_send_pack_list.Add(pkg);
            }
        }
    
        public Package PopReceivePackage(int seq_no = -1) {
            Package rsp = null;
            lock (m_receive_lock) {
                // With -1, the oldest package is taken. Otherwise the first package whose first
                // response has seq equal to seq_no is taken and the rest keep their order: from
                // [3, 7, 9], asking for 7 returns that package and leaves [3, 9]. Null means no
                // match.
                if (seq_no == -1) {
                    if (m_receive_pack_list.Count > 0) {
                        rsp = m_receive_pack_list[0];
                        m_receive_pack_list.RemoveAt(0);
                        Debuger.Log("[Socket] socket client PopReceivePackage!");
                    }
                } else {
                    for (int i = 0; i < m_receive_pack_list.Count; ++i) {
                        if (m_receive_pack_list[i].m_response_list[0].seq == seq_no) {
                            rsp = m_receive_pack_list[i];
                            m_receive_pack_list.RemoveAt(i);
                            Debuger.Log("[Socket] socket client PopReceivePackage!");
                            break;
                        }
                    }
                }
            }
            return rsp;
        }
    
        /// <summary>
        /// Empties both queues but leaves the socket and its state untouched.
        /// </summary>
        public void ClearAllPackage() {
            lock (m_send_lock) {
                m_send_pack_list.Clear();
            }
            lock (m_receive_lock) {
                m_receive_pack_list.Clear();
            }
        }
    
    }

}
