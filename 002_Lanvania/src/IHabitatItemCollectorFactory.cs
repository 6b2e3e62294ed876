using UnityEngine;
using Lanvania.Automation.Espanol;
using GalteLin.Settings;
using Lanvania.Espanol;
using Zenject;
using Lanvania.Unity3D;

public class IHabitatItemCollectorFactory : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
