/*
 * Tests the src scripts through the example scene. Each test steers input or calls a script
 * directly, runs frames of 0.1 seconds, and checks the labels, icons, flags, effects and objects
 * the scripts change. Console output is captured to check what Debug.Log reports. Frames and Hover
 * are the shared steps, and AssertMenu compares the three menu labels at once.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in's scene is static: each test builds the example's scene anew, one at a time.
public class ScriptTests
{
    /// <summary>
    /// Field initialisers run before the constructor, so the scene is built before output is
    /// redirected.
    /// </summary>
    private readonly ExampleScene scene = new ExampleScene();
    private readonly StringWriter log = new StringWriter();

    public ScriptTests()
    {
        // Debug.Log writes to standard output, so the log collects each "Build selected" line the
        // player reports.
        Console.SetOut(log);
    }

    private void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.RunFrame(ExampleScene.TimeStep);
        }
    }

    // Moves the mouse by (dx, dy) pixels from the screen's centre and runs a frame with a button held.
    private void Hover(float dx, float dy, string button = null)
    {
        // Uses the same integer centre as the menu's position: at width 1129, dx = 150 puts the
        // mouse at x = 714.
        Input.mousePosition = new Vector3(Screen.width / 2 + dx, Screen.height / 2 + dy, 0);
        if (button != null)
        {
            Input.buttonsDown.Add(button);
        }
        Frames(1);
    }

    private void AssertMenu(string name, string description, string cost)
    {
        Assert.Equal(new[] { name, description, cost }, new[] { scene.nameLabel.text, scene.descriptionLabel.text, scene.costLabel.text });
    }

    [Fact]
    public void HoverShowsTheSlotsBuild()
    {
        // Straight to the right of the centre is the 0..45 degree sector: slot 1, machine 1.
        Hover(150, 0);
        AssertMenu("Smelter", "Melts ore into bolts.", "Bolts: 25");
        Assert.True(scene.highlight.enabled && scene.boltIcon.enabled);
        Hover(150, -50);
        AssertMenu("Solar Panel", "Powers machines.", "Bolts: 15");
    }

    [Fact]
    public void ClickRecordsTheBuildOnlyWhileSelecting()
    {
        // Before Build opens selection, a click on a slot logs nothing.
        Hover(150, 50, "Fire1");
        Assert.DoesNotContain("Build selected", log.ToString());
        Hover(0, 0, "Build");
        Hover(150, 50, "Fire1");
        Assert.Contains("Build selected: type 0, index 1", log.ToString());
    }

    [Fact]
    public void LockedSlotMovesTheHighlightButShowsAndSelectsNothing()
    {
        Hover(0, 0, "Build");
        Hover(150, 50);
        // (-50, 150) lies about 108 degrees from the centre, in the sector of the only locked
        // slot, index 7.
        Hover(-50, 150, "Fire1");
        Assert.Equal(45, scene.highlight.transform.eulerAngles.z);
        AssertMenu("", "", "");
        Assert.False(scene.boltIcon.enabled);
        Assert.DoesNotContain("Build selected", log.ToString());
    }

    [Fact]
    public void CentreAndOutsideOfTheRingClearTheMenu()
    {
        // dx 0 is the very centre and 300 lies beyond the ring; each pass first shows a build at
        // (150, 50), so the clearing can be seen.
        foreach (float dx in new[] { 0f, 300f })
        {
            Hover(150, 50);
            Hover(dx, 0);
            AssertMenu("", "", "");
            Assert.False(scene.highlight.enabled || scene.boltIcon.enabled);
        }
    }

    [Fact]
    public void DistanceScalesToTheReferenceWidth()
    {
        Screen.width = 2258;
        // The menu keeps its old centre, so it is moved to the new one at x = 1129.
        scene.menu.transform.position = new Vector3(1129, Screen.height / 2, 0);
        // At twice the reference width, 150 pixels scale to 150 × 1129 / 2258 = 75, too near the
        // centre; 300 pixels scale to 150, as a 150-pixel move does at 1129.
        Hover(150, 0);
        Assert.False(scene.highlight.enabled);
        Hover(300, 0);
        AssertMenu("Smelter", "Melts ore into bolts.", "Bolts: 25");
    }

    [Fact]
    public void SlotIconsFollowGameManagersFlags()
    {
        // Icons start enabled, so slot 7's icon being off shows that the flags were read during
        // this frame.
        Frames(1);
        Assert.True(scene.slotIcons[6].enabled);
        Assert.False(scene.slotIcons[7].enabled);
        scene.gameManager.UnlockSlot(7);
        Frames(1);
        Assert.True(scene.slotIcons[7].enabled);
    }

    [Fact]
    public void SetDescriptionTextFillsNameAndDescription()
    {
        scene.menu.SetDescriptionText(0, 1);
        AssertMenu("Smelter", "Melts ore into bolts.", "");
        scene.menu.SetDescriptionText(1, 0);
        AssertMenu("Solar Panel", "Powers machines.", "");
    }

    [Fact]
    public void DeactivatorDrainsTheDeviceUntilItSwitchesOffOnce()
    {
        // At (11, 0, 1) the deactivator is about 1.41 from the device at (10, 0, 0); the inert
        // test's (20, 0, 20) is about 22.4 away.
        scene.PlaceDeactivator(11, 1);
        Frames(10);
        // Ten frames make one second, in which the bar loses 3.6 of its 60.
        Assert.Equal(60 - 4 * 0.9f, scene.progressBar.value, 3);
        Frames(150);
        Vector3 fan = scene.rotator.transform.eulerAngles;
        Frames(10);
        // An angle unchanged over ten more frames shows that the fan's rotator was stopped.
        Assert.Equal(fan, scene.rotator.transform.eulerAngles);
        Assert.Equal("OFF", scene.statusLabel.text);
        Assert.Equal(Color.red, scene.statusLabel.color);
        Assert.True(scene.gameManager.GetSlotUnlocked(7));
        Assert.False(scene.sparks.isPlaying || scene.sparks.main.loop || scene.glow.activeSelf);
        // Two, because the prefab built by ExampleScene is itself tagged Completion, so exactly
        // one copy was made.
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Completion").Length);
        Assert.True(scene.deactivator == null);
    }

    [Fact]
    public void DeactivatorWithNoDeviceInRangeStaysInert()
    {
        scene.PlaceDeactivator(20, 20);
        Frames(10);
        Assert.Equal(60, scene.device.GetHealth());
        Assert.True(scene.deactivator != null);
    }

    [Fact]
    public void ClusterPollutesUntilItsItemsAreGoneThenSinksAndDespawns()
    {
        Frames(1);
        Assert.Equal(3, scene.GetItemsLeft());
        Assert.True(scene.pollutionCollider.enabled && scene.pollutionDecal.enabled && scene.pollutionCloud.isPlaying);
        Assert.Equal(new Vector3(5, 5, 5), scene.pollutionCollider.size);
        Assert.Equal(new Vector3(20, 20, 1), scene.pollutionDecal.size);
        Assert.Equal(20, scene.pollutionCloud.emission.rateOverTime);
        UnityEngine.Object.Destroy(scene.spawnPoints[0].GetChild(0).gameObject);
        UnityEngine.Object.Destroy(scene.spawnPoints[1].GetChild(0).gameObject);
        Frames(5);
        // With two of the three items gone, emission and volume weight are as they were; only
        // removing the last item starts the sinking.
        Assert.Equal(20, scene.pollutionCloud.emission.rateOverTime);
        Assert.Equal(1, scene.volume.weight);
        scene.Collect();
        Frames(1);
        Assert.True(scene.crumblingDust.isPlaying && !scene.pollutionCloud.main.loop);
        Assert.True(scene.cluster.transform.position.y < 0 && scene.volume.weight < 1);
        Assert.True(scene.pollutionCloud.emission.rateOverTime < 20);
        // One frame plus 30 is 3.1 seconds after collecting, and the cluster is still there; by
        // 5.1 seconds it has despawned.
        Frames(30);
        Assert.True(scene.cluster != null);
        Frames(20);
        Assert.True(scene.cluster == null);
    }

    [Fact]
    public void PollutionNarrowsOnlyThePlayersView()
    {
        Frames(1);
        // A collider under the device and the cluster's own collider stand for other bodies; only
        // the player's collider changes the view, from 60 to 50 and back.
        Collider rock = new GameObject("Rock").AddComponent<Collider>();
        rock.transform.parent = scene.device.transform;
        Engine.SendTrigger(scene.cluster.gameObject, "OnTriggerEnter", rock);
        Engine.SendTrigger(scene.cluster.gameObject, "OnTriggerEnter", scene.pollutionCollider);
        Assert.Equal(60, scene.playerCamera.fieldOfView);
        Engine.SendTrigger(scene.cluster.gameObject, "OnTriggerEnter", scene.playerCollider);
        Assert.Equal(50, scene.playerCamera.fieldOfView);
        Engine.SendTrigger(scene.cluster.gameObject, "OnTriggerExit", scene.playerCollider);
        Assert.Equal(60, scene.playerCamera.fieldOfView);
    }
}
