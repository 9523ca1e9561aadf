using UnityEngine;
using UnityEngine.UI;
using System;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class MovieClipProp : MonoBehaviour
{
    public SortingLayersMovieClip sortingLayerMovieClip;

    public UnityEngine.Object spritesAtlas;
    public UnityEngine.Object animationsFil;
}
