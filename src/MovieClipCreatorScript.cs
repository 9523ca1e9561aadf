/*
 * Builds and rebuilds sprite-based movie clip objects in the scene from a sprite atlas and an
 * animations file, both referenced by the MovieClipProp on the same object. Each building method
 * calls InitCreator first, which loads the atlas sprites into __sprites and primes
 * AnimationsStorage; the animated builders then look their clip up by GameObject name. Animated
 * clips get a child named like their root with an AnimationMovieClipController. Static clips get a
 * child SpriteRenderer showing the sprite named after the root plus "_staticMovieClip". RecreateMC
 * picks the rebuild path from the marker component present, and both rebuilds end by applying the
 * chosen sorting layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MovieClipCreatorScript : MonoBehaviour
{
    /// <summary>
    /// Holds the atlas sprites loaded by InitCreator; it is null until InitCreator has run, and
    /// FindInSprites and CreateAllStatic both read it.
    /// </summary>
    Sprite[] __sprites;

    [HideInInspector]
    public bool isSprite;
    [HideInInspector]
    public bool isMovieClip;

    /// <summary>
    /// Logs an error for every active Rigidbody2D whose GameObject has no BaseActor; nothing in the
    /// scene is changed.
    /// </summary>
    public void StoreKinematicOption()
    {
        var bodies = FindObjectsOfType<Rigidbody2D>();
        foreach(var i in bodies){
            var tempActor = i.gameObject.GetComponent<BaseActor>();
            if(i && tempActor){
                continue;
            }else{
                Debug.LogError("No BaseActor but Rigidbody2D present: " + i.name);    
            }
        }
    }

    /// <summary>
    /// The clip is looked up under this GameObject's exact name, so a name with no entry throws
    /// KeyNotFoundException, as does a clip lacking a "parts" or "first" sequence; an empty frame
    /// array throws on index 0.
    /// </summary>
    public void RecreateSelectedMovieClip(){
        InitCreator();

        Dictionary<string, MovieClipData> animationsStorage = AnimationsStorage.getMovieClips();
        MovieClipData movie_clip = animationsStorage[this.gameObject.name];

        // Transform.Find matches direct children by name, so the old same-named child is removed
        // before the new one is added; otherwise SetNewSortingLayer would stop at the old child.
        var temp = transform.Find(this.gameObject.name);
        if(temp){
            DestroyImmediate(temp.gameObject);
        }        

        GameObject goMovieClip = new GameObject();
        goMovieClip.name = this.gameObject.name;
            
        AddAndArrangeParts(movie_clip._sequences["parts"]._frames[0]._parts, goMovieClip);
        AddAndArrangeParts(movie_clip._sequences["first"]._frames[0]._parts, goMovieClip);

        // The child is parented only after the parts call and is placed at the local origin so it
        // sits exactly on this object.
        goMovieClip.transform.parent = this.transform;
        goMovieClip.transform.localPosition = Vector3.zero;

        if (goMovieClip.GetComponent<AnimationMovieClipController>() == null) {
            goMovieClip.AddComponent<AnimationMovieClipController>();
        }

        if (transform.GetComponent<MovieClipCreatorScript>() == null) {
            transform.gameObject.AddComponent<MovieClipCreatorScript>();
        }

        if (transform.GetComponent<MovieClipProp>() == null) {
            transform.gameObject.AddComponent<MovieClipProp>();
        }
        // SetNewSortingLayer finds the child by name containment, which the new child always
        // satisfies because its name equals this object's name.
        SetNewSortingLayer();   
    }

    /// <summary>
    /// Reassigns sprites without rebuilding, using only the first child whose name appears in this
    /// object's name. A child with its own SpriteRenderer gets the first atlas sprite whose name
    /// contains the child's name. Otherwise each grandchild gets the sprite named parent_child or
    /// parent_child_bloodPart; for example, "Arm" under "Body" matches "Body_Arm". The inner loop
    /// has no break, so the last match in atlas order wins.
    /// </summary>
    public void ReattachSprites(){
        
        Debug.Log("Reattach sprites");

        Sprite[] spritesCollection = Resources.LoadAll<Sprite>(GetComponent<MovieClipProp>().spritesAtlas.name);

        for(int j = 0; j < transform.childCount; j++){
            var tParent = transform.GetChild(j);

            if(this.gameObject.name.Contains(tParent.name)){
                var tempSR = tParent.GetComponent<SpriteRenderer>();
                if(tempSR){
                    foreach(var i in spritesCollection){
                        if(i.name.Contains(tParent.name)){
                            tempSR.sprite = i;
                            break;
                        }
                    } 
                }else{
                    for(int i = 0; i < tParent.childCount; i++){
                        var t = tParent.GetChild(i);
                        string tNameWithPath = tParent.name + "_" + t.name;
                        var ttempSR = t.GetComponent<SpriteRenderer>();
                        foreach(var k in spritesCollection){
                            if(k.name == tNameWithPath || k.name == tNameWithPath + "_bloodPart"){
                                ttempSR.sprite = k; 
                            }  
                        }
                    }   
                }
                break;
            }

                   
        }
    }

    /// <summary>
    /// Creates one new object at scene root for each clip in AnimationsStorage, each with a
    /// same-named animated child plus its own MovieClipProp and creator, so each can later be
    /// rebuilt through RecreateMC.
    /// </summary>
    public void CreateAllAnimations(){
        InitCreator();

        Dictionary<string, MovieClipData> animationsStorage = AnimationsStorage.getMovieClips();

        foreach(var animation in AnimationsStorage.getMovieClips().Keys){

            GameObject goRootMC = new GameObject();
            goRootMC.name = animation;

            MovieClipData movie_clip = animationsStorage[animation];

            GameObject goMovieClip = new GameObject();
            goMovieClip.name = animation;
            
            AddAndArrangeParts(movie_clip._sequences["parts"]._frames[0]._parts, goMovieClip);
            AddAndArrangeParts(movie_clip._sequences["first"]._frames[0]._parts, goMovieClip);

            goMovieClip.transform.parent = goRootMC.transform;
            goMovieClip.transform.localPosition = Vector3.zero;

            goMovieClip.AddComponent<AnimationMovieClipController>();

            goRootMC.AddComponent<MovieClipProp>();
            MovieClipCreatorScript movieClipCreator = goRootMC.AddComponent<MovieClipCreatorScript>();

            // Copies this object's atlas and animations file references, which the new creator's
            // InitCreator reads; the sorting layer keeps its default.
            movieClipCreator.GetComponent<MovieClipProp>().spritesAtlas = this.GetComponent<MovieClipProp>().spritesAtlas;
            movieClipCreator.GetComponent<MovieClipProp>().animationsFil = this.GetComponent<MovieClipProp>().animationsFil;  
        }    
    }

    /// <summary>
    /// Creates one static clip object for each atlas sprite whose name ends in "_staticMovieClip",
    /// named by the text before it; for example, "Crate_staticMovieClip" gives "Crate".
    /// </summary>
    public void CreateAllStatic(){
        InitCreator();
        foreach(var i in __sprites){
            string t = i.name;
            if(t.EndsWith("_staticMovieClip")){
                // IndexOf finds the first occurrence, so "A_staticMovieClip_staticMovieClip" is
                // cut to "A".
                int idx = t.IndexOf("_staticMovieClip");
                string tempStr = t.Substring(0, idx);

                GameObject goStaticMC = new GameObject();
                goStaticMC.name = tempStr;

                goStaticMC.AddComponent<MovieClipProp>();
                MovieClipCreatorScript movieClipCreator = goStaticMC.AddComponent<MovieClipCreatorScript>();

                movieClipCreator.GetComponent<MovieClipProp>().spritesAtlas = this.GetComponent<MovieClipProp>().spritesAtlas;
                movieClipCreator.GetComponent<MovieClipProp>().animationsFil = this.GetComponent<MovieClipProp>().animationsFil;

                GameObject goStaticSprite = new GameObject();
                goStaticSprite.name = tempStr;
                goStaticSprite.transform.parent = goStaticMC.transform;
                goStaticSprite.transform.localPosition = Vector3.zero;
                
                SpriteRenderer sr = goStaticSprite.AddComponent<SpriteRenderer>();
                sr.sprite = FindInSprites(t);

                // Adding StaticMovieClip makes RecreateMC take the static path for this object
                // later.
                goStaticMC.AddComponent<StaticMovieClip>();
            }
        }
    }

    /// <summary>
    /// StaticMovieClip is checked first, so an object with both markers is rebuilt as static, and
    /// an object with neither is left unchanged.
    /// </summary>
    public void RecreateMC(){
        if(GetComponent<StaticMovieClip>()){
            RecreateStaticSprite();
        }else if(GetComponent<MovieClipBase>()){
            RecreateSelectedMovieClip();
        }
    }

    /// <summary>
    /// Uses the same replace-the-child pattern as the animated rebuild, but creates a single
    /// SpriteRenderer looked up by exact name; with no match it gets null and shows nothing.
    /// </summary>
    public void RecreateStaticSprite(){
        InitCreator();

        // MovieClipProp must already be present here, since both InitCreator and this read use it.
        SortingLayersMovieClip layer = GetComponent<MovieClipProp>().sortingLayerMovieClip;

        var temp = transform.Find(this.gameObject.name);
        if(temp){
            DestroyImmediate(temp.gameObject);
        }    

        GameObject goMovieClip = new GameObject();
        goMovieClip.name = this.gameObject.name;
        goMovieClip.transform.parent = this.gameObject.transform;
        goMovieClip.transform.localPosition = Vector3.zero;

        SpriteRenderer sr = goMovieClip.AddComponent<SpriteRenderer>();
        sr.sprite = FindInSprites(this.gameObject.name + "_staticMovieClip");

        // The enum member's name is used as the sorting layer name.
        sr.sortingLayerName = layer.ToString();


        if (transform.GetComponent<MovieClipProp>() == null) {
            transform.gameObject.AddComponent<MovieClipProp>();
        }
        if (transform.GetComponent<StaticMovieClip>() == null) {
            transform.gameObject.AddComponent<StaticMovieClip>();
        }
        SetNewSortingLayer();   
    }

    /// <summary>
    /// 
    /// Vibor Sorting Layer
    /// 
    /// </summary>
    public void SetNewSortingLayer(){
        // Takes the first child whose name is contained in this object's name (for example, child
        // "Crate" under "BigCrate"). On static clips the layer goes on that child's own renderer;
        // on animated clips it goes on every direct child of it. Each affected object needs a
        // SpriteRenderer, or the assignment throws.
        SortingLayersMovieClip layer = GetComponent<MovieClipProp>().sortingLayerMovieClip;
        if(GetComponent<StaticMovieClip>()){
            foreach(Transform child in this.transform){
                if(this.gameObject.name.Contains(child.name)){
                    child.GetComponent<SpriteRenderer>().sortingLayerName = layer.ToString();
                    break;
                }
            }
        }else{
            foreach(Transform child in this.transform){
                if(this.gameObject.name.Contains(child.name)){
                    foreach(Transform childofChild in child){
                        childofChild.GetComponent<SpriteRenderer>().sortingLayerName = layer.ToString();
                    }
                    break;
                }
            }
        }             
    }

    /// <summary>
    /// Both MovieClipProp references must be set; the atlas is loaded by its bare asset name as a
    /// Resources path.
    /// </summary>
    void InitCreator(){
        AnimationsStorage.InitSpritesArray(GetComponent<MovieClipProp>().spritesAtlas.name);
        AnimationsStorage.InitAnimations(GetComponent<MovieClipProp>().animationsFil.name);
        __sprites = Resources.LoadAll<Sprite>(GetComponent<MovieClipProp>().spritesAtlas.name);
    }

    /// <summary>
    /// Disables the SpriteRenderer on each direct child of the target, and throws if a child has
    /// none.
    /// </summary>
    public void AddAndArrangeParts(PartData[] _partsData, GameObject _toWhatAdd){

        foreach(Transform child in _toWhatAdd.transform){
            child.GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// Linear search by exact name; it returns the first match, or null if nothing matches.
    /// </summary>
    Sprite FindInSprites(string __name){
        foreach(Sprite i in __sprites){
            if(i.name == __name){
                return i;
            }
        }
        return null;
    }    
}
