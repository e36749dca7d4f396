/*
 * Targeting icon driven by broadcast commands: Initialize tints it with the player's colour and
 * registers a handler for SaviorTargetLocation, which OnDestroy removes again. When a command for
 * this player arrives, the object jumps to the commanded location, and Flashing scales and spins
 * the icon over the given time before hiding it.
 */
using UnityEngine;
using System.Collections;

public class SaviorTargetReticle_Original : MonoBehaviour
{
    public GameObject iconObject;
    private Transform _iconTransform;
    private Transform _myTransform;

    private int playerId;
    public float startingScale;
    public float endingSacle;
    public float rotateSpeed;

    private void Awake()
    {
        _myTransform = transform;
        _iconTransform = iconObject.transform;
        iconObject.SetActive(false);
    }

    public void Initialize(int player)
    {
        this.playerId = player;
        Color itemColor = BattleManager.Instance.GetPlayerColor(playerId);
        Material mat = iconObject.GetComponent<Renderer>().material;
        mat.SetColor("_TintTex", itemColor);

        CommandController.Instance.RegisterAction(CommandId.SaviorTargetLocation, SaviorTargetLocation);
    }

    private void OnDestroy()
    {
        if(CommandController.Exists)
        {
            CommandController.Instance.UnregisterAction(CommandId.SaviorTargetLocation, SaviorTargetLocation);
        }
    }

    void SaviorTargetLocation(Command value)
    {
        UserCommand uc = value as UserCommand;
        // Commands from other players are ignored; the cast to CommandSaviorTargetLocation then
        // filters out other command types.
        if (uc.PlayerId != playerId) return;

        CommandSaviorTargetLocation action = value as CommandSaviorTargetLocation;
        if (action == null) return;
        
        _myTransform.position = action.location;
        _iconTransform.localScale = new Vector3(startingScale, startingScale, startingScale);
        iconObject.SetActive(true);

        StartCoroutine(Flashing(action.time));
    }

    IEnumerator Flashing(float time)
    {
        float counter = 0f;

        while (counter < time)
        {
            // Update counter
            counter += Time.deltaTime;
            // Example: time 2 and counter 1 give fraction 0.5, halfway between startingScale and
            // endingSacle; Mathf.Lerp clamps the overshoot on the last frame.
            float fraction = counter / time;

            // Lerp the sacle
            float scale = Mathf.Lerp(startingScale, endingSacle, fraction);
            _iconTransform.localScale = new Vector3(scale, scale, scale);

            // Rotatre
            Vector3 angles = _iconTransform.eulerAngles;
            // rotateSpeed is in degrees per second around the vertical axis, made frame-rate
            // independent by Time.deltaTime.
            angles.y += rotateSpeed * Time.deltaTime;
            _iconTransform.eulerAngles = angles;

            yield return null;
        }

        this.Finish();
    }

    void Finish()
    {
        iconObject.SetActive(false);
    }
}
