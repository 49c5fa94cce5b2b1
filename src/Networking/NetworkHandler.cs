/*
 * Runs the client's side of the game connection. The constructor connects synchronously, and
 * BeginHandling arms the two SocketAsyncEventArgs. On the send side callers enqueue into
 * pendingPackets, and a state machine (Awaiting, Ready, Sending) keeps one send in flight, pulling
 * the next message as each completes. On the receive side IncomingCompleted alternates between
 * header and body reads and pushes each decoded message into a static queue. ProcessMessages then
 * drains that queue and dispatches to MessageHandler.Handlers on whichever thread calls it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Events;

namespace Networking
{
    /// <summary>
    /// Keeps one TCP connection to the game server. Each frame is a 5-byte header (4-byte length,
    /// 1-byte message id) followed by the body.
    /// </summary>
    class NetworkHandler : IDisposable
    {
        /// <summary>
        /// Static, so every instance shares it: decoded messages wait here until ProcessMessages
        /// drains them.
        /// </summary>
        static readonly ConcurrentQueue<Message> pendings = new ConcurrentQueue<Message>();

        internal readonly Socket skt;
        private readonly GameManager manager;
        /// <summary>
        /// 0x3FFFF is 262143 bytes; both buffers have this size, and it is the largest body length
        /// the receive side accepts.
        /// </summary>
        internal const int BUFFER_SIZE = 0x3FFFF;
        internal const int HEADER_SIZE = 5;

        internal readonly ConcurrentQueue<Message> pendingPackets = new ConcurrentQueue<Message>();
        /// <summary>
        /// Guards the check-and-change of outgoingState, so two callers cannot both start a send.
        /// </summary>
        internal readonly object sendLock = new object();

        internal SocketAsyncEventArgs outgoing = new SocketAsyncEventArgs();
        internal byte[] outgoingBuff = new byte[BUFFER_SIZE];
        /// <summary>
        /// Awaiting means idle, Ready means a packet sits in the token unsent, and Sending means a
        /// send is in flight.
        /// </summary>
        private OutgoingStage outgoingState = OutgoingStage.Awaiting;

        internal SocketAsyncEventArgs incoming = new SocketAsyncEventArgs();
        internal byte[] incomingBuff = new byte[BUFFER_SIZE];
        private IncomingState incomingState = IncomingState.Awaiting;
        /// <summary>
        /// Body bytes collected so far across receives; reset to empty after each complete message.
        /// </summary>
        private byte[] currHold = new byte[0];

        /// <summary>
        /// Also called directly when SendAsync completes synchronously, since then no Completed
        /// event fires. In the Sending case the finished packet is cleared and the next queued one
        /// is written and sent; with an empty queue the state falls back to Awaiting and the chain
        /// stops until the public OutgoingMessage starts it again.
        /// </summary>
        private void OutgoingCompleted(object sender, SocketAsyncEventArgs e)
        {
            OutgoingToken token;
            try
            {
                if (!skt.Connected || (token = e.UserToken as OutgoingToken) == null || token.Packet == null)
                {
                    Debug.LogError("Socket not connected");
                    return;
                }
                int len;
                switch (outgoingState)
                {
                    case OutgoingStage.Ready:
                        len = token.Packet.Write(outgoingBuff);

                        outgoingState = OutgoingStage.Sending;
                        e.SetBuffer(0, len);
                        if (!skt.Connected)
                            return;
                        if (!skt.SendAsync(e))
                            OutgoingCompleted(this, e);
                        break;
                    case OutgoingStage.Sending:
                        token.Packet = null;
                        if (OutgoingMessage(e, true) && token.Packet != null)
                        {
                            len = token.Packet.Write(outgoingBuff);

                            outgoingState = OutgoingStage.Sending;
                            e.SetBuffer(0, len);
                            if (!skt.Connected)
                                return;
                            if (!skt.SendAsync(e))
                                OutgoingCompleted(this, e);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }

        /// <summary>
        /// Dequeues one packet into the token and sets Ready. With ignoreSending false, a send in
        /// flight makes it return false and leaves the message queued for that send's completion;
        /// the completion itself passes true. Ready always returns false, so a prepared packet is
        /// never replaced.
        /// </summary>
        private bool OutgoingMessage(SocketAsyncEventArgs e, bool ignoreSending)
        {
            lock (sendLock)
            {
                if (outgoingState == OutgoingStage.Ready ||
                    (!ignoreSending && outgoingState == OutgoingStage.Sending))
                    return false;

                OutgoingToken token;
                if (!pendingPackets.TryDequeue(out Message packet) || (token = e.UserToken as OutgoingToken) == null)
                {
                    outgoingState = OutgoingStage.Awaiting;
                    return false;
                }
                token.Packet = packet;
                outgoingState = OutgoingStage.Ready;
                return true;
            }
        }

        /// <summary>
        /// Queues msg and starts a send at once if none is running; otherwise the chain in
        /// OutgoingCompleted sends it later. With one send in flight, messages leave in the order
        /// they were enqueued, and calls made while disconnected are dropped.
        /// </summary>
        public void OutgoingMessage(Message msg)
        {
            if (!skt.Connected)
                return;

            pendingPackets.Enqueue(msg);
            if (OutgoingMessage(outgoing, false) &&
                (outgoing.UserToken as OutgoingToken) != null &&
                (outgoing.UserToken as OutgoingToken).Packet != null)
            {
                var token = (OutgoingToken)outgoing.UserToken;
                var len = token.Packet.Write(outgoingBuff);
                outgoingState = OutgoingStage.Sending;
                // Unlike the completion path, this also points the args back at outgoingBuff, with
                // the frame's length.
                outgoing.SetBuffer(outgoingBuff, 0, len);
                if (!skt.SendAsync(outgoing))
                    OutgoingCompleted(this, outgoing);
            }
        }

        public void OutgoingMessage(IEnumerable<Message> msgs)
        {
            if (!skt.Connected)
                return;

            foreach (var msg in msgs)
                OutgoingMessage(msg);
        }

        /// <summary>
        /// Connects synchronously to CameraScript.IP, or to a fixed fallback host, on port 2060. A
        /// failure is logged and opens a dialog leading to the title screen, but the object is
        /// still built, and later sends return early on skt.Connected.
        /// </summary>
        internal NetworkHandler(GameManager manager)
        {
            skt = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                skt.Connect(CameraScript.IP ?? "203.0.113.10", 2060);
            }
            catch (Exception e)
            {
                QuickDialog.GetInstance.Open("Uh oh...", "Could not connect to Reign of Gilgor servers.", "Return", () =>
                {
                    InterSceneData.GoToTitleScreen();
                });
                Debug.LogError(e);
            }
            this.manager = manager;
        }

        /// <summary>
        /// Wires both args objects and starts reading the first 5-byte header. The send side also
        /// goes through the outgoing args, so messages sent before this call use it before its
        /// handler and token are set.
        /// </summary>
        internal void BeginHandling()
        {
            skt.NoDelay = true;
            skt.UseOnlyOverlappedIO = true;
            //outgoing
            outgoing.Completed += OutgoingCompleted;
            outgoing.UserToken = new OutgoingToken();
            outgoing.SetBuffer(outgoingBuff, 0, BUFFER_SIZE);
            //incoming
            incoming.Completed += IncomingCompleted;
            incoming.UserToken = new IncomingToken();
            incoming.SetBuffer(incomingBuff, 0, BUFFER_SIZE);

            incomingState = IncomingState.ReceivingHdr;
            incoming.SetBuffer(0, HEADER_SIZE);
            if (!skt.ReceiveAsync(incoming))
                IncomingCompleted(this, incoming);
        }

        /// <summary>
        /// Errors from either completion handler end here and are only logged; the loop that hit
        /// them is not rearmed.
        /// </summary>
        internal void OnError(Exception ex) => Debug.LogError(String.Format("Socket error detected: {0}", ex));

        internal void SendMessage(Message msg) => OutgoingMessage(msg);

        public void Dispose()
        {
            outgoing.Completed -= OutgoingCompleted;
            outgoing.Dispose();

            incoming.Completed -= IncomingCompleted;
            incoming.Dispose();

            skt.Dispose();
        }

        /// <summary>
        /// Receive completion, driven by incomingState: read the header, read the body until
        /// complete, queue the message, then rearm for the next header.
        /// </summary>
        private void IncomingCompleted(object sender, SocketAsyncEventArgs e)
        {
            IncomingToken token;
            try
            {
                // The receive our own Dispose cancels is no lost connection.
                if (e.SocketError == SocketError.OperationAborted)
                    return;
                if (!skt.Connected || (token = e.UserToken as IncomingToken) == null)
                {
                    CameraScript.GetInstance.GoToTitleScreen = true;
                    return;
                }
                if (e.SocketError != SocketError.Success)
                    throw new SocketException((int)e.SocketError);
                switch (incomingState)
                {
                    case IncomingState.ReceivingHdr:
                        // A header split over segments is read on into the rest of its 5 bytes; an
                        // empty read (the peer closed) ends the loop.
                        if (e.Offset + e.BytesTransferred < HEADER_SIZE)
                        {
                            if (e.BytesTransferred == 0)
                                return;
                            // Example: 3 of 5 bytes arrive at offset 0, so the next receive
                            // targets offset 3 for 2 bytes; when that completes, 3 + 2 reaches 5
                            // and the header is parsed.
                            e.SetBuffer(e.Offset + e.BytesTransferred, HEADER_SIZE - e.Offset - e.BytesTransferred);
                            if (!skt.ReceiveAsync(e))
                                IncomingCompleted(this, e);
                            return;
                        }
                        // Bytes 0 to 3 are taken as network (big-endian) order and converted to
                        // host order.
                        var len = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(e.Buffer, 0));
                        if (len < 0 || len > BUFFER_SIZE)
                            throw new InvalidDataException(String.Format("Invalid packet length: {0}", len));
                        token.Length = len;
                        try
                        {
                            // Byte 4 is the message id. The registered prototype creates a fresh
                            // instance to fill; an unknown id is logged and its body skipped.
                            token.Packet = Message.Packets[(Message.MessageID)e.Buffer[4]].CreateInstance();
                        }
                        catch { Debug.LogError(String.Format("Packet ID not found: {0}", e.Buffer[4])); token.Packet = null; }
                        incomingState = IncomingState.ReceivingBody;
                        e.SetBuffer(0, len);
                        if (!skt.ReceiveAsync(e))
                            IncomingCompleted(this, e);
                        break;
                    case IncomingState.ReceivingBody:
                        // Each receive appends its bytes to currHold through a new array. Example:
                        // a 100-byte body arriving as 60 then 40 bytes gives currHold 60, a
                        // request for the other 40, then 100, which completes it.
                        var temp = new byte[currHold.Length + e.BytesTransferred];
                        Array.Copy(currHold, temp, currHold.Length);
                        Array.Copy(e.Buffer, 0, temp, currHold.Length, e.BytesTransferred);
                        currHold = temp;
                        if (currHold.Length < token.Length)
                        {
                            e.SetBuffer(0, token.Length - currHold.Length);
                            if (!skt.ReceiveAsync(e))
                                IncomingCompleted(this, e);
                            return;
                        }
                        // For an unknown id the token holds null, so the body is consumed and
                        // dropped without being read or queued.
                        var packet = token.Packet;
                        packet?.Read(currHold);
                        incomingState = IncomingState.Processing;

                        // If the socket closed during the body, the message is not queued and no
                        // new header receive is started.
                        if (skt.Connected)
                        {
                            if (packet != null)
                                pendings.Enqueue(packet);
                            incomingState = IncomingState.ReceivingHdr;
                            currHold = new byte[0];
                            e.SetBuffer(0, HEADER_SIZE);
                            if (!skt.ReceiveAsync(e))
                                IncomingCompleted(this, e);
                        }
                        break;
                    default:
                        throw new InvalidOperationException(e.LastOperation.ToString());
                }
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }
        /// <summary>
        /// Drains every queued message and runs its handler on the calling thread; ids with no
        /// handler are logged and skipped. Because the queue is static, messages from any instance
        /// are handled here with this instance's manager.
        /// </summary>
        internal void ProcessMessages()
        {
            while (pendings.TryDequeue(out Message pendingMessage))
            {
                if (MessageHandler.Handlers.TryGetValue(pendingMessage.ID, out IMessage handler))
                    handler.Handle(pendingMessage, manager);
                else
                    Debug.LogError($"Unhandled packet '{pendingMessage.ID}'.");
            }
        }

        private class IncomingToken
        {
            public int Length { get; set; }
            public Message Packet { get; set; }
        }

        private class OutgoingToken
        {
            public Message Packet;
        }

        private enum OutgoingStage
        {
            Awaiting,
            Ready,
            Sending
        }

        private enum IncomingState
        {
            Awaiting,
            ReceivingHdr,
            ReceivingBody,
            Processing
        }
    }
}
