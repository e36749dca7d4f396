/*
 * Shows the BattleManager battle time as a zero-padded mm:ss label and rebuilds it every frame in
 * one reused StringBuilder.
 */
using UnityEngine;
using System.Text;

public class BattleClock : MonoBehaviour 
{
    const int MinutesPlusTimeStringLength = 5; // two minutes + colon + two seconds
    public UILabel display;
    StringBuilder output;

  
    void Awake () 
    {
        output = new StringBuilder(MinutesPlusTimeStringLength);
    
    }

    private void Update() {
        UpdateClock();
    }

    void UpdateClock() {
        float totalTime = SingletonMonobehavior<BattleManager>.Instance.CurrentBattleTime;
        int minutes = Mathf.FloorToInt(totalTime / 60F);
        // 125.7 seconds gives 2 minutes and 5 seconds, shown as 02:05.
        int seconds = Mathf.FloorToInt(totalTime - minutes * 60);

        // Clearing the length reuses the buffer instead of allocating a new one; 100 or more
        // minutes makes the text longer than five characters.
        output.Length = 0;
        if(minutes < 10) {
            output.Append('0');
        }
        output.Append(minutes);
        output.Append(':');
        if(seconds < 10) {
            output.Append('0');
        }
        output.Append(seconds);

        display.text = output.ToString();
    }
}
