/*
 * Drives the game from text steps passed to Program.Step, then checks the hero's transform and
 * body, the UI, the camera and the captured console output. A step names keys or a button to
 * click, with an optional frame count. A bare number steps that many frames. Each test gets a
 * fresh instance, and its constructor loads scene 0 and clicks GameStart, so every test body
 * begins in scene 1. The tests share statics such as Console, Player.instance, Time.timeScale and
 * Host, so parallel runs are switched off.
 */
using System;
using System.IO;
using System.Linq;
using Cinemachine;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job played through the example's own scenes and steps, as typed at the start.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Sound checks search this text for lines of the form "[sound] name".
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    /// <summary>Scene 0, then the GameStart button: the level, as a player starts it.</summary>
    public GameTests()
    {
        // Redirected before the scene loads, so output written at level start, such as the bgm
        // line, is captured too.
        Console.SetOut(output);
        // Host.quit is static, so a GameEnd click in an earlier test would otherwise still read
        // true here.
        Host.quit = false;
        Scenes.Register();
        Host.Load(0);
        Program.Step("click GameStart");
    }

    private static Player Hero => Player.instance;

    /// <summary>
    /// This is read again on each use, so after a form change it refers to the new state object
    /// rather than the old one.
    /// </summary>
    private static Transform Form => Player.instance.currentStateObject.transform;

    private static Rigidbody2D Body => Player.instance.currentStateObject.GetComponent<Rigidbody2D>();

    private static void Steps(params string[] lines)
    {
        foreach (var line in lines) Program.Step(line);
    }

    /// <summary>Walks the hero to x (to within one frame's step) on the ground.</summary>
    private static void WalkTo(float x)
    {
        float speed = Hero.playerState == 1 ? Hero.pencilMoveSpeed : Hero.normalMoveSpeed;
        // Each frame moves speed * 0.02, and one extra frame covers rounding. For example, going
        // from x = 0 to x = 4 at speed 5 gives 4 / 0.1 = 40 frames, plus 1, so 41.
        int frames = (int)Math.Round(Math.Abs(x - Form.position.x) / (speed * 0.02f)) + 1;
        // When x equals the current position, the hero still steps left for one frame.
        Steps((x > Form.position.x ? "RightArrow " : "LeftArrow ") + frames);
    }

    [Fact]
    public void StartMenuLoadsTheLevelAndQuits()
    {
        Assert.Equal(1, Host.scene);
        // Zeroed so the next GameStart click can be shown to restore timeScale to 1.
        Time.timeScale = 0;
        Host.Load(0);
        Steps("click GameStart");
        Assert.Equal(1, Host.scene);
        Assert.Equal(1, Time.timeScale);
        Host.Load(0);
        Steps("click GameEnd");
        Assert.True(Host.quit);
    }

    [Fact]
    public void WalkMovesAndFacesTheWayItWalks()
    {
        Steps("RightArrow 20");
        Assert.InRange(Form.position.x, 1.8f, 2.1f);
        Assert.Equal(1, Form.localScale.x);
        Steps("LeftArrow 5");
        Assert.Equal(-1, Form.localScale.x);
        Assert.InRange(Form.position.x, 1.3f, 1.7f);
    }

    [Fact]
    public void JumpOnlyFromTheGround()
    {
        // One empty step comes first, then Z jumps, then 5 frames of rise.
        Steps("", "Z", "5");
        Assert.True(Form.position.y > 1.5f);
        float rising = Body.velocity.y;
        // A second Z in the air adds no lift, so gravity has lowered the upward speed.
        Steps("Z");
        Assert.True(Body.velocity.y < rising);
        Steps("80");
        Assert.True(Hero.isGrounded);
        // Compared to 3 decimal places, since a float rest height is not exact.
        Assert.Equal(0.5f, Form.position.y, 3);
    }

    [Fact]
    public void BallpointPenSuperJumpsThreeTimes()
    {
        WalkTo(4);
        Steps("E");
        Assert.Equal(1, Hero.playerState);
        Assert.Equal("3", UIManager.instance.texts[0].text);
        Assert.True(UIManager.instance.items_images[0].gameObject.activeSelf);
        Steps("X");
        // Exact equality holds because the super jump sets the velocity directly, not by force
        // over frames.
        Assert.Equal(Hero.pencilJumpForce * Hero.SuperJump, Body.velocity.y);
        Assert.Equal(2, Hero.HaveStates[1]);
        // X while still airborne spends no charge.
        Steps("X");
        Assert.Equal(2, Hero.HaveStates[1]);
        // Each 150-frame wait lets the hero land before the next jump. The third use empties the
        // charges, so the hero reverts to form 0 and the last jump uses normalJumpForce.
        Steps("150", "X", "150", "X");
        Assert.Equal(0, Hero.playerState);
        Assert.Equal(Hero.normalJumpForce * Hero.SuperJump, Body.velocity.y);
        Assert.Equal("0", UIManager.instance.texts[0].text);
        Assert.Contains("[sound] penSkill", output.ToString());
    }

    [Fact]
    public void PencilDrawsAPlatformOnlyInTheAir()
    {
        WalkTo(8);
        Steps("E");
        Assert.Equal(2, Hero.playerState);
        Assert.Equal(3, Hero.HaveStates[2]);
        Steps("X");
        Assert.Equal(3, Hero.HaveStates[2]);
        // The pencil only works while airborne, so Z and 18 frames of rise come before X.
        Steps("Z", "18", "X");
        var platform = UnityEngine.Object.FindObjectsOfType<BoxCollider2D>().Single(b => b.name == "SkillGround_Clone");
        Assert.Equal("Ground", platform.tag);
        // The platform is placed 2 units below the hero at the moment it is drawn.
        Assert.Equal(Form.position.y - 2, platform.transform.position.y, 3);
        Assert.Equal(2, Hero.HaveStates[2]);
        Steps("60");
        Assert.True(Hero.isGrounded);
        // The hero comes to rest 0.75 above the platform's centre.
        Assert.Equal(platform.transform.position.y + 0.75f, Form.position.y, 3);
        Assert.Contains("[sound] pencilSkill", output.ToString());
    }

    [Fact]
    public void CompassesThrowBreaksTheWallAndLeavesAPickup()
    {
        WalkTo(12);
        Steps("E");
        Assert.Equal(3, Hero.playerState);
        Assert.Equal(1, Hero.HaveStates[3]);
        WalkTo(24);
        Steps("X", "3");
        Assert.Equal(0, Hero.playerState);
        var pencil = UnityEngine.Object.FindObjectOfType<PencilProjectile>();
        var v = pencil.GetComponent<Rigidbody2D>().velocity;
        var r = pencil.transform.rotation;
        // For a rotation about z alone, z = sin(θ/2) and w = cos(θ/2), so 2·atan2(z, w) gives θ.
        // The projectile therefore points along its velocity, checked to 1 decimal place.
        Assert.Equal(Math.Atan2(v.y, v.x), 2 * Math.Atan2(r.z, r.w), 1);
        Steps("20");
        Assert.Null(UnityEngine.Object.FindObjectOfType<PencilProjectile>());
        // No collider tagged CanDestroy is left, which means the wall has been removed.
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<BoxCollider2D>(), b => b.CompareTag("CanDestroy"));
        Assert.Contains("[sound] destroyObs", output.ToString());
        Steps("40");
        var pickup = UnityEngine.Object.FindObjectOfType<Compasses>();
        WalkTo(pickup.transform.position.x);
        Steps("E");
        Assert.Equal(3, Hero.playerState);
        Steps("X", "60");
        // The thrown Compasses falls back and settles between y = 0 and y = 1.
        Assert.InRange(UnityEngine.Object.FindObjectOfType<Compasses>().transform.position.y, 0, 1);
    }

    [Fact]
    public void FormKeysSwitchOnlyToFormsWithCharges()
    {
        WalkTo(4);
        // The form value is checked after each key, and these expected values show which switches
        // are refused.
        Steps("E", "W");
        Assert.Equal(1, Hero.playerState);
        WalkTo(8);
        Steps("E", "Q");
        Assert.Equal(1, Hero.playerState);
        Steps("W");
        Assert.Equal(2, Hero.playerState);
        Steps("E");
        Assert.Equal(2, Hero.playerState);
    }

    [Fact]
    public void CameraPickupOpensPhotoMode()
    {
        Steps("F");
        // Without the camera pickup, F leaves the detection frame fully transparent.
        Assert.Equal(0, ScoreDetector.instance.detectionArea.GetComponent<UnityEngine.UI.Image>().color.a);
        WalkTo(16);
        Steps("E");
        Assert.True(Hero.haveCamera);
        Steps("F");
        Assert.True(ScoreDetector.instance.detectionArea.GetComponent<UnityEngine.UI.Image>().color.a > 0);
    }

    [Fact]
    public void PhotoModeScoresItemsInTheFrameOnce()
    {
        WalkTo(16);
        Steps("E");
        WalkTo(18.4f);
        Steps("40", "F");
        float x = Form.position.x;
        Steps("RightArrow 10");
        // In photo mode the arrow keys move the frame, not the hero.
        Assert.Equal(x, Form.position.x);
        Assert.Equal(100, ScoreDetector.instance.detectionArea.anchoredPosition.x, 3);
        var flower = UnityEngine.Object.FindObjectsOfType<BonusItem>().Single(b => b.name == "Flower");
        // The copy differs only in z and sits behind the same spot, yet the score must still be
        // 10.
        UnityEngine.Object.Instantiate(flower.gameObject, flower.transform.position + new Vector3(0, 0, -20), Quaternion.identity);
        Steps("Space", "Space");
        Assert.Equal("Flower (photographed)", flower.sr.sprite.name);
        Assert.Equal("Now Score:10", ScoreDetector.instance.Score.text);
        Assert.Equal("分数: 10", UIManager.instance.scoreText.text);
        Assert.Contains("[sound] addScore", output.ToString());
        Steps("RightArrow 60", "UpArrow 30");
        // Compared as formatted strings, so float error below the printed precision does not fail
        // the test.
        Assert.Equal(new Vector2(298.4f, 100).ToString(), ScoreDetector.instance.detectionArea.anchoredPosition.ToString());
        Steps("Space", "F", "RightArrow 5");
        // The second photo adds 10 more after the frame has moved.
        Assert.Equal(20, ScoreDetector.instance.totalScore);
        // Once F leaves photo mode, the arrow keys move the hero again.
        Assert.True(Form.position.x > x + 0.3f);
    }

    [Fact]
    public void CameraLeadsTheWayEveryFormFaces()
    {
        var offset = UnityEngine.Object.FindObjectOfType<CinemachineTransposer>();
        Steps("RightArrow 40");
        // Walking right moves the follow offset ahead of the hero to the right.
        Assert.InRange(offset.m_FollowOffset.x, 1.5f, 1.6f);
        WalkTo(8);
        Steps("E");
        // After the form change the virtual camera follows the new state object.
        Assert.Same(Form, UnityEngine.Object.FindObjectOfType<CinemachineVirtualCamera>().Follow);
        Steps("LeftArrow 70");
        Assert.InRange(offset.m_FollowOffset.x, -1.6f, -1.5f);
    }

    [Fact]
    public void FadeRaisesTheBlackOverlay()
    {
        var black = CameraController.instance.ChangeScencBlack;
        // Setting this flag starts the fade on the next step.
        CameraController.instance.startBlack = true;
        Steps("");
        Assert.True(black.activeSelf);
        Steps("10");
        Assert.InRange(black.GetComponent<SpriteRenderer>().color.a, 0.1f, 0.3f);
        Steps("60");
        Assert.True(black.GetComponent<SpriteRenderer>().color.a >= 0.99f);
    }

    [Fact]
    public void HurtTurnsTheLastHeartWhite()
    {
        Hero.Hurt();
        Steps("");
        // Only the green channel is checked, and after one hurt it reads 0, 0, 1 across the
        // hearts.
        Assert.Equal(new[] { 0f, 0f, 1f }, UIManager.instance.images.Select(h => h.color.g));
    }

    [Fact]
    public void LevelEndsAtTheTriggerOrOnEscape()
    {
        Steps("Escape");
        Assert.True(UIManager.instance.win.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Steps("click Restart");
        // Restart returns to scene 0 with time running again, so GameStart can start a new run.
        Assert.Equal(0, Host.scene);
        Assert.Equal(1, Time.timeScale);
        Steps("click GameStart");
        WalkTo(4);
        Steps("E");
        WalkTo(25);
        // X and the arrow are held together for 150 frames to reach the end trigger.
        Steps("RightArrow X 150");
        Assert.True(UIManager.instance.win.activeSelf);
        Assert.Equal("0", UIManager.instance.text_score.text);
    }

    [Fact]
    public void MusicAtStartAndAJumpSound()
    {
        // The empty step runs the first frame, where the music starts, before Z makes the jump
        // sound.
        Steps("", "Z");
        Assert.Contains("[sound] bgm (music)", output.ToString());
        Assert.Contains("[sound] jump", output.ToString());
    }
}
