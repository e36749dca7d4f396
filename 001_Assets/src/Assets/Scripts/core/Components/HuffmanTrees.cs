/*
 * Pairs the literal/length decoding tree with the distance tree for one block.
 */
using UnityEngine;

internal sealed class HuffmanTrees
{
    internal HuffmanNode literals;
    internal HuffmanNode distances;
}
