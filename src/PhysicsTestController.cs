/*
 * On Space, applies an upward impulse scaled by mass and gravity, so the velocity change is
 * _jumpStrength times gravity's magnitude, about 9.81 m/s at strength 1 with default gravity,
 * whatever the mass.
 */
using System.Collections;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhysicsTestController : MonoBehaviour {

    [SerializeField] private Rigidbody _rigidBody;
    [SerializeField] [Range(0.1f, 300)] private float _jumpStrength = 1.0f;

    // Update is called once per frame
    void Update () {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            _rigidBody.AddForce(Vector3.up * _jumpStrength * _rigidBody.mass * Physics.gravity.magnitude, ForceMode.Impulse);
        }
    }
}
