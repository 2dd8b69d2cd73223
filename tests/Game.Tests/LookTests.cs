/*
 * Checks how level scenes set up the camera's post-processing and object colours. Level 3 copies
 * its PostSettings object into the camera component. A PostZone trigger then blends depth and
 * noise toward the zone's own values over about two seconds, and a checkpoint respawn applies the
 * zone's values to the camera again. A collectible's colour is read back in HSL terms and passed
 * on to its collect flash and to the goo. A lamp's child light and lens flare each carry their own
 * colour.
 */
using UnityEngine;
using Xunit;
using static Program;
using static Session;

public class LookTests
{
    [Fact]
    public void PostProcessingTakesTheLevelsSettingsBlendsInAZoneAndIsSetAgainAfterACheckpointRespawn()
    {
        var goo = Play(3);
        var post = Camera.main.GetComponent<SFPostProccessing>();
        Assert.Equal(10f, post.max_depth);
        Assert.Equal(0.1f, post.noise_amount);
        Assert.Same(GameObject.Find("PostSettings").GetComponent<SFPostSettings>().noise_material, post.noisemat);

        GameObject.Find("PostZone").SendMessage("OnTriggerEnter2D", Ball(goo));
        Run(1f);
        // After one second of the blend, the depth lies strictly between the level's 10 and the
        // zone's 4. After 2.1 s in total it has settled at 4, with noise at 0.5.
        Assert.InRange(post.max_depth, 4.1f, 9.9f);
        Run(1.1f);
        Assert.Equal(4f, post.max_depth);
        Assert.Equal(0.5f, post.noise_amount);

        GameObject.Find("CheckPoint").SendMessage("OnTriggerEnter2D", Ball(goo));
        GameObject.Find("Acid").SendMessage("OnTriggerEnter2D", Ball(goo));
        // The acid kills the goo, and 3.1 s covers the death and the respawn. The camera component
        // is then looked up again before its values are read.
        Run(3.1f);
        Assert.False(Object.FindObjectOfType<SFGoo>().IsDead());
        post = Camera.main.GetComponent<SFPostProccessing>();
        Assert.Equal(4f, post.max_depth);
        Assert.Equal(0.01f, post.blur_amount);
    }

    [Fact]
    public void CollectibleColoursGoThroughHslAndLightsAndFlaresTakeTheirColours()
    {
        var goo = Play(LevelScene.PlayerLevel);
        var collectible = GameObject.Find("Collectible").GetComponent<SFCollectible>();
        var color = collectible.ren.material.color;
        double h, s, l;
        SFHSLConverter.RGB2HSL(color, out h, out s, out l);
        Assert.Equal(8 / 50d, h, 4); // the hue of its place, (6 + 2) / 50
        Assert.Equal(0.6, s, 4);
        Assert.Equal(0.2, l, 4);

        collectible.SendMessage("OnTriggerEnter2D", Ball(goo));
        var flash = GameObject.Find("CollectEffect(Clone)").GetComponentInChildren<Light>();
        Assert.Equal(color, flash.color);
        Run(0.3f);
        // The flash light takes the collectible's colour and fades to zero within 0.3 s. The goo's
        // blob also takes on that colour.
        Assert.True(flash.intensity <= 0f);
        Assert.Equal(color, goo.Blob_Color);

        var lamp = GameObject.Find("Lamp");
        var lampLight = GameObject.Find("LampLight");
        Assert.Same(lamp.transform, lampLight.transform.parent);
        Assert.Equal(new Color(1f, 0.6f, 0.2f, 1f), lampLight.GetComponent<Light>().color);
        Assert.Equal(new Color(0.5f, 0.3f, 0.1f, 0.5f), lampLight.GetComponent<LensFlare>().color);
    }
}
