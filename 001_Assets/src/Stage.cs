/*
 * Empty MonoBehaviour named Stage, with no fields or methods.
 */
using UnityEngine;

class Stage : MonoBehaviour
{
}
