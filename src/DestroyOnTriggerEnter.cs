/*
 * Watches 2D trigger entries and, once detectCollDelay seconds have passed since Start, sends
 * onWorldElementHit to this object's components when the other collider has the tag in tagHit and
 * its layer is in maskLayer.
 */
using UnityEngine;

public class DestroyOnTriggerEnter : MonoBehaviour
{
   public string tagHit;
   public float detectCollDelay=0.7f;
   public LayerMask maskLayer;
   private bool isDetecting;
   private float startTime;

    void Start()
    {
        startTime = Time.time;
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        if (Time.time - startTime < detectCollDelay) return;

        // The layer test shifts 1 left by the other object's layer index, so layer 8 checks bit
        // 256 of the mask.
        if (other.tag==tagHit&&((maskLayer.value & 1 << other.gameObject.layer) != 0))
        {
            SendMessage("onWorldElementHit",null,SendMessageOptions.DontRequireReceiver);
        }
    }
}
