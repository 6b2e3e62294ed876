/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Lanvania.Mercury;
using ValneRex.Manager;

namespace Lanvania.Mercury
{
    public class AvatarCustomizationNavMenuController : MonoBehaviour
    {
    }

}
