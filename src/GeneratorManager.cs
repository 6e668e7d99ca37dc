using UnityEngine;

[System.Serializable]
public class Generator
{
    public string generatorName;
    public string generatorDescription;
    public int generatorCost;
}

/// <summary>
/// The generators the player can build, by index.
/// </summary>
public class GeneratorManager : MonoBehaviour
{
    [SerializeField] private Generator[] generators;

    public Generator GetGenerator(int index)
    {
        return generators[index];
    }
}
