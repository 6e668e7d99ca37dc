using UnityEngine;

[System.Serializable]
public class Machine
{
    public string machineName;
    public string machineDescription;
    public int machineCost;
}

/// <summary>
/// The machines the player can build, by index.
/// </summary>
public class MachineManager : MonoBehaviour
{
    [SerializeField] private Machine[] machines;

    public Machine GetMachine(int index)
    {
        return machines[index];
    }
}
