using UnityEngine;

/// <summary>
/// Turns its object about its up axis while it is on.
/// </summary>
public class ObjectRotator : MonoBehaviour
{
    [SerializeField] private float rotationSpeed = 90f;
    [SerializeField] private bool isRotating = true;

    // Update is called once per frame
    void Update()
    {
        if (isRotating)
        {
            transform.Rotate(0f, rotationSpeed * Time.deltaTime, 0f, Space.Self);
        }
    }

    public void SetState(bool state)
    {
        isRotating = state;
    }
}
