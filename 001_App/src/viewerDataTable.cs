#if UNITY_EDITOR || ENABLE_DEBUG
using UnityEngine;

public class viewerDataTable : MonoBehaviour
{
}
#endif // UNITY_EDITOR || ENABLE_DEBUG
