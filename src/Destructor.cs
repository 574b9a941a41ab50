/*
 * Collects every reflection probe in the scene at startup into a public array.
 */
using UnityEngine;

public class Destructor : MonoBehaviour
{
    public ReflectionProbe[] probes;
    void Start()
    {
        probes = FindObjectsOfType(typeof(ReflectionProbe)) as ReflectionProbe[];
    }
}
