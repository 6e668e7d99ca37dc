/*
 * Drains the health of every defusable found in range when the object starts. Start halves the
 * serialized range to a radius, collects the objects tagged Defusable that lie within it and are
 * still alive, and sizes a decal to the full diameter. Each Update spins the ring model while any
 * of them have health left, asks the GameManager to despawn this object once none do, and
 * subtracts each defusable's own defusing speed times the frame time from its health.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class DeactivatorBehaviour : MonoBehaviour
{
    [SerializeField] private float rotationSpeed = 1f;
    /// <summary>
    /// Set as a diameter; Start halves it, so 5 becomes a 2.5 radius and the decal is drawn 5
    /// across.
    /// </summary>
    [SerializeField] private float range = 5;
    [SerializeField] private bool initialized = false;

    private DecalProjector radiusProjector;

    /// <summary>
    /// Fixed in Start; defusables that appear or move into range later are never added.
    /// </summary>
    GameObject[] defusablesInRange;

    void Start()
    {
        range /= 2;

        Initialize();

        radiusProjector = GetComponentInChildren<DecalProjector>();
        radiusProjector.size = new Vector3(range * 2, range * 2, 1);
    }

    // Update is called once per frame
    void Update()
    {
        if (!initialized)
        {
            // Initialize runs only from Start, so if nothing was in range at that moment the
            // deactivator stays idle.
            return;
        }

        int defusablesLeft = 0;
        foreach(GameObject g in defusablesInRange)
        {
            if(g.GetComponent<DefusableBehaviour>() != null)
            {
                if (g.GetComponent<DefusableBehaviour>().GetHealth() > 0)
                {
                    defusablesLeft++;
                }
            }
            else
            {
                if (g.GetComponentInParent<DefusableBehaviour>().GetHealth() > 0)
                {
                    defusablesLeft++;
                }
            }
        }

        if (defusablesLeft > 0)
        {
            transform.Find("model").Find("planet-ring").Rotate(0f, rotationSpeed * Time.deltaTime * 10, 0f, Space.Self);
        }
        else if (defusablesLeft <= 0)
        {
            // The drain loop below still runs in the same frame.
            GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().DespawnObject(GetComponent<Unity.Netcode.NetworkObject>());
        }

        foreach (GameObject g in defusablesInRange)
        {
            if (g.GetComponent<DefusableBehaviour>() != null)
            {
                // Health is not clamped, so it keeps falling below zero for as long as the
                // deactivator remains.
                g.GetComponent<DefusableBehaviour>().AddHealth(-g.GetComponent<DefusableBehaviour>().GetDefusingSpeed() * Time.deltaTime);
            }
            else
            {
                g.GetComponentInParent<DefusableBehaviour>().AddHealth(-g.GetComponentInParent<DefusableBehaviour>().GetDefusingSpeed() * Time.deltaTime);
            }
        }



    }

    void Initialize()
    {
        // A tagged object may carry DefusableBehaviour itself or sit under a parent that does;
        // distance is measured to the tagged object.
        GameObject[] defusables = GameObject.FindGameObjectsWithTag("Defusable");

        if (defusables.Length != 0)
        {
            // Two passes: the first counts matches to size the array, and the second fills it
            // using the same test.
            int count = 0;

            foreach (GameObject g in defusables)
            {
                if (g.GetComponent<DefusableBehaviour>() != null)
                {
                    if (Vector3.Distance(transform.position, g.transform.position) < range && g.GetComponent<DefusableBehaviour>().GetHealth() > 0)
                    {
                        count++;
                    }
                }
                else
                {
                    if (Vector3.Distance(transform.position, g.transform.position) < range && g.GetComponentInParent<DefusableBehaviour>().GetHealth() > 0)
                    {
                        count++;
                    }
                }
            }

            defusablesInRange = new GameObject[count];

            count = 0;

            foreach (GameObject g in defusables)
            {
                DefusableBehaviour defusable = g.GetComponent<DefusableBehaviour>() != null ? g.GetComponent<DefusableBehaviour>() : g.GetComponentInParent<DefusableBehaviour>();
                if (Vector3.Distance(transform.position, g.transform.position) < range && defusable.GetHealth() > 0)
                {
                    defusablesInRange[count] = g;
                    count++;
                }
            }

            if(defusablesInRange.Length != 0)
            {
                initialized = true;
            }
        }
    }
}
