/*
 * A MonoBehaviour with no members; it adds no behaviour.
 */
using UnityEngine;

class TransparentBattleMessage : MonoBehaviour
{
}
