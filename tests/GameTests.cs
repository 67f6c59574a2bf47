/*
 * Checks the game scripts through the console Scene. Each test builds a fresh scene from
 * level.txt, drives it with the same typed commands the console accepts, advances the shared loop
 * with Engine.Step, and asserts on cards, buttons, faces, animator states, music and the timer.
 * Begin and Tap each add one step after their action, matching the console loop. Several
 * expectations depend on the contents of level.txt. They also imply that each step adds 0.02 s: 47
 * steps after the first tap read 00:00.94.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in's loop and its time are shared by every scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// level.txt is read from beside the test binary. Some tests derive their taps from the first
    /// character of its lines.
    /// </summary>
    static readonly string level = Path.Combine(AppContext.BaseDirectory, "level.txt");

    /// <summary>
    /// Builds the scene, then steps once, as Main does before its first print.
    /// </summary>
    static Scene Begin()
    {
        Scene scene = Scene.Build(level);
        Engine.Step();
        return scene;
    }

    static void Run(int steps)
    {
        for (int i = 0; i < steps; i++)
        {
            Engine.Step();
        }
    }

    static void Tap(Scene scene, int button)
    {
        scene.Command("tap " + button);
        Engine.Step();
    }

    /// <summary>
    /// Asserts that exactly the given face out of the five is active.
    /// </summary>
    static void AssertFace(Scene scene, int shown)
    {
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(i == shown, scene.faceConrtol.faces[i].activeSelf);
        }
    }

    [Fact]
    public void LogsDataHandsOutEntriesInOrderThenTheFiller()
    {
        LogsData data = new GameObject("LogsData").AddComponent<LogsData>();
        data.data.AddRange(new[] { "1$a", "5$b" });
        Assert.Equal("1$a", data.Getlog());
        Assert.Equal("5$b", data.Getlog());
        Assert.StartsWith("0$", data.Getlog());
    }

    [Fact]
    public void CardsFollowTheLevelLines()
    {
        Scene scene = Begin();
        Run(50);
        string[] lines = File.ReadAllLines(level);
        Assert.Equal(lines.Length, scene.logsControl.logs.Count);

        for (int i = 0; i < lines.Length; i++)
        {
            Log log = scene.logsControl.logs[i];
            Assert.Equal(lines[i], log.logType + "$" + log.text.text);
            Assert.Equal(270 * log.logType - 405, log.Tip.localPosition.x);
            Assert.Equal(240 * i + 360, log.transform.localPosition.y, 0.5);

            for (int b = 0; b < 6; b++)
            {
                Assert.Equal(b == log.logType, log.Blocks[b].activeSelf);
            }
        }
    }

    [Fact]
    public void RightTapClearsTheFrontCardAndMovesTheMusicOn()
    {
        Scene scene = Begin();
        Log first = scene.logsControl.logs[0];
        Log second = scene.logsControl.logs[1];
        AudioSource music = scene.logsControl.audioSource;
        scene.Command("tap 0");
        Run(44);
        Assert.Equal("Delete", Scene.State(first.LogAnim));
        Assert.Equal(120, first.transform.localPosition.y, 0.5);
        Assert.True(first.gameObject.activeInHierarchy);
        Run(3);
        Assert.False(first.gameObject.activeInHierarchy);
        Assert.Same(second, scene.logsControl.logs[0]);
        Assert.Equal(360, second.transform.localPosition.y, 0.5);
        Assert.Contains("timer 00:00.94", scene.Print());

        Run(350);
        Assert.False(music.isPlaying);
        Assert.Equal(0.95f / 9 * 60, music.time, 0.03);
        Tap(scene, 1);
        Assert.True(music.isPlaying);
        Assert.Equal(0.95f / 9 * 60 + Engine.step, music.time, 0.03);
        AssertFace(scene, 0);
        Tap(scene, 4);
        AssertFace(scene, 1);
    }

    [Fact]
    public void WrongTapPlaysTheErrorAndPausesTheMusic()
    {
        Scene scene = Begin();
        Tap(scene, 0);
        Log front = scene.logsControl.logs[0];
        Tap(scene, 3);
        Assert.True(scene.inputControl.ErrorBGM.isPlaying);
        Assert.Equal("Error", Scene.State(front.LogAnim));
        Assert.Same(front, scene.logsControl.logs[0]);
        Assert.False(scene.logsControl.audioSource.isPlaying);
        Assert.Equal(0.95f / 9 * 60, scene.logsControl.audioTimer, 0.001);
    }

    [Fact]
    public void EveryTapPlaysItsButtonAndShake()
    {
        Scene scene = Begin();
        ModelPosControl model = scene.modelPosControl;
        string[] shakes = { "ShakeLeft", "ShakeRight", "ShakeFront" };
        int[] taps = { 2, 1, 1 };

        for (int i = 0; i < 3; i++)
        {
            Tap(scene, taps[i]);
            Assert.Equal("Tap", Scene.State(model.ButtonAnims[taps[i]]));
            Assert.Equal(shakes[i], Scene.State(model.ShakeAnims[0]));
            Assert.Equal(taps[i], model.modelPosAnim.GetInteger("State"));
        }
    }

    [Fact]
    public void SpecialCardsShowTheirButtons()
    {
        Scene scene = Begin();
        Tap(scene, 0);
        Assert.False(scene.buttons[4].activeInHierarchy);
        Tap(scene, 4);
        Assert.Equal(8, scene.logsControl.logs.Count);
        Tap(scene, 1);
        Assert.True(scene.buttons[4].activeInHierarchy);
        Assert.False(scene.buttons[5].activeInHierarchy);

        // The next card is of the same type: its button hides at 40% of Tap and shows again.
        Tap(scene, 4);
        Run(25);
        Assert.True(scene.buttons[4].activeInHierarchy);
        Assert.Equal("Idle", Scene.State(scene.modelPosControl.ButtonAnims[4]));

        // Another type-4 tap: after 15 steps the button is still shown, and after 10 more it hides
        // while button 5 shows for the following card.
        Tap(scene, 4);
        Run(15);
        Assert.True(scene.buttons[4].activeInHierarchy);
        Run(10);
        Assert.False(scene.buttons[4].activeInHierarchy);
        Assert.True(scene.buttons[5].activeInHierarchy);
    }

    [Fact]
    public void ArmsSpeedUpJustAfterATap()
    {
        Scene scene = Begin();
        Run(60);
        Assert.Equal(1, scene.modelPosControl.armsAnim.speed);
        Tap(scene, 0);
        Engine.Step();
        Assert.True(scene.modelPosControl.armsAnim.speed > 1);
        Run(50);
        Assert.Equal(1, scene.modelPosControl.armsAnim.speed);
    }

    [Fact]
    public void VictoryThenReset()
    {
        Scene scene = Begin();
        string[] lines = File.ReadAllLines(level);
        LogsControl logs = scene.logsControl;

        foreach (string line in lines)
        {
            // Subtracting '0' turns the leading digit into a button index, so a line "3$..." taps
            // button 3.
            Tap(scene, line[0] - '0');
            Run(25);
        }

        Assert.Empty(logs.logs);
        Assert.Equal("Victory", Scene.State(scene.inputControl.CameraAnim));
        Assert.Equal("Victory", Scene.State(scene.modelPosControl.armsAnim));
        AssertFace(scene, 4);
        Assert.False(logs.timer.IsCounting());
        // 3000 steps at 0.02 s is 60 s, long enough for the music to reach the end of its
        // 60-second clip.
        Run(3000);
        Assert.Equal(60, logs.audioSource.time, 0.001);

        // A tap with no card left only plays its button.
        Tap(scene, 2);
        Assert.Equal("Tap", Scene.State(scene.modelPosControl.ButtonAnims[2]));

        // Reset is expected to restore the camera, arms, face, timer, music and the full card list
        // from the first level line.
        scene.Command("reset");
        Engine.Step();
        Assert.Equal("Idle", Scene.State(scene.inputControl.CameraAnim));
        Assert.Equal("Arms", Scene.State(scene.modelPosControl.armsAnim));
        AssertFace(scene, 0);
        Assert.Contains("timer 00:00.00", scene.Print());
        Assert.False(logs.audioSource.isPlaying);
        Assert.Equal(0, logs.audioSource.time);
        Assert.Equal(lines.Length, logs.logs.Count);
        Assert.Equal(lines[0], logs.logs[0].logType + "$" + logs.logs[0].text.text);

        // A wrong first tap of the new round resumes the music from its start, not its end.
        Tap(scene, 2);
        Tap(scene, 0);
        Assert.True(logs.audioSource.isPlaying);
        Assert.Equal(Engine.step, logs.audioSource.time, 0.03);
    }

    [Fact]
    public void TimerShowsMinutesSecondsAndHundredths()
    {
        Scene scene = Begin();
        scene.Command("tap 0");
        Run(3075);
        Assert.Contains("timer 01:01.50", scene.Print());
    }

    [Fact]
    public void StartMusicPlaysFromTheStartAndStops()
    {
        Scene scene = Begin();
        AudioSource startbgm = scene.logsControl.startbgm;
        scene.Command("bgm on");
        Run(10);
        scene.Command("bgm on");
        Engine.Step();
        Assert.True(startbgm.isPlaying);
        Assert.Equal(Engine.step, startbgm.time, 0.001);
        Assert.Equal(2, scene.modelPosControl.modelPosAnim.GetInteger("State"));
        Assert.False(scene.faceConrtol.faces[4].activeSelf);
        Assert.Single(scene.faceConrtol.faces, face => face.activeSelf);
        scene.Command("bgm off");
        Assert.False(startbgm.isPlaying);
    }

    [Fact]
    public void MaskAndAlertPanelSwitch()
    {
        Scene scene = Begin();
        FaceConrtol face = scene.faceConrtol;

        // Two toggles check that mask and maskOn switch on and then back off together.
        for (int i = 0; i < 2; i++)
        {
            scene.Command("mask");
            Assert.Equal(i == 0, face.mask.activeSelf);
            Assert.Equal(i == 0, face.maskOn.activeSelf);
        }

        scene.Command("maskbutton off");
        Assert.False(face.maskButton.activeSelf);
        scene.Command("maskbutton on");
        Assert.True(face.maskButton.activeSelf);
        scene.Command("open");
        Assert.True(scene.alert.activeSelf);
        scene.Command("close");
        Assert.False(scene.alert.activeSelf);
    }
}
