/*
 * Message types queued in MessageQueueController; a parcel's class decides which receiver gets it,
 * and complete lets that receiver report it is done.
 */
using UnityEngine;
using System;

public class WorldMapParcel : MessageParcel
{
}

public class WorldMapParcelGravite : WorldMapParcel
{
	public int newGravite;
}

public class WorldMapParcelGold : WorldMapParcel
{
    public int newGold;
}

public class OldUserParcel : MessageParcel
{
}

public class UnlockIncentive : WorldMapParcel
{
}
    
public class MessageParcel
{
    public Action<MessageParcel> complete;
}
