using UnityEngine;

/// <summary>
/// The player: the "Build" button opens and closes build selection, and the build menu beneath
/// reports the chosen build here.
/// </summary>
public class PlayerBehaviour : MonoBehaviour
{
    [SerializeField] private bool isSelectingBuild = false;

    private int buildType = -1;
    private int buildIndex = -1;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Build"))
        {
            isSelectingBuild = !isSelectingBuild;
        }
    }

    public bool GetIsSelectingBuild()
    {
        return isSelectingBuild;
    }

    public void SetBuildSelection(int buildType, int buildIndex)
    {
        this.buildType = buildType;
        this.buildIndex = buildIndex;
        Debug.Log("Build selected: type " + this.buildType + ", index " + this.buildIndex);
    }
}
