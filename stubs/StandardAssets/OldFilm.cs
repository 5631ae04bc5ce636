// A stand-in for OldFilm_Add, an asset-store old-film camera effect: it keeps its settings; nothing is rendered.
using UnityEngine;

public class OldFilm_Add : MonoBehaviour
{
    public Color tintColor = Color.white;
    public float randomSmoothSpeed, RandomValue, RandomTime, NoiseValue, ScratchValue, SepiaValue, OuterVignetting, InnerVignetting, OriginalValue;
}
