/*
 * Holds inspector-set sprite references for a weapon and a damage type.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Random = UnityEngine.Random;

public class MenuUnitSelect : MonoBehaviour {
    public UISprite WeaponSprite;
    public UISprite DamageTypeSprite;
}
