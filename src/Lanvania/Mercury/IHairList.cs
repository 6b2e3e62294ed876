/*
 * Looks up hair objects by type name or picks a random name.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IHairList
    {
        GameObject FetchHair(string hairType);
        string FetchRandomHairName();
    }
}
