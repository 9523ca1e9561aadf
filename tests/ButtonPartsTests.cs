/*
 * Tests level 1-10, where a shot through a button drops a press onto the monster below it and
 * starts the saw's motor and sound, and a monster falling with its brick plays a scare clip. A win
 * set off through the button sets two achievements. The shared helper fires the winning shots in a
 * fixed order, so a test can repeat the whole win after the win panel's reset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class ButtonPartsTests : GameTest
{
    private const string ButtonShot = "tap -1.5 -2", Monster1 = "tap 1 -1.3", Brick = "tap -7 -3.5";

    /// <summary>
    /// This reads 0 before the button is shot and 1 after, so it shows whether the button started
    /// the motor.
    /// </summary>
    private static float MotorSpeed() { return Find("sawDisc").GetComponent<HingeJoint2D>().motor.motorSpeed; }

    /// <summary>A ball through the button, a ball at monster1, the brick broken; then the win panel.</summary>
    private static void WinWithTheButton()
    {
        // The order matters: first the shot through the button, then the shot at monster1, then
        // the brick. The last 12-second wait lets the win run on until the win panel exists for
        // the next Press.
        Do(ButtonShot);
        Wait(2);
        Do(Monster1);
        Wait(1);
        Do(Brick);
        Wait(12);
    }

    [Fact]
    public void AShotOnTheButtonDropsThePressOnItsMonsterAndStartsTheMotorAndTheFallingMonsterIsScared()
    {
        List<string> dead = new List<string>();
        StartLevel(1, 10);
        Wait(3);
        NotificationCenter.getI.addCallback("MONSTER_DEAD_NOTIFY", s => dead.Add(((GameObject)s).name));
        Assert.Equal(0f, MotorSpeed());

        Do(ButtonShot);
        Wait(1.5f);
        Assert.Equal(new[] { "monsterPress" }, dead);
        // The level controller counts this one drop of the press.
        Assert.Equal(1, LevelController.levelController.forPressChangingPC);
        Assert.Equal(1f, MotorSpeed());
        Assert.True(Find("sawMount/saw").GetComponent<AudioSource>().isPlaying);

        Do(Monster1);
        Wait(1);
        Do(Brick);
        Wait(0.8f);
        // Falling with its brick, monster2 has passed through the scream zone.
        AudioSource monster2 = Find("monster2").GetComponent<AudioSource>();
        Assert.Equal("scare", monster2.clip.name);
        Assert.True(monster2.isPlaying);
        Wait(3);
        Assert.Equal(new[] { "monsterPress", "monster1", "monster2" }, dead);
        Assert.Equal(GameState.WINNING, GameManager.Instance.gameState);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheButtonRisesOnceWhatRestsOnItIsDestroyedWithoutLeaving()
    {
        StartLevel(1, 10);
        Wait(3);
        GameObject stone = new GameObject("stone");
        stone.transform.position = Find("button").transform.position;
        stone.AddComponent<Rigidbody2D>().isKinematic = true;
        stone.AddComponent<BoxCollider2D>();
        Wait(1);
        // A kinematic box placed on the button pushes the mover down by 0.2. Destroying the box
        // gives no exit contact, yet the mover must still come back to 0.
        Assert.Equal(-0.2f, Find("buttonMover").transform.localPosition.y, 3);
        Object.Destroy(stone);
        Wait(2);
        Assert.Equal(0f, Find("buttonMover").transform.localPosition.y, 3);
    }

    [Fact]
    public void AWinWithOnePressSetOffByTheButtonReachesTheLevelsAchievementsReportedOnce()
    {
        StartLevel(1, 10);
        Wait(3);
        WinWithTheButton();
        Assert.Equal(1, Pref("achievement_few_presses"));
        Assert.Equal(1, Pref("achievement_level_trick"));

        // The win panel sets them after that win's check: the next wins' checks report them, once.
        for (int i = 0; i < 2; i++)
        {
            Press("WinPanel(Clone)", "ResetPressed");
            Wait(3);
            WinWithTheButton();
        }
        Assert.Single(StandInSocial.ReportedProgress, p => p.Key == "achievement_few_presses");
        Assert.Single(StandInSocial.ReportedProgress, p => p.Key == "achievement_level_trick");
        Assert.Equal(1, Pref("achaacha_achievement_few_presses"));
        Assert.Equal(1, Pref("achaacha_achievement_level_trick"));
        Assert.Empty(EngineLoop.Errors);
    }
}
