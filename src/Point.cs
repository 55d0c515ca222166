/*
 * Resets a point to its stored spawn position and hides the parent object that holds it.
 */
using UnityEngine;

public class Point : MonoBehaviour
{
    [HideInInspector]
    public Vector3 SpawnPosition;

    public void Disable()
    {
        transform.position = SpawnPosition;
        gameObject.transform.parent.gameObject.SetActive(false);
    }
}
