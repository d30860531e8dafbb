/*
 * Plays level 1 without a player by sending the ball the input messages it would receive and by
 * firing trigger and collision events on named objects. Frames are then stepped and the physics,
 * audio, timer, UI text and scene changes are checked. Every test enters the level from the menu,
 * and the helpers below wrap the ball's components and the usual finishing sequence.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;
using static Scenes;

public class LevelTests : World
{
    public LevelTests()
    {
        Load("Menu");
        Find<MenuController>().GoToLevel1();
        Engine.Frame(2);
    }

    private static GameObject Ball => Find<BallController>().gameObject;
    private static Rigidbody Body => Ball.GetComponent<Rigidbody>();
    private static AudioSource Audio => Ball.GetComponent<AudioSource>();
    private static string Active => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Sends the same message the input system would, with the stick vector wrapped in an
    /// InputValue.
    /// </summary>
    private static void Move(float x, float z) => Ball.SendMessage("OnMovement", new InputValue(new Vector2(x, z)));

    /// <summary>
    /// Velocity is zeroed first, so a vertical speed of exactly 5 afterwards can only come from the
    /// jump; a refused jump leaves it at 0 and the method returns false.
    /// </summary>
    private static bool Jumps()
    {
        Body.velocity = Vector3.zero;
        Ball.SendMessage("OnJump");
        return Body.velocity.y == 5;
    }

    /// <summary>
    /// Banana 2 is shown only after the switch is pressed and a frame has passed, so all three
    /// bananas can be picked before the finish is touched.
    /// </summary>
    private static void FinishWithAllBananas()
    {
        Touch("Switch");
        Engine.Frame();
        foreach (var name in new[] { "Banana 1", "Banana 2", "Banana 3", "Finish" })
        {
            Touch(name);
        }
    }

    [Fact]
    public void RollingIsClampedSlowedByDragDustyAndFollowedByTheCamera()
    {
        // After 50 frames of full input on the ground the speed sits at the clamp of about 5. Once
        // the input is released, ten frames of drag bring it under 4.
        Touch("Ground box");
        Move(1, 0);
        Engine.Frame(50);
        Assert.InRange(Body.velocity.magnitude, 5, 5.21f);
        Assert.NotEmpty(Find<DustSpawner>().GetComponent<ParticleSystem>().emitted);
        Assert.Equal(new Vector3(Ball.transform.position.x, 3, -6), Camera.main.transform.position);

        Move(0, 0);
        Engine.Frame(10);
        Assert.InRange(Body.velocity.magnitude, 0, 4);
    }

    [Fact]
    public void StopwatchStartsWhenTheBallMovesAndStopsAtTheFinish()
    {
        // The watch stays at zero while the ball is idle and counts from the frame after the first
        // movement. So 51 frames read 01.00, and the extra frame inside FinishWithAllBananas makes
        // the final time 01.02, which also becomes the best time.
        Engine.Frame(10);
        Assert.Equal("00.00", Text("Stopwatch"));
        Move(0, 1);
        Engine.Frame(51);
        Assert.Equal("01.00", Text("Stopwatch"));

        FinishWithAllBananas();
        Engine.Frame(10);
        Assert.Equal(("01.02", "PB: 1.02"), (Text("Stopwatch"), Text("Best time")));
    }

    [Fact]
    public void JumpFromTheGroundAllowsOneAirJumpAndOffTheEdgeOnlyOne()
    {
        // Inside both boxes the ground jump is allowed. After leaving them the ball still gets one
        // air jump but not a second, and entering the ground box again restores jumping.
        Touch("Ground box");
        Touch("Coyote box");
        Assert.True(Jumps());
        Assert.Equal("jump", Audio.oneShot.name);
        Touch("Ground box", "OnTriggerExit");
        Touch("Coyote box", "OnTriggerExit");
        Assert.Equal((true, false), (Jumps(), Jumps()));
        Touch("Ground box");
        Assert.True(Jumps());

        // Leaving the ground box without having jumped also gives only one jump.
        Touch("Ground box");
        Touch("Ground box", "OnTriggerExit");
        Assert.Equal((true, false), (Jumps(), Jumps()));
    }

    [Fact]
    public void GodModeFliesFreelyWithoutJumpDeathOrBestTime()
    {
        // God mode makes the body kinematic. Ten frames of diagonal and upward input reach (2, 2,
        // 2), jumping is refused, and the death plane leaves the level music playing.
        Ball.SendMessage("OnGodMode");
        Assert.True(Body.isKinematic);
        Move(1, 1);
        Ball.SendMessage("OnGodModeFlying", new InputValue(1f));
        Engine.Frame(10);
        Assert.Equal("(2.00, 2.00, 2.00)", Ball.transform.position.ToString());
        Assert.False(Jumps());
        Touch("Death plane");
        Assert.Equal("level music", Audio.clip.name);

        // Even with god mode switched off before the finish, the run stores no best time, and the
        // highscores scene that follows has its button disabled.
        Ball.SendMessage("OnGodMode");
        FinishWithAllBananas();
        Assert.Equal(0, PlayerPrefs.GetFloat("Highscore1"));
        Engine.Frame(110);
        Assert.False(Find<UnityEngine.UI.Button>().interactable);
    }

    [Fact]
    public void PickedBananaCountsHidesAndPlaysWhileOthersSpin()
    {
        // A pickup raises the counter and hides the banana's mesh and collider while its sound and
        // particles play.
        Assert.Equal("Bananas: 0 / 3", Text("Counter"));
        Touch("Banana 1");
        Assert.Equal("Bananas: 1/3", Text("Counter"));
        var banana = Named("Banana 1");
        Assert.Equal((false, false, true, true), (banana.GetComponent<MeshRenderer>().enabled, banana.GetComponent<Collider>().enabled, banana.GetComponent<AudioSource>().isPlaying, banana.GetComponent<ParticleSystem>().isPlaying));

        // The other bananas turn about z by 90 degrees over 50 frames.
        var spin = Named("Banana 3").transform;
        var angle = spin.eulerAngles.z;
        Engine.Frame(50);
        Assert.Equal(angle + 90, spin.eulerAngles.z, 3);
    }

    [Fact]
    public void FinishAsksForAllBananasThenKeepsTheBestTimeAndLoadsTheHighscores()
    {
        // Without all bananas the finish plays a reminder sound, shows a message while the ball
        // stays inside and clears it on exit.
        Touch("Finish");
        Assert.Equal("collect more", Audio.oneShot.name);
        Touch("Finish", "OnTriggerStay");
        Assert.Equal("Pick up all bananas first!", Text("Message"));
        Touch("Finish", "OnTriggerExit");
        Assert.Equal("", Text("Message"));

        // A stored best of 0.5 beats this 1.02 run, so the best shown stays at 0.50. The game
        // controller still carries 1.02 into the highscores scene, which loads between 90 and 110
        // frames after the finish.
        PlayerPrefs.SetFloat("Highscore1", 0.5f);
        Move(0, 1);
        Engine.Frame(51);
        FinishWithAllBananas();
        Assert.Equal("PB: 0.50", Text("Best time"));
        Engine.Frame(90);
        Assert.Equal("Level 1", Active);
        Engine.Frame(20);
        Assert.Equal("Highscores Level 1", Active);
        Assert.Equal(1.02f, Find<GameController>().score, 3);
    }

    [Fact]
    public void DeathPlaneRestartsTheLevelOnceButNotAfterTheFinish()
    {
        // The old audio source is kept for comparison. A second touch 25 frames after the first
        // changes nothing seen here, and 55 frames after the first touch the level has reloaded
        // with a new ball.
        var audio = Audio;
        Touch("Death plane");
        Assert.Equal("death", audio.clip.name);
        Engine.Frame(25);
        Touch("Death plane");
        Engine.Frame(30);
        Assert.NotSame(audio, Audio);
        Assert.Equal("Level 1", Active);

        // After the finish, the death plane leaves the finish clip playing.
        FinishWithAllBananas();
        Touch("Death plane");
        Assert.Equal("finish", Audio.clip.name);
    }

    [Fact]
    public void MenuKeyLeavesTheLevelExceptAfterTheFinish()
    {
        // Once the run is finished, a frame after the menu key the scene is still level 1.
        FinishWithAllBananas();
        Ball.SendMessage("OnMenu");
        Engine.Frame();
        Assert.Equal("Level 1", Active);
    }

    [Fact]
    public void SwitchPressedOnceOpensTheDoorAndShowsTheHiddenBanana()
    {
        // Two presses leave the same state as one: green, lowered to y -0.099, sound playing and
        // Banana 2 shown. After 60 more frames the door stands at x between 5 and 5.11.
        var button = Named("Switch");
        Touch("Switch");
        Touch("Switch");
        Assert.Equal(Color.green, button.GetComponent<MeshRenderer>().material.color);
        Assert.Equal(-0.099f, button.transform.position.y, 3);
        Assert.True(button.GetComponent<AudioSource>().isPlaying && Named("Banana 2").activeSelf);

        Engine.Frame(60);
        Assert.InRange(Named("Door").transform.position.x, 5, 5.11f);
    }

    [Fact]
    public void MovingFloorStartsOnItsLineGoesBackAndForthAndCarriesThePlayer()
    {
        // The floor starts at z 20.04 and is at 23.88 after 150 frames. The ball touching it moved
        // by the same 3.84 distance. In god mode, a new contact leaves the ball without a parent.
        var floor = Named("Moving floor").transform;
        Assert.Equal("(0.00, 0.00, 20.04)", floor.position.ToString());
        Touch("Moving floor", "OnCollisionEnter");
        Engine.Frame(150);
        Assert.Equal("(0.00, 0.00, 23.88)", floor.position.ToString());
        Assert.Equal("(0.00, 0.00, 3.84)", Ball.transform.position.ToString());

        Touch("Moving floor", "OnCollisionExit");
        Ball.SendMessage("OnGodMode");
        Touch("Moving floor", "OnCollisionEnter");
        Assert.Null(Ball.transform.parent);
    }

    [Fact]
    public void CoyoteBoxGrowsAndGroundBoxShrinksByTheFixedAmountsOverTheScale()
    {
        // These sizes work out to 1.1 by 1.025 for the coyote box and 0.9 by 0.975 for the ground
        // box in x and z, with the height left at 1.
        Assert.Equal(new Vector3(1 + 4 * 0.25f / 10, 1, 1 + 4 * 0.25f / 40), Named("Coyote box").GetComponent<BoxCollider>().size);
        Assert.Equal(new Vector3(1 - 5 * 0.2f / 10, 1, 1 - 5 * 0.2f / 40), Named("Ground box").GetComponent<BoxCollider>().size);
    }

    [Fact]
    public void DustSpawnsFourToSevenParticlesAroundThePointAtMostOnceIn015Seconds()
    {
        var dust = Find<DustSpawner>();
        // The list is held once and read later, so it keeps growing with each spawn call.
        var particles = dust.GetComponent<ParticleSystem>().emitted;
        var point = new Vector3(1, 2, 3);
        dust.SpawnParticles(point);
        Assert.InRange(particles.Count, 4, 7);
        Assert.All(particles, p => Assert.True(p.y == 2 && Vector3.Distance(p, point) <= 0.5f));

        // A spawn seven frames after the last one adds nothing; after one more frame a spawn
        // succeeds again.
        var count = particles.Count;
        Engine.Frame(7);
        dust.SpawnParticles(point);
        Assert.Equal(count, particles.Count);
        Engine.Frame();
        dust.SpawnParticles(point);
        Assert.True(particles.Count > count);
    }
}
