/*
 * Component that holds a reference to one prefab GameObject.
 */
using UnityEngine;

public class LevelFragmentType : MonoBehaviour
{
    public GameObject prefab;
}
