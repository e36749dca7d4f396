/*
 * Holds parcels until a receiver asks for a type, then hands them over one at a time. Each
 * delivered parcel gets its complete callback set, and only when the receiver calls it is the
 * parcel removed and the next match delivered. Parcels of other types stay queued.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageQueueController : SingletonMonobehavior<MessageQueueController>
{
	public delegate void MessageReceiver (Type messageType, MessageParcel message);

	private List<MessageParcel> queue = new List<MessageParcel>();
	private Type targetType;
	private MessageReceiver receiver;

	public void AddParcel(MessageParcel newParcel)
	{
		queue.Add(newParcel);
	}

	public bool Contains(Type type)
	{
		for(int i = 0; i < queue.Count; i++)
		{			
			MessageParcel mp = queue[i];
			Type msgType = mp.GetType();
			
			// Matches the exact type or any subclass; a null type matches nothing.
			if ( msgType == type || (type != null && msgType.IsSubclassOf(type)) ) 
			{
				return true;
			}
		}
		return false;
	}

	public void ReceiveMessages<ClassType>(MessageReceiver messageReceiver)
	{
		targetType = typeof(ClassType);
		// Replaces any earlier target and receiver; pending completions then continue with this
		// pair.
		receiver = messageReceiver;
		Consume();
	}

	private void Consume()
	{
		for(int i = 0; i < queue.Count; i++)
		{			
			MessageParcel mp = queue[i];
			Type msgType = mp.GetType();
			
			// Delivers only the first match in queue order; the rest wait for OnComplete.
			if (msgType == targetType || msgType.IsSubclassOf(targetType) ) 
			{
				mp.complete = OnComplete;
				receiver(msgType,mp);
				return;
			}
		}
	}

	private void OnComplete(MessageParcel mp)
	{
		queue.Remove(mp);
		Consume();
	}
}
