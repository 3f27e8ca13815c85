using UnityEngine;

namespace GarnoLio.LowPolyFencePack {
    /// <summary>
    /// Opens the door by turning it 90 degrees about Y, and closes it again.
    /// </summary>
    public class DoorController : MonoBehaviour {

        private bool open;

        public void ToggleDoor() {
            transform.Rotate(new Vector3(0, open ? -90 : 90, 0));
            open = !open;
        }

    }
}
