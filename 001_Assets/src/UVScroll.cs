/*
 * Scrolls one material's named texture offset on this object's renderer each frame at a fixed
 * rate. Once either axis passes the clamp, the offset wraps back to the material's starting main
 * offset. SwapMaterial replaces that material and keeps the current offset.
 */
using UnityEngine;
 
public class UVScroll : MonoBehaviour {
    public string textureName = "MaskTexture"; //this may vary depending on your shader
    public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
    public int materialIndex = 0;
    public float scrollClamp = 3.0f;
     
     
    Vector2 uvOffset = Vector2.zero;
    float x;
    float y;
    Renderer rend;
    Material mat;
     
    void Awake() {
        rend = GetComponent<Renderer>();
        mat = rend.materials[materialIndex];
        x = mat.mainTextureOffset.x;
        y = mat.mainTextureOffset.y;
    }
     
    void LateUpdate() {
        // Example: with rate (1,0) and clamp 3, the offset resets once x exceeds 3, which is about
        // every three seconds.
        if (Mathf.Abs(uvOffset.x) > scrollClamp || Mathf.Abs(uvOffset.y) > scrollClamp) {
            uvOffset.x = x;
            uvOffset.y = y;
        }
         
        uvOffset += (uvAnimationRate * Time.deltaTime);
        if (rend.enabled) {
            mat.SetTextureOffset(textureName, uvOffset);
        }
    }
 
    public void SwapMaterial(Material mat) {
        Material[] mats = rend.materials;
        mats[materialIndex] = mat;
        rend.materials = mats;
        this.mat = rend.materials[materialIndex];
        this.mat.SetTextureOffset(textureName, uvOffset);
    }
}
