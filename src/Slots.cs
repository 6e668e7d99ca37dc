/// <summary>
/// One build-menu slot: whether it is unlocked and which build it offers.
/// </summary>
[System.Serializable]
public class Slots
{
    public bool unlocked;
    // 0 is a machine, 1 a generator; buildIndex is its index in that manager.
    public int buildType;
    public int buildIndex;
}
