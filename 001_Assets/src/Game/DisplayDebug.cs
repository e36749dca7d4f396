/*
 * DisplayPanel activates this GameObject only when Cheats.cheat is set, and nothing here
 * deactivates it.
 */
using UnityEngine;

public class DisplayDebug : MonoBehaviour 
{
    public void Start()
    {
    }

    public void DisplayPanel()
    {
        if(Cheats.cheat)
            this.gameObject.SetActive(true);    
    }
}
