/*
 * Handles the broken-apart player. Start records each fragment's local position and rotation as
 * its rest pose and switches the effects off. playerDied shows the fragments, plays both particle
 * systems and enables the effector. revivePlayer makes the fragments kinematic, and Update then
 * pulls them back to their rest positions. Once all are there, it restores their rotations, hides
 * them and returns them to physics. isReviving lets other code wait for this.
 */
using UnityEngine;

namespace mivoza
{
    public class DeadPartsController : MonoBehaviour
    {
        public Transform[] fragments;
        public ParticleSystem effect1;
        public ParticleSystem effect2;

        private bool reviving;

        public GameObject effector;
        public GameObject RevivingEffect;

        private ElementDeadInfo[] deadElements;

        private class ElementDeadInfo
        {
            public Vector3 pos;
            public Quaternion rot;

            public ElementDeadInfo(Vector3 pos_, Quaternion rot_)
            {
                pos = pos_;
                rot = rot_;
            }
        }

        // Use this for initialization
        void Start()
        {
            deadElements = new ElementDeadInfo[fragments.Length];
            for (int i = 0; i < fragments.Length; i++)
            {
                // Position is stored as local but rotation as world, and they are restored the
                // same way at the end of a revive.
                deadElements[i] = new ElementDeadInfo(fragments[i].localPosition , fragments[i].rotation);
            }
            effect1.Stop();
            effect2.Stop();
            effector.SetActive(false);
            RevivingEffect.SetActive(false);
        }

        public void playerDied()
        {
            effect1.Play();
            effect2.Play();
            for (int i = 0; i < fragments.Length; i++)
            {
                fragments[i].gameObject.SetActive(true);
            }
            effector.SetActive(true);
        }

        public void deactivatePhysicsForElements()
        {
            for (int i = 0; i < fragments.Length; i++)
            {
                // Kinematic bodies no longer respond to gravity or forces, so the fragments stop
                // where they are.
                fragments[i].GetComponent<Rigidbody2D>().isKinematic = true;
            }
        }

        public void revivePlayer()
        {
            reviving = true;
            effector.SetActive(false);
            for (int i = 0; i < fragments.Length; i++)
            {
                // Fragments are made kinematic so physics does not fight the position changes made
                // each frame in Update.
                fragments[i].GetComponent<Rigidbody2D>().isKinematic = true;

          
            }
            RevivingEffect.SetActive(true);
        }

        public bool isReviving()
        {
            return reviving;
        }

        // Update is called once per frame
        void Update()
        {
            if (reviving)
            {
                bool allOnPlace = true;
                for (int i = 0; i < fragments.Length; i++)
                {
                    Vector2 newPos;
                    // Each axis moves at most 20 units per second toward the rest position and
                    // never overshoots it.
                    newPos.x = Mathf.MoveTowards(fragments[i].localPosition.x, deadElements[i].pos.x, Time.deltaTime * 20.0f);
                    newPos.y = Mathf.MoveTowards(fragments[i].localPosition.y, deadElements[i].pos.y, Time.deltaTime * 20.0f);
                    fragments[i].localPosition = newPos;
                    // A fragment counts as placed within 0.02 units on both axes. Any one fragment
                    // outside that keeps the revive going.
                    if (Mathf.Abs(newPos.x - deadElements[i].pos.x ) > 0.02f || Mathf.Abs(newPos.y - deadElements[i].pos.y) > 0.02f)
                    {
                        allOnPlace = false;
                    }

                   
                }

                if(allOnPlace)
                {
                    reviving = false;
                    for (int i = 0; i < fragments.Length; i++)
                    {
                        fragments[i].localPosition = deadElements[i].pos;
                        fragments[i].rotation = deadElements[i].rot;
                        fragments[i].gameObject.SetActive(false);
                        // Physics is restored only after the fragment is hidden and back in its
                        // exact rest pose, ready for the next playerDied.
                        fragments[i].GetComponent<Rigidbody2D>().isKinematic = false;


                    }
                    RevivingEffect.SetActive(false);
                }
            }
        }
    }

}
