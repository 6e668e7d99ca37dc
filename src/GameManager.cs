using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Keeps which build-menu slots are unlocked, and despawns network objects for the scripts.
/// </summary>
public class GameManager : MonoBehaviour
{
    // One flag per build-menu slot, in slot order.
    [SerializeField] private bool[] slotUnlocked = new bool[8];

    public bool GetSlotUnlocked(int index)
    {
        return slotUnlocked[index];
    }

    public void UnlockSlot(int index)
    {
        slotUnlocked[index] = true;
    }

    public void DespawnObject(NetworkObject networkObject)
    {
        networkObject.Despawn();
    }
}
