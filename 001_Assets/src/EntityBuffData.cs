/*
 * Plain record of a buff's type, its strength and the Buff component that owns it.
 */
using UnityEngine;

public class EntityBuffData {
    
	public BuffType buffType;
	public float buffPower;
	public Buff linkedBuff;
}
