/*
 * Binary decoding-tree node: inner nodes branch on one bit, and leaves hold a symbol.
 */
using UnityEngine;

internal sealed class HuffmanNode
{
    internal bool isLeaf;
    internal ushort symbol;
    internal HuffmanNode zero;
    internal HuffmanNode one;
}
