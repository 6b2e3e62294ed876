/*
 * Looks up glasses objects by type name or picks a random name.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IGlassesList
    {
        GameObject FetchGlasses(string glassesType);
        string FetchRandomGlassesName();
    }
}
