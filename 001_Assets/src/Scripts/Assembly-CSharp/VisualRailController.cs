/*
 * Swaps a rail renderer's material between a highlight material and per-race materials. Selecting
 * and highlighting both apply the highlight, while unselecting applies the neutral material.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public struct RaceMaterials {
    public Material elf;
    public Material human;
    public Material rock;
    public Material neutral;
    /// <summary>
    /// Any race value other than the four handled throws ArgumentOutOfRangeException.
    /// </summary>
    public Material GetMaterial(RaceType type) {
        switch (type) {
            case RaceType.Elf:
                return elf;
            case RaceType.Human:
                return human;
            case RaceType.Rock:
                return rock;
            case RaceType.None:
                return neutral;
        }
        throw new System.ArgumentOutOfRangeException(Res.LoadStr(61575));
    }
}

public class VisualRailController : MonoBehaviour {
    public Material highlightMaterial;
    public RaceMaterials raceMaterials;
    private Renderer rend;

    protected virtual void Awake() {
        rend = GetComponent<Renderer>();
    }

    public void SelectRail() {
        SetColor(highlightMaterial);
    }

    public void HighLightRail() {
        SetColor(highlightMaterial);
    }

    public void UnselectRail() {
        UpdateColor();
    }

    internal void SetElfColor() {
        Material matToSet = raceMaterials.GetMaterial(RaceType.Elf);
        SetColor(matToSet);
    }

    internal void SetRockColor() {
        Material matToSet = raceMaterials.GetMaterial(RaceType.Rock);
        SetColor(matToSet);
    }

    /// <summary>
    /// The race is fixed to None, so this always applies the neutral material.
    /// </summary>
    public void UpdateColor() {
        RaceType race = RaceType.None;
        Material matToSet = raceMaterials.GetMaterial(race);
        SetColor(matToSet);
    }

    /// <summary>
    /// Does nothing when Awake found no Renderer. Assigning sharedMaterial uses the material asset
    /// directly rather than a per-renderer copy.
    /// </summary>
    private void SetColor(Material mat) {
        if (rend != null) {
            rend.sharedMaterial = mat;
        }
    }
}
