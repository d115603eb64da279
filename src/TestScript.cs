/*
 * Copies the object's world position into the public TestVector field on every frame.
 */
using UnityEngine;

public class TestScript : MonoBehaviour
{
    public Vector3 TestVector = Vector3.zero;

    private void Update()
    {
        TestVector = transform.position;
    }
}
