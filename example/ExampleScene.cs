/*
 * Rebuilds the example world by hand. It holds a game manager with the unlock flags and the
 * machine, generator and item tables, a player with a camera, a collider and a build menu, a
 * device that can be switched off, and a polluting cluster with three spawn points. Each part is a
 * GameObject tree made with Child and Add. Private serialized fields are filled through
 * Engine.SetField, so the scripts find them as if the scene had been loaded. The public fields let
 * the example and the tests read the labels, icons and effects the scripts change.
 * PlaceDeactivator, GetItemsLeft and Collect act on this world between frames, as a player would.
 */
using System.Linq;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects a scene would hold, and sets their serialized fields as loading the
/// scene does. Building one empties the stand-in's scene first.
/// </summary>
public class ExampleScene
{
    /// <summary>
    /// Seconds per frame passed to Engine.RunFrame by the example and the tests, so 10 frames make
    /// one second of game time.
    /// </summary>
    public const float TimeStep = 0.1f;

    public readonly GameManager gameManager;
    public readonly PlayerBehaviour player;
    public readonly Camera playerCamera;
    public readonly Collider playerCollider;
    public readonly BuildSelectionManager menu;
    public readonly Image highlight;
    public readonly Image boltIcon;
    /// <summary>
    /// One icon per build-menu slot, named Slot1 to Slot8 under the menu; index i is slot index i,
    /// the index the unlock flags use.
    /// </summary>
    public readonly Image[] slotIcons = new Image[8];
    public readonly TextMeshProUGUI nameLabel;
    public readonly TextMeshProUGUI descriptionLabel;
    public readonly TextMeshProUGUI costLabel;
    public readonly DefusableBehaviour device;
    public readonly Slider progressBar;
    public readonly TextMeshProUGUI statusLabel;
    public readonly ObjectRotator rotator;
    public readonly ParticleSystem sparks;
    public readonly GameObject glow;
    public readonly ClusterBehaviour cluster;
    /// <summary>
    /// The cluster's three spawn points; GetItemsLeft and Collect find the spawned items as their
    /// children.
    /// </summary>
    public readonly Transform[] spawnPoints = new Transform[3];
    public readonly Volume volume;
    public readonly BoxCollider pollutionCollider;
    public readonly ParticleSystem pollutionCloud;
    public readonly ParticleSystem crumblingDust;
    public readonly DecalProjector pollutionDecal;
    /// <summary>
    /// Not readonly because PlaceDeactivator replaces it, so it holds only the last one placed; it
    /// compares equal to null once that object is destroyed.
    /// </summary>
    public DeactivatorBehaviour deactivator;

    public ExampleScene()
    {
        Engine.Reset();
        // Set again here because a test changes Screen.width and Screen's fields are static; 1129
        // × 635 is the size the menu's centre below is worked from.
        Screen.width = 1129;
        Screen.height = 635;

        GameObject manager = new GameObject("GameManager") { tag = "GameManager" };
        gameManager = manager.AddComponent<GameManager>();
        // Slot 7 stays locked until the device is switched off.
        Engine.SetField(gameManager, "slotUnlocked", new[] { true, true, true, true, true, true, true, false });
        Engine.SetField(manager.AddComponent<MachineManager>(), "machines", new[]
        {
            new Machine { machineName = "Drill", machineDescription = "Mines ore.", machineCost = 10 },
            new Machine { machineName = "Smelter", machineDescription = "Melts ore into bolts.", machineCost = 25 }
        });
        Engine.SetField(manager.AddComponent<GeneratorManager>(), "generators", new[]
        {
            new Generator { generatorName = "Solar Panel", generatorDescription = "Powers machines.", generatorCost = 15 }
        });
        GameObject itemPrefab = new GameObject("Scrap");
        itemPrefab.AddComponent<NetworkObject>();
        Engine.SetField(manager.AddComponent<ItemManager>(), "items", new[] { new Item { itemPrefab = itemPrefab } });

        GameObject playerObject = new GameObject("Player") { tag = "Player" };
        player = playerObject.AddComponent<PlayerBehaviour>();
        playerCamera = Add<Camera>("Camera", playerObject.transform);
        playerCollider = Add<Collider>("Body", playerObject.transform);

        menu = Add<BuildSelectionManager>("BuildMenu", playerObject.transform);
        menu.gameObject.AddComponent<RectMask2D>();
        // Placed at the screen's centre with integer division: (564, 317, 0) for 1129 × 635, the
        // same point the tests' Hover measures from.
        menu.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        highlight = Add<Image>("Highlight", menu.transform);
        for (int i = 0; i < slotIcons.Length; i++)
        {
            slotIcons[i] = Add<Image>("Slot" + (i + 1), menu.transform);
        }
        Transform panel = Child("DescriptionPanel", menu.transform);
        boltIcon = Add<Image>("BoltIcon", panel);
        nameLabel = Add<TextMeshProUGUI>("Name", panel);
        descriptionLabel = Add<TextMeshProUGUI>("Description", panel);
        costLabel = Add<TextMeshProUGUI>("Cost", panel);
        Engine.SetField(menu, "selectObject", highlight.transform);
        Engine.SetField(menu, "buildNameLabel", nameLabel);
        Engine.SetField(menu, "buildDescriptionLabel", descriptionLabel);
        Engine.SetField(menu, "buildCostLabel", costLabel);
        // Per slot, 0 and 1 are machines 0 and 1 and 2 is generator 0 (buildType s / 2, buildIndex s % 2).
        Engine.SetField(menu, "slots", new[] { 0, 1, 2, 0, 1, 2, 0, 2 }.Select(s => new Slots { buildType = s / 2, buildIndex = s % 2 }).ToArray());

        GameObject deviceObject = new GameObject("Device") { tag = "Defusable" };
        deviceObject.transform.position = new Vector3(10, 0, 0);
        device = deviceObject.AddComponent<DefusableBehaviour>();
        progressBar = Add<Slider>("ProgressBar", deviceObject.transform);
        statusLabel = Add<TextMeshProUGUI>("Status", deviceObject.transform);
        statusLabel.text = "ON";
        rotator = Add<ObjectRotator>("Fan", deviceObject.transform);
        sparks = Add<ParticleSystem>("Sparks", deviceObject.transform);
        sparks.Play();
        glow = Child("Glow", deviceObject.transform).gameObject;
        Engine.SetField(device, "statusLabel", statusLabel);
        Engine.SetField(device, "activeEffects", new[] { sparks.gameObject, glow });
        // The prefab itself is tagged Completion and stays in the scene, so FindGameObjectsWithTag
        // counts it along with any copies made from it.
        Engine.SetField(device, "completionPrefabs", new[] { new GameObject("PowerDown") { tag = "Completion" } });
        // Slot index 7, the one left locked above; the tests expect it unlocked once the device is
        // off.
        Engine.SetField(device, "unlockBuild", 7);

        GameObject clusterObject = new GameObject("Cluster");
        clusterObject.transform.position = new Vector3(0, 0, 30);
        cluster = clusterObject.AddComponent<ClusterBehaviour>();
        clusterObject.AddComponent<NetworkObject>();
        volume = clusterObject.AddComponent<Volume>();
        pollutionCollider = clusterObject.AddComponent<BoxCollider>();
        // Off at first; the tests expect this collider and the decal below to be on after the
        // first frame.
        pollutionCollider.enabled = false;
        pollutionCloud = Add<ParticleSystem>("PollutionCloudParticle", clusterObject.transform);
        crumblingDust = Add<ParticleSystem>("CrumblingDustParticle", clusterObject.transform);
        pollutionDecal = Add<DecalProjector>("Decal", clusterObject.transform);
        pollutionDecal.enabled = false;
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            spawnPoints[i] = Child("SpawnPoint" + (i + 1), clusterObject.transform);
        }
        Engine.SetField(cluster, "spawnPoints", spawnPoints);
        // Index into ItemManager's items; 0 is its only entry, the Scrap prefab.
        Engine.SetField(cluster, "objectId", 0);
        Engine.SetField(cluster, "isPollutable", true);
    }

    /// <summary>
    /// Builds a deactivator at (x, 0, z), as placing one in the game does.
    /// </summary>
    public void PlaceDeactivator(float x, float z)
    {
        GameObject g = new GameObject("Deactivator");
        g.transform.position = new Vector3(x, 0, z);
        deactivator = g.AddComponent<DeactivatorBehaviour>();
        g.AddComponent<NetworkObject>();
        // Child sets no position, so these children sit at the world origin rather than at (x, 0,
        // z), since parents here do not move their children.
        Child("planet-ring", Child("model", g.transform));
        Add<DecalProjector>("RadiusDecal", g.transform);
    }

    public int GetItemsLeft()
    {
        // Items are counted as children of the spawn points; Object.Destroy unparents at once
        // here, so a destroyed item stops counting immediately. A full cluster with one item per
        // point gives 3.
        return spawnPoints.Sum(p => p.childCount);
    }

    /// <summary>
    /// The player picks up the cluster's items that are left.
    /// </summary>
    public void Collect()
    {
        // Removes one item per spawn point that has any, its first child; with one item per point
        // this empties the cluster.
        foreach (Transform point in spawnPoints.Where(p => p.childCount > 0))
        {
            Object.Destroy(point.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Makes a named GameObject holding only its Transform and puts it under parent; the new object
    /// joins the scene as soon as it is created.
    /// </summary>
    private static Transform Child(string name, Transform parent)
    {
        Transform child = new GameObject(name).transform;
        child.parent = parent;
        return child;
    }

    /// <summary>
    /// Child plus one component of type T, which is returned so the caller can keep it.
    /// </summary>
    private static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Child(name, parent).gameObject.AddComponent<T>();
    }
}
