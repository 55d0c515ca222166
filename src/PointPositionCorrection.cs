/*
 * Defines a component whose Start does nothing.
 */
using UnityEngine;

public class PointPositionCorrection : MonoBehaviour {

    public void Start()
    {
    }
}
