/*
 * A MonoBehaviour whose Start does nothing.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace mivoza
{
    public class AudioReseter : MonoBehaviour
    {
        void Start()
        {
        }
    }
}
