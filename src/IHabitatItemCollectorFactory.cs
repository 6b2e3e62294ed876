/*
 * MonoBehaviour whose empty Start and Update give it no runtime behavior.
 */
using UnityEngine;
using Zenject;

public class IHabitatItemCollectorFactory : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
