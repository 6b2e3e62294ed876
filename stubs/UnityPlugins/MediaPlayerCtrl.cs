// Stand-in for the MediaPlayerCtrl mobile video plug-in: the component MobileVideoControl adds and
// points at its render targets. It plays nothing.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public GameObject[] m_TargetMaterial;
}
