using UnityEngine;

namespace GarnoLio.LowPolyFencePack {
    /// <summary>
    /// Can be clicked to open or close the door.
    /// </summary>
    [RequireComponent(typeof(DoorController))]
    public class DoorToggle : MonoBehaviour {

        private DoorController doorController;

        /// <summary>
        /// RequireComponent ensures DoorController is present.
        /// </summary>
        private void Awake() {
            doorController = GetComponent<DoorController>();
        }

        /// <summary>
        /// Unity only calls this when the object has a collider.
        /// </summary>
        private void OnMouseDown() {
            doorController.ToggleDoor();
        }

    }
}
