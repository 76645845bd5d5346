// Stand-in for Lean Touch: a finger goes down in a frame where the mouse button goes down.
using System;
using UnityEngine;

namespace Lean
{
    public class LeanFinger
    {
    }

    public class LeanTouch : MonoBehaviour
    {
        public static event Action<LeanFinger> OnFingerDown;

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                OnFingerDown?.Invoke(new LeanFinger());
            }
        }
    }
}
