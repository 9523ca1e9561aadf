/*
 * Parses text-encoded movie clips into a static cache and keeps loaded sprites grouped by name
 * prefix, all shared through static dictionaries. InitAnimations or InitAnimation first checks the
 * list of loaded names, then InitAnimationFromString splits the text into sequences, frames and
 * parts and stores the result under the clip name, which getMovieClips exposes to the controllers.
 * InitSpritesArray fills the sprite groups that FindInSprites reads. ClearAnimations empties the
 * clip cache and the loaded-name list but leaves the sprite groups in place.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;


public class AnimationsStorage {


    /// <summary>
    /// Prefixes tested by CheckIfFastSprite; their order does not matter, since any match returns
    /// true.
    /// </summary>
    static string[] listOfFastSprites = new string[] {
        "BossLevelMeteorit_",
        "monster4_",
        "monster13_", "monster15_", "monster18_",

        "Blood2_", "bossTykva", "bossBrain", "bossGoblin", "bossCherep", "bossVamp", "bossDrakon",

        "barrelFire_",

        "pieceGlass", "pieceBone", "pieceBrick", "pieceBurnt", "collectedBombCloud", "pressFx", "Blood_", "mechanizmBulk",
        "cannonBall",
        "bossBlood_",

        "lightning",
        "explode",

        "bossesCloud_",

        "bossDragonPiece",

        "pieceMonster",
        "kolyaBlood_",

        "pieceOilBarrel",

        "Blood3_",
        "brick1piece",

    };


    private static Dictionary<string, Dictionary<string, Sprite>> groupedSprites = new Dictionary<string, Dictionary<string, Sprite>>();
    private static Dictionary<string, MovieClipData> _movieClips = new Dictionary<string, MovieClipData>();

    /// <summary>
    /// One-entry cache of the last group looked up, so repeated lookups in the same group skip the
    /// outer dictionary. Both lookups throw KeyNotFoundException for an unknown group or sprite
    /// name.
    /// </summary>
    private static string lastGroupName;
    private static Dictionary<string, Sprite> lastGroup;
    public static Sprite FindInSprites(string __name, string nameGroup) {
        if (lastGroupName == nameGroup) {
            return lastGroup[__name];
        } else {
            lastGroupName = nameGroup;
            lastGroup = groupedSprites[nameGroup];
            return lastGroup[__name];
        }
    }

    public static Dictionary<string, MovieClipData> getMovieClips() {
        return _movieClips;
    }
    /// <summary>
    /// The group is the text before the first underscore, so "monster4_12" gives "monster4". A name
    /// with no underscore makes IndexOf return -1, and Substring then throws.
    /// </summary>
    public static string GetNameGroupSprite(string n) {
        int index = n.IndexOf('_');
        return n.Substring(0, index);
    }

    /// <summary>
    /// Loads resource sheets with the suffixes -0 to -9 in order and stops at the first index that
    /// yields no sprites. With -0 and -1 present and -2 absent, -3 is never tried. A later sprite
    /// with the same name replaces the earlier one in its group.
    /// </summary>
    public static void InitSpritesArray(string __nameAsset) {
        for (int i = 0; i < 10; i++) {
            Sprite[] __sprites = Resources.LoadAll<Sprite>(__nameAsset + "-" + i);
            if (__sprites != null && __sprites.Length > 0) {
                foreach (var sprite in __sprites) {
                    string nameGroup = GetNameGroupSprite(sprite.name);
                    if (groupedSprites.ContainsKey(nameGroup)) {
                        groupedSprites[nameGroup][sprite.name] = sprite;
                    } else {
                        Dictionary<string, Sprite> _newGroup = new Dictionary<string, Sprite>();
                        _newGroup[sprite.name] = sprite;
                        groupedSprites.Add(nameGroup, _newGroup);

                    }
                }
            } else {
                break;
            }
        }
    }

    /// <summary>
    /// A prefix test, so "monster13_7" matches "monster13_".
    /// </summary>
    public static bool CheckIfFastSprite(string pName) {
        foreach (string prefix in listOfFastSprites) {
            if (pName.StartsWith(prefix)) {
                return true;
            }
        }
        return false;
    }

    public static void ClearSprites() {
    }

    /// <summary>
    /// Names of clips already parsed. Both entry points check it, so a clip is not parsed twice
    /// through them.
    /// </summary>
    private static List<string> _loadedAnimations = new List<string>();


    /// <summary>
    /// The clip is keyed by the text asset's own name.
    /// </summary>
    public static void InitAnimation(TextAsset textAsset) {

        if (_loadedAnimations.Contains(textAsset.name)) {
            return;
        }

        InitAnimationFromString(textAsset.text, textAsset.name);
    }

    public static void InitAnimations(string __nameAsset) {
        if (_loadedAnimations.Contains(__nameAsset)) {
            return;
        }

        // The resource is looked up under the movieClips folder. Once parsing has turned the text
        // into objects, the text asset is unloaded and a collection is forced.
        TextAsset textAsset = Resources.Load<TextAsset>("movieClips/" + __nameAsset);

        InitAnimationFromString(textAsset.text, __nameAsset);

        Resources.UnloadAsset(textAsset);
        System.GC.Collect();
    }



    /// <summary>
    /// Sequences are split on '@', and empty pieces are skipped. Each sequence's fields are split
    /// on '*' into name, frame count and then one field per frame. Each frame's fields are split on
    /// '#' into part count and then one field per part, and each part's fields are split on '$'.
    /// The arrays are sized from the stored counts, so a frame or part beyond its count throws.
    /// Dictionary.Add throws on a repeated sequence name or on a clip name already in the cache.
    /// </summary>
    public static void InitAnimationFromString(string animationString, string nameMovieClip) {

        _loadedAnimations.Add(nameMovieClip);


        MovieClipData _tempMovieClip = new MovieClipData();

        _tempMovieClip._sequences = new Dictionary<string, SequenceData>();

        string[] _sequenceTexts = animationString.Split('@');

        foreach (string oneSequence in _sequenceTexts) {
            if (oneSequence == string.Empty) {
                continue;
            }
            string[] _sequenceFields = oneSequence.Split('*');
            SequenceData _tempSequence = new SequenceData();
            _tempSequence._frames = new FrameData[Convert.ToInt32(_sequenceFields[1])];
            int frameCount = 0;
            int __skippedHeaderFields = 0;


            foreach (string oneFrame in _sequenceFields) {
                // Fields 0 and 1 are the sequence name and the frame count, which were read above.
                if (__skippedHeaderFields == 0 || __skippedHeaderFields == 1) {
                    __skippedHeaderFields++;
                    continue;
                }
                string[] _frameFields = oneFrame.Split('#');
                FrameData _tempFrame = new FrameData();
                _tempFrame._parts = new PartData[Convert.ToInt32(_frameFields[0])];
                short partCount = 0;
                int skippedCountField = 0;
                foreach (string onePart in _frameFields) {
                    if (skippedCountField == 0) {
                        skippedCountField++;
                        continue;
                    }
                    PartData _tempPart = new PartData();
                    string[] _partFields = onePart.Split('$');



                    // Field 0 is the child's number, which the controller matches against the
                    // number parsed from each child's name.
                    _tempPart._name = Convert.ToInt16(_partFields[0]);

                    // A part with more fields carries a full transform in the order x, y,
                    // rotation, alpha, scaleX, scaleY. For example, "3$1.5$-2$90$1$1$1" gives
                    // child 3 at (1.5, -2) with rotation 90, full alpha and unit scale. A part
                    // with only a name sets _s, and the controller then keeps that child's last
                    // transform and only shows it and sets its order.
                    if (_partFields.Length > 2) {
                        _tempPart._s = false;
                        // The data is written with dot decimals, so it is read in the invariant
                        // culture whatever the device's locale.
                        _tempPart._x = (float)Convert.ToDouble(_partFields[1], CultureInfo.InvariantCulture);
                        _tempPart._y = (float)Convert.ToDouble(_partFields[2], CultureInfo.InvariantCulture);

                        _tempPart._scaleX = (float)Convert.ToDouble(_partFields[5], CultureInfo.InvariantCulture);
                        _tempPart._scaleY = (float)Convert.ToDouble(_partFields[6], CultureInfo.InvariantCulture);

                        _tempPart._alpha = (float)Convert.ToDouble(_partFields[4], CultureInfo.InvariantCulture);
                        _tempPart._rotation = Convert.ToInt16(_partFields[3]);
                    } else {
                        _tempPart._s = true;
                    }
                    // The order is the part's position in the frame, so once the controller adds
                    // its base order, later parts draw above earlier ones.
                    _tempPart._order = partCount;


                    _tempFrame._parts[partCount] = _tempPart;

                    partCount++;
                }
                _tempSequence._frames[frameCount] = _tempFrame;
                frameCount++;
            }
            _tempMovieClip._sequences.Add(_sequenceFields[0], _tempSequence);
        }
        _movieClips.Add(nameMovieClip, _tempMovieClip);
    }

    /// <summary>
    /// The grouped sprites are not cleared here.
    /// </summary>
    public static void ClearAnimations() {
        _movieClips.Clear();
        if (_loadedAnimations != null) {
            _loadedAnimations.Clear();
        }
        Resources.UnloadUnusedAssets();
    }



}
