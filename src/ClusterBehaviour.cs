/*
 * Runs a resource cluster with an optional pollution cloud over Netcode. On its first host Update
 * it sizes the object list from spawnPoints or initialInstances, spawns one networked item prefab
 * per slot, and sends the pollution settings to clients, which set up the particle cloud, volume,
 * trigger box and decal. Once every spawned object is gone, the host sinks the cluster, stops the
 * cloud looping, plays the crumbling dust and fades emission and post-processing each frame,
 * calling CleanStateClientRpc so clients do the same, and despawns it when the timer runs out.
 * Players inside the trigger get a narrower camera view until they leave.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class ClusterBehaviour : NetworkBehaviour
{
    /// <summary>
    /// Downward speed of the sinking motion once the cluster is cleaned.
    /// </summary>
    [SerializeField] private float dissapearingSpeed = 0.5f;
    /// <summary>
    /// Counts down during the fade; the host despawns the object once it drops below zero.
    /// </summary>
    [SerializeField] private float dissapearingTime = 5f;
    [SerializeField] private float pollutionRange = 20f;
    [SerializeField] private float pollutionDensity = 1;
    [SerializeField] private Transform[] spawnPoints;
    /// <summary>
    /// -1 sizes the object list to spawnPoints.Length; any other value sets the count directly, and
    /// entry i is placed at spawnPoints[i].
    /// </summary>
    [SerializeField] private int initialInstances = -1;
    [SerializeField] private int objectId;

    [SerializeField] private bool isPollutable = false;

    private Volume postProcessingVolume;
    private ParticleSystem pollutionCloudPS;
    private BoxCollider pollutionCollider;

    /// <summary>
    /// Filled only on the host; a destroyed object compares equal to null under Unity's overloaded
    /// equality, which CheckCleaningState relies on.
    /// </summary>
    GameObject[] instantiatedObjects;
    GameObject objectPrefab;
    bool cleaned;

    bool initiated = false;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Both flags are true only on a host, so dedicated servers and plain clients do nothing
        // here; clients are driven by the RPCs.
        if (!IsServer || !IsClient) { return; }
        if(!initiated)
        {
            InitiateCluster();
        }

        // With an empty object list this is true at once, so a cluster with zero instances starts
        // fading on its first frame.
        if(CheckCleaningState())
        {
            // The same fade steps run here on the host and on every other client through the RPC,
            // which the host itself skips.
            CleanStateClientRpc();

            var main = pollutionCloudPS.main;
            if (main.loop == true)
            {
                main.loop = false;
            }

            if (transform.Find("CrumblingDustParticle").GetComponent<ParticleSystem>().isPlaying == false)
            {
                transform.Find("CrumblingDustParticle").GetComponent<ParticleSystem>().Play();
            }

            transform.Translate(-transform.up * Time.deltaTime * dissapearingSpeed);
            dissapearingTime -= Time.deltaTime;

            // Dividing by the shrinking remaining time makes the fade speed up as it nears zero;
            // with 5 s left and 0.02 s frames, density drops 0.01 per frame. Neither falls below zero.
            pollutionDensity = Mathf.Max(0f, pollutionDensity - Time.deltaTime / Mathf.Max(dissapearingTime, Time.deltaTime) * 2.5f);
            postProcessingVolume.weight = Mathf.Max(0f, postProcessingVolume.weight - (Time.deltaTime / Mathf.Max(dissapearingTime, Time.deltaTime)) / 2);
            var emission = pollutionCloudPS.emission;
            emission.rateOverTime = pollutionRange * pollutionDensity;

            if (dissapearingTime < 0)
            {
                // Despawning the network object removes it on every client, so the client RPC
                // never ends the fade itself.
                GetComponent<NetworkObject>().Despawn();
            }
        }
    }

    [ClientRpc]
    public void CleanStateClientRpc()
    {
        // Each call advances the client's fade by one of its own frame times, so the client's pace
        // follows how often the host sends the RPC.
        if (IsServer) { return; }
        var main = pollutionCloudPS.main;
        if (main.loop == true)
        {
            main.loop = false;
        }

        if (transform.Find("CrumblingDustParticle").GetComponent<ParticleSystem>().isPlaying == false)
        {
            transform.Find("CrumblingDustParticle").GetComponent<ParticleSystem>().Play();
        }

        transform.Translate(-transform.up * Time.deltaTime * dissapearingSpeed);
        dissapearingTime -= Time.deltaTime;

        pollutionDensity = Mathf.Max(0f, pollutionDensity - Time.deltaTime / Mathf.Max(dissapearingTime, Time.deltaTime) * 2.5f);
        postProcessingVolume.weight = Mathf.Max(0f, postProcessingVolume.weight - (Time.deltaTime / Mathf.Max(dissapearingTime, Time.deltaTime)) / 2);
        var emission = pollutionCloudPS.emission;
        emission.rateOverTime = pollutionRange * pollutionDensity;
    }

    /// <summary>
    /// Returns true only when no entry of instantiatedObjects still holds a live object; cleaned
    /// keeps the last result.
    /// </summary>
    private bool CheckCleaningState()
    {
        cleaned = true;

        for(int i = 0; i < instantiatedObjects.Length; i++)
        {
            if(instantiatedObjects[i] != null)
            {
                cleaned = false;
            }
        }

        return cleaned;
    }

    private void InitiateCluster()
    {
        if(IsServer)
        {
            if(initialInstances == -1)
            {
                instantiatedObjects = new GameObject[spawnPoints.Length];
            }
            else
            {
                instantiatedObjects = new GameObject[initialInstances];
            }

            // The item prefab comes from the GameManager's ItemManager, looked up by objectId.
            objectPrefab = GameObject.FindGameObjectWithTag("GameManager").GetComponent<ItemManager>().GetItem(objectId).itemPrefab;
        }

        if(IsServer)
        {
            // Sends the host's serialized pollution values so clients build the same cloud; it is
            // sent before the host spawns its objects.
            InitializeClientRpc(isPollutable, pollutionRange, pollutionDensity);
        }

        if (IsServer)
        {
            for (int i = 0; i < instantiatedObjects.Length; i++)
            {
                // Each object is created as a child of its spawn point and then spawned on the
                // network so clients receive it.
                instantiatedObjects[i] = Instantiate(objectPrefab, spawnPoints[i]);
                instantiatedObjects[i].GetComponent<NetworkObject>().Spawn();
            }
        }

        if (IsClient)
        {
            // The host runs the same setup locally that the RPC performs on clients.
            pollutionCloudPS = transform.Find("PollutionCloudParticle").GetComponent<ParticleSystem>();
            postProcessingVolume = GetComponent<Volume>();
            pollutionCollider = GetComponent<BoxCollider>();


            var emission = pollutionCloudPS.emission;
            emission.rateOverTime = pollutionRange * pollutionDensity;
            var shape = pollutionCloudPS.shape;
            shape.radius = pollutionRange / 2;

            if (isPollutable)
            {
                pollutionCollider.enabled = true;
                // The trigger box is a quarter of the range per side while the decal covers the
                // full range: a range of 20 gives a 5-unit box, a 10 radius cloud and a 20 by 20
                // decal.
                pollutionCollider.size = new Vector3(pollutionRange / 4, pollutionRange / 4, pollutionRange / 4);

                GetComponentInChildren<DecalProjector>().enabled = true;
                GetComponentInChildren<DecalProjector>().size = new Vector3(pollutionRange, pollutionRange, 1);
                pollutionCloudPS.Play();
            }
        }

        initiated = true;
    }

    [ClientRpc]
    public void InitializeClientRpc(bool isPollutable, float pollutionRange, float pollutionDensity)
    {
        pollutionCloudPS = transform.Find("PollutionCloudParticle").GetComponent<ParticleSystem>();
        postProcessingVolume = GetComponent<Volume>();
        pollutionCollider = GetComponent<BoxCollider>();


        var emission = pollutionCloudPS.emission;
        emission.rateOverTime = pollutionRange * pollutionDensity;
        var shape = pollutionCloudPS.shape;
        shape.radius = pollutionRange / 2;

        if (isPollutable)
        {
            pollutionCollider.enabled = true;
            pollutionCollider.size = new Vector3(pollutionRange / 4, pollutionRange / 4, pollutionRange / 4);
            
            GetComponentInChildren<DecalProjector>().enabled = true;
            GetComponentInChildren<DecalProjector>().size = new Vector3(pollutionRange, pollutionRange, 1);
            pollutionCloudPS.Play();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.parent != null)
        {
            if (other.transform.parent.tag == "Player")
            {
                // Only colliders whose parent is tagged Player count; the first Camera under that
                // parent gets a field of view of 50, set to 60 on exit.
                other.transform.parent.GetComponentInChildren<Camera>().fieldOfView = 50;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.transform.parent != null && other.transform.parent.tag == "Player")
        {
            other.transform.parent.GetComponentInChildren<Camera>().fieldOfView = 60;
        }
    }
}
