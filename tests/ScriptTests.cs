/*
 * Exercises several scene scripts through the GameTest harness: a billboard animator, an explosion
 * prefab, a pickup sound, a wheel controller's motion shader value, a material factory and a
 * two-key dictionary. Each test moves time forward with Player or Host calls and then checks
 * object state. Destroyed Unity objects compare equal to null, which the lifetime checks rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

public class ScriptTests : GameTest
{
    [Fact]
    public void TheBillboardTheExplosionAndThePickupSoundDoTheirParts()
    {
        Launch();
        var billboard = GameObject.Find("Billboard").GetComponent<Animator>();
        var seen = new HashSet<int>();
        // Ten samples taken about 2.05 s apart must show more than one distinct "num" value, and
        // every value must lie in 0..3.
        for (int i = 0; i < 10; i++)
        {
            Player.Wait(2.05f);
            seen.Add(billboard.GetInteger("num"));
        }
        Assert.True(seen.Count > 1 && seen.All(n => n >= 0 && n <= 3));

        var explosion = UnityEngine.Object.Instantiate(Gm.collisionExplosionGo);
        // One frame lets the new explosion's scripts run before its gradient is compared.
        Host.Frame(Player.FrameTime);
        var changer = explosion.GetComponent<particleColorChanger>();
        Assert.Same(changer.colorChangeList[0].customer_Gradient, explosion.GetComponent<ParticleSystem>().colorOverLifetime.color);
        // Waits of 1.9 s and then 0.2 s bracket the explosion's lifetime: it still exists at 1.9 s
        // and is gone by 2.1 s.
        Player.Wait(1.9f);
        Assert.True(explosion != null);
        Player.Wait(0.2f);
        Assert.True(explosion == null);

        StartRun();
        var car = WaitForCar();
        Pm.SpawnPowerup(PowerupScript.Powerup.COIN1X, car.transform.position + new Vector3(0, 1.5f, 0));
        // Polls for up to 120 frames until an object named poweruppickupSound appears after the
        // coin is spawned 1.5 units above the car.
        for (int i = 0; i < 120 && !GameObject.Find("poweruppickupSound"); i++) Host.Frame(Player.FrameTime);
        var sound = GameObject.Find("poweruppickupSound");
        Assert.True(sound.GetComponent<AudioSource>().isPlaying);
        Player.Wait(0.6f);
        Assert.True(sound == null);
    }

    [Fact]
    public void UpArrowSpinsTheWheelAndItsMotionAmountIsHeldAtAQuarter()
    {
        Scenes.Launch(2);
        var wheel = UnityEngine.Object.FindObjectOfType<ExampleWheelController>();
        float Motion() { return wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"); }
        Player.Key(KeyCode.UpArrow, 0.5f);
        Assert.InRange(Motion(), 0.05f, 0.15f);
        Player.Key(KeyCode.UpArrow, 3f);
        // After a longer hold the value is exactly 0.25, so holding the key longer does not raise
        // it.
        Assert.Equal(0.25f, Motion());
        Assert.True(wheel.GetComponent<Rigidbody>().angularVelocity.x < -25f);
        Player.Key(KeyCode.DownArrow, 6f);
        // Holding the down arrow for 6 s turns the motion amount negative.
        Assert.True(Motion() < 0f);
    }

    [Fact]
    public void TheMaterialFactoryCachesByShaderAndTheDictionaryGrowsOnRead()
    {
        Host.Reset();
        var factory = new MaterialFactory();
        var material = factory.Get("Sprites/Default");
        Assert.Same(material, factory.Get("Sprites/Default"));
        Assert.Equal("PostFX - Default", material.name);
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/No Such Shader"));
        // After Dispose and one frame the cached material is destroyed, so the next Get must build
        // a new instance.
        factory.Dispose();
        Host.Frame(Player.FrameTime);
        Assert.True(material == null);
        Assert.NotSame(material, factory.Get("Sprites/Default"));

        var dictionary = new MultiKeyDictionary<int, string, float>();
        // ContainsKey does not add entries, but indexing with key 2 does, so Count reaches 2 after
        // that read.
        Assert.False(dictionary.ContainsKey(1, "a"));
        Assert.Empty(dictionary);
        dictionary[1]["a"] = 2f;
        Assert.True(dictionary.ContainsKey(1, "a"));
        Assert.Empty(dictionary[2]);
        Assert.Equal(2, dictionary.Count);
    }
}
