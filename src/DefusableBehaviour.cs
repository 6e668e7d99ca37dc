/*
 * Holds a defusable objective's health, shows it on a slider, and shuts the objective down once
 * other scripts have driven health to zero or below through AddHealth. Deactivation runs once: it
 * marks the status label OFF in red, creates the completion prefabs, unlocks the build slot given
 * by unlockBuild in the GameManager, stops child rotators, ends particle looping and stops or
 * hides the active effects.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DefusableBehaviour : MonoBehaviour
{
    [SerializeField] private float health = 60;
    [SerializeField] private bool isDeactivated = false;
    [SerializeField] private float defusingSpeed = 4f;

    [SerializeField] private GameObject[] activeEffects;

    [SerializeField] private TextMeshProUGUI statusLabel;

    [SerializeField] private int unlockBuild;

    [SerializeField] private GameObject[] completionPrefabs;

    [SerializeField] private Slider progressBar;

    // Start is called before the first frame update
    void Start()
    {
        if(progressBar == null)
        {
            progressBar = GetComponentInChildren<Slider>();
        }

        // The bar's maximum is the starting health, so with the default 60 and a defusing speed of
        // 4 the bar empties after 15 seconds of draining.
        progressBar.maxValue = health;
        progressBar.value = health;
    }

    // Update is called once per frame
    void Update()
    {
        progressBar.value = health;

        // isDeactivated keeps this from firing again while health stays at or below zero.
        if (health <= 0 && !isDeactivated)
        {
            Deactivate();
        }
    }

    void Deactivate()
    {
        if(statusLabel != null)
        {
            statusLabel.text = "OFF";
            statusLabel.color = Color.red;
        }

        if(completionPrefabs != null)
        {
            foreach (GameObject g in completionPrefabs)
            {
                // Created with no position or parent, so each one appears where its prefab places
                // it.
                Instantiate(g);
            }
        }

        GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().UnlockSlot(unlockBuild);

        ObjectRotator[] rotators = GetComponentsInChildren<ObjectRotator>();
        if(rotators.Length != 0)
        {
            foreach(ObjectRotator o in rotators)
            {
                o.SetState(false);
            }
        }

        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();

        if(particles.Length != 0)
        {
            foreach(ParticleSystem p in particles)
            {
                var main = p.main;
                // Turning loop off lets running particles finish their current cycle instead of
                // cutting them off.
                main.loop = false;
            }
        }

        foreach (GameObject g in activeEffects)
        {
            if (g.GetComponent<ParticleSystem>() != null)
            {
                g.GetComponent<ParticleSystem>().Stop();
            }
            else
            {
                // Effects without a ParticleSystem are hidden instead.
                g.SetActive(false);
            }
        }

        isDeactivated = true;
    }

    public float GetHealth()
    {
        return health;
    }

    /// <summary>
    /// Negative amounts do damage; the result is not limited in either direction.
    /// </summary>
    public void AddHealth(float amount)
    {
        health += amount;
    }

    public bool IsDeactivated()
    {
        return isDeactivated;
    }

    public float GetDefusingSpeed()
    {
        return defusingSpeed;
    }
}
