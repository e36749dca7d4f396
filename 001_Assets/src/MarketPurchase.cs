/*
 * Holds a purchase payload string with a dictionary of extra string fields, both kept exactly as
 * passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MarketPurchase
{

	public string Payload;
	public Dictionary<string,string> Extra;

	public MarketPurchase (string payload, Dictionary<string, string> extra)
	{
		
		Payload = payload;
		Extra = extra;

	}
}
