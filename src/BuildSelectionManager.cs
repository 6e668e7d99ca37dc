/*
 * Drives a radial build-selection menu. Each frame it reads whether the parent player is choosing
 * a build, refreshes which slot icons are unlocked from the GameManager, and maps the mouse
 * position around the screen centre to one of eight 45-degree sectors. When the mouse is inside a
 * ring band, that sector picks an entry of slots, turns the selector graphic onto it and fills the
 * name, description and cost labels from the machine or generator manager. A Fire1 press then
 * passes the slot's build type and index to the player. Outside the band the selector and labels
 * are cleared.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuildSelectionManager : MonoBehaviour
{
    /// <summary>
    /// Found among the parents in Start; Update polls it for the selecting state, and SelectBuild
    /// reports choices back to it.
    /// </summary>
    private PlayerBehaviour playerBehaviour;
    /// <summary>
    /// Copied from the player each Update; SelectBuild ignores choices while it is false.
    /// </summary>
    private bool buildSelection;

    [SerializeField] private Transform selectObject;

    /// <summary>
    /// Indexed by slot number; entry i is paired with the child i places after Slot1 in
    /// UpdateUnlockBuild, and with a mouse sector in Update.
    /// </summary>
    [SerializeField] private Slots[] slots;

    [SerializeField] private TextMeshProUGUI buildNameLabel;
    [SerializeField] private TextMeshProUGUI buildDescriptionLabel;
    [SerializeField] private TextMeshProUGUI buildCostLabel;

    private Transform center;

    private Vector2 centerPos;

    int slot1Index;

    void Start()
    {
        playerBehaviour = GetComponentInParent<PlayerBehaviour>();
        center = transform;
        // Slot children are found by offset from this index, so they must follow Slot1 as
        // consecutive siblings in the same order as slots.
        slot1Index = transform.Find("Slot1").GetSiblingIndex();
    }

    // Update is called once per frame
    void Update()
    {
        centerPos = new Vector2(Screen.width / 2, Screen.height / 2);
        buildSelection = playerBehaviour.GetIsSelectingBuild();

        // The mask is switched off while the player is selecting and back on otherwise.
        GetComponent<RectMask2D>().enabled = !buildSelection;

        UpdateUnlockBuild();

        Vector2 dir = center.position - Input.mousePosition;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // Atan2 gives -180..180; adding 180 moves it to 0..360, and folding 360 (the mouse straight
        // to the right) back to 0 lets the 45-degree sector loop below cover every angle.
        angle = (angle + 180f) % 360f;

        float min = 80;
        float max = 208;
        float screenWidth = Screen.width;
        Debug.Log("Dist: " + Vector2.Distance(centerPos, Input.mousePosition).ToString() + " | Screen: " + screenWidth.ToString());
        Debug.Log("Dist: " + (Vector2.Distance(centerPos, Input.mousePosition) * (1129 / screenWidth)).ToString() + " | Screen: " + Screen.width.ToString());
        // Scaling by 1129 over the screen width keeps the ring band the same relative size at any
        // resolution: on a 2258-pixel-wide screen a 300-pixel distance becomes 150, which lies
        // between min and max.
        float currentDist = Vector2.Distance(centerPos, Input.mousePosition) * (1129 / screenWidth);

        if (currentDist > min && currentDist < max)
        {
            Debug.Log("In RANGE");
            selectObject.GetComponent<Image>().enabled = true;

            int counter = 0;
            int slotIndex = 0;

            // Only the sector that contains angle does any work; counter records which of the
            // eight sectors the loop has reached.
            for (int rot = 0; rot < 360; rot += 45)
            {
                if (angle >= rot && angle < rot + 45)
                {
                    // Maps sector to slot: sectors 0 and 1 give 9 and 8, wrapped to slots 1 and 0,
                    // then sectors 2 through 7 give slots 7 down to 2. For example an angle of 100
                    // falls in sector 2 (rot 90) and picks slot 7.
                    slotIndex = 9 - counter;
                    if (slotIndex < 0)
                    {
                        slotIndex *= -1;
                    }
                    else if (slotIndex > 7)
                    {
                        slotIndex -= 8;
                    }

                    // The selector is turned to the sector's start angle minus 45, so at rot 90 it
                    // sits at 45 degrees.
                    selectObject.eulerAngles = new Vector3(0, 0, rot - 45);

                    if (slots[slotIndex].unlocked)
                    {
                        // Type 0 reads a machine and type 1 a generator from the GameManager
                        // object; any other type leaves the labels and icon as they were.
                        switch (slots[slotIndex].buildType)
                        {
                            case 0:
                                transform.Find("DescriptionPanel").Find("BoltIcon").GetComponentInChildren<Image>().enabled = true; 
                                buildNameLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MachineManager>().GetMachine(slots[slotIndex].buildIndex).machineName;
                                buildDescriptionLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MachineManager>().GetMachine(slots[slotIndex].buildIndex).machineDescription;
                                buildCostLabel.text = "Bolts: " + GameObject.FindGameObjectWithTag("GameManager").GetComponent<MachineManager>().GetMachine(slots[slotIndex].buildIndex).machineCost.ToString();
                                break;
                            case 1:
                                transform.Find("DescriptionPanel").Find("BoltIcon").GetComponentInChildren<Image>().enabled = true; 
                                buildNameLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GeneratorManager>().GetGenerator(slots[slotIndex].buildIndex).generatorName;
                                buildDescriptionLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GeneratorManager>().GetGenerator(slots[slotIndex].buildIndex).generatorDescription;
                                buildCostLabel.text = "Bolts: " + GameObject.FindGameObjectWithTag("GameManager").GetComponent<GeneratorManager>().GetGenerator(slots[slotIndex].buildIndex).generatorCost.ToString();
                                break;
                        }
                    }
                    else
                    {
                        // Locked slots show no text and hide the bolt icon, though the selector
                        // still points at them.
                        buildNameLabel.text = "";
                        buildDescriptionLabel.text = "";
                        buildCostLabel.text = "";
                        transform.Find("DescriptionPanel").Find("BoltIcon").GetComponentInChildren<Image>().enabled = false; 
                    }

                    // The click is ignored for locked slots, and SelectBuild also ignores it when
                    // the player is not selecting.
                    if (Input.GetButtonDown("Fire1"))
                    {
                        if (slots[slotIndex].unlocked)
                        {
                            SelectBuild(slots[slotIndex].buildType, slots[slotIndex].buildIndex);
                        }
                    }

                }
                counter++;
            }
        }
        else
        {
            selectObject.GetComponent<Image>().enabled = false;
            buildNameLabel.text = "";
            buildDescriptionLabel.text = "";
            buildCostLabel.text = "";
            transform.Find("DescriptionPanel").Find("BoltIcon").GetComponentInChildren<Image>().enabled = false;
        }
    }

    /// <summary>
    /// Asks the GameManager for each slot's unlocked flag by position and shows the first Image
    /// under the matching child only when unlocked; children with no Image are skipped. Update
    /// calls it every frame, so unlocks appear without any other call.
    /// </summary>
    public void UpdateUnlockBuild()
    {
        int count = 0;
        foreach (Slots inputSlot in slots)
        {
            inputSlot.unlocked = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>().GetSlotUnlocked(count);
            if (transform.GetChild(slot1Index + count).transform.GetComponentInChildren<Image>() != null)
            {
                transform.GetChild(slot1Index + count).transform.GetComponentInChildren<Image>().enabled = inputSlot.unlocked;
            }
            count++;
        }
    }

    /// <summary>
    /// The defaults pick build type 0, index 0.
    /// </summary>
    public void SelectBuild(int buildType = 0, int buildIndex = 0)
    {
        if (buildSelection)
        {
            playerBehaviour.SetBuildSelection(buildType, buildIndex);
        }
    }

    /// <summary>
    /// Fills name and description only, leaving the cost label untouched; build types other than 0
    /// and 1 change nothing.
    /// </summary>
    public void SetDescriptionText(int buildType, int buildIndex)
    {
        switch (buildType)
        {
            case 0:
                buildNameLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MachineManager>().GetMachine(buildIndex).machineName;
                buildDescriptionLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<MachineManager>().GetMachine(buildIndex).machineDescription;
                break;
            case 1:
                buildNameLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GeneratorManager>().GetGenerator(buildIndex).generatorName;
                buildDescriptionLabel.text = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GeneratorManager>().GetGenerator(buildIndex).generatorDescription;
                break;
        }
    }
}
