/*
 * An attribute that carries a name for a field or property, plus an empty MonoBehaviour base
 * class.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class XmlAttribute : Attribute
{
    public readonly string name;

    public XmlAttribute(string name)
    {
        this.name = name;
    }
}

public class XmlMonoBehavior : MonoBehaviour
{
}
