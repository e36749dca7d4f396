/*
 * Gathers every State on this object and its children, inactive ones included, when Start runs,
 * then finds one by exact name, so lookups need Start to have run first.
 */
using UnityEngine;

public class StateMachine : MonoBehaviour
{
    public string defaultStateName;
    internal State[] states;

    public string StateMachineName
    {
        get { return name; }
    }
    void Start()
    {
        states = GetComponentsInChildren<State>(true);
        if (states == null)
        {
            Debug.LogWarning("--State machine: " + name);
            return;
        }
    }
    State GetStateInstance(string stateName)
    {
        if (string.IsNullOrEmpty(stateName))
        {
            return null;
        }

        // First match wins; Equals here is ordinal and case-sensitive, so "Menu" never matches
        // "menu".
        for (int i = 0; i < states.Length; i++)
        {
            State s = states[i];
            if (s.StateName.Equals(stateName))
            {
                return s;
            }
        }
        return null;
    }

    [System.Diagnostics.Conditional("VERBOSE_LOGGING")]
    void Log(object message)
    {
        Debug.Log(message);
    }
}
