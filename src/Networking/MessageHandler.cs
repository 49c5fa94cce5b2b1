/*
 * Builds the table from message id to handler at startup. Every concrete IMessage type in the
 * assembly is created with its parameterless constructor and stored under the id it reports, for
 * NetworkHandler.ProcessMessages to look up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Networking
{
    class MessageHandler
    {
        internal static Dictionary<Message.MessageID, IMessage> Handlers = new Dictionary<Message.MessageID, IMessage>();

        internal static void Init()
        {
            var count = 0;
            foreach (var type in typeof(Message).Assembly.GetTypes())
            {
                if (typeof(IMessage).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                {
                    IMessage handler = (IMessage)Activator.CreateInstance(type);
                    count++;
                    // A second handler with the same id, or a second Init call, throws here.
                    Handlers.Add(handler.ID, handler);
                }
            }
            Debug.Log("Handlers: " + count);
        }
    }
}
