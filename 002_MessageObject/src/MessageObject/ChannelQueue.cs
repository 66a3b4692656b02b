/*
 * Keeps one first-in-first-out queue of keyed IpcMsg entries in a static field, so every
 * ChannelQueue instance shares it; because the class is a MarshalByRefObject, an instance can be
 * reached through .NET remoting. SendQueueMsg creates the queue on first use and appends to it,
 * and ResposeQueue removes its oldest entry.
 */
using System;
using System.Collections.Generic;

namespace MessageObject
{
    public class ChannelQueue:
        MarshalByRefObject
    {
        private static Queue<KeyValuePair<string, IpcMsg>> _qMsg = null;
        public static Queue<KeyValuePair<string, IpcMsg>> qMsg
        {
            get { return _qMsg; }
            set { _qMsg = value; }
        }
       
        /// <summary>
        /// 保存消息入队，并且返回消息的队列
        /// </summary>
        public Queue<KeyValuePair<string, IpcMsg>> SendQueueMsg(KeyValuePair<string,IpcMsg> CheckThreadMsg)
        {
            if (qMsg == null)
                //队列(先进先出)
                System.Threading.Interlocked.CompareExchange(ref _qMsg, new Queue<KeyValuePair<string, IpcMsg>>(), null);
            lock (qMsg)
            {
                qMsg.Enqueue(CheckThreadMsg);
            }

            // Callers get the shared queue object itself, which includes entries added by other
            // callers.
            return qMsg;
        }
        public void ResposeQueue()
        {
            if (qMsg != null)
            {
                lock (qMsg)
                {
                    // Dequeue throws InvalidOperationException if the queue exists but holds no
                    // entries.
                    qMsg.Dequeue();
                }
            }
        }

    }
   
}
