/*
 * Checks level 1-7's decor. Over 14 seconds meteors spawn, rain falls, the bat moves, the saw
 * turns and five looped sounds play, and once the level is won all of it stops or is cleared. A
 * second test calls the level's fire helper in the menu to show that the fire stays out without an
 * error.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DecorTests : GameTest
{
    /// <summary>
    /// These are the paths of the objects whose AudioSource must play during the level and be
    /// silent after the win.
    /// </summary>
    private static readonly string[] Sounds = { "LevelController/ambient", "LevelController/fire", "meteors", "sawMount/saw", "torch" };

    private static AudioSource Audio(string name) { return GameObject.Find(name).GetComponent<AudioSource>(); }

    [Fact]
    public void TheDecorOfLevelSevenRunsAndStopsWhenTheLevelIsPassed()
    {
        List<string> meteors = new List<string>();
        StartLevel(1, 7);
        Wait(1);
        Vector3 batAt = GameObject.Find("bat").transform.position;
        // Meteors come and go, so one is looked for each second, and any sighting within 14
        // seconds is enough.
        for (int i = 0; i < 14; i++)
        {
            Wait(1);
            if (GameObject.Find("meteor(Clone)") != null) meteors.Add("meteor");
        }
        LevelController lc = LevelController.levelController;
        Assert.NotEmpty(meteors);
        Assert.NotNull(GameObject.Find("rain"));
        Assert.NotEqual(batAt, GameObject.Find("bat").transform.position);
        Assert.Equal("thunder", Audio("lightnings").clip.name);
        Assert.True(lc.forPressChangingPC > 0);
        Assert.Equal(1f, GameObject.Find("sawDisc").GetComponent<HingeJoint2D>().motor.motorSpeed);
        Assert.Equal(GameObject.Find("sawMount").GetComponent<Rigidbody2D>(), GameObject.Find("sawDisc").GetComponent<HingeJoint2D>().connectedBody);
        Assert.NotNull(GameObject.Find("batut").GetComponent<BoxCollider2D>().sharedMaterial);
        foreach (string s in Sounds) Assert.True(Audio(s).isPlaying, s);

        Do("tap 1 -1.3");
        Wait(1);
        Do("tap -7 -3.5");
        Wait(10);
        // The press count taken 10 seconds after the win must not change over the next 5 seconds,
        // which shows that the press cycle has stopped.
        int presses = lc.forPressChangingPC;
        Wait(5);
        Assert.Equal(presses, lc.forPressChangingPC);
        Assert.Null(GameObject.Find("rain"));
        Assert.Null(GameObject.Find("bat"));
        Assert.Null(GameObject.Find("batut").GetComponent<BoxCollider2D>().sharedMaterial);
        Assert.False(GameObject.Find("leavesParticles").GetComponent<ParticleSystem>().loop);
        Assert.True(GameObject.Find("goodLeafSprite").GetComponent<SpriteRenderer>().color.a > 0.9f);
        foreach (string s in Sounds) Assert.False(Audio(s).isPlaying, s);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AFireOutsideALevelStaysOutWithoutAnError()
    {
        LevelParts.Fire(Vector3.zero);
        Wait(1);
        Assert.False(GameObject.Find("fire1/fire").GetComponent<AnimationMovieClipController>().isPlaying);
        Assert.Empty(EngineLoop.Errors);
    }
}
