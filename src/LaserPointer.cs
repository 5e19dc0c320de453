/*
 * Each frame casts a ray along this object's forward axis up to Length and, on a hit, puts
 * PointerObject 0.2 units in front of the hit point, facing back toward the ray.
 */
using UnityEngine;

public class LaserPointer : MonoBehaviour {
    public float Length = 100000f;

    public GameObject PointerObject;

    void Start () {
    }

	void Update () {
        RaycastHit hit;

        if(Physics.Raycast(transform.position, transform.forward, out hit, Length)) {
            if(PointerObject) {
                PointerObject.transform.position = hit.point - transform.forward * 0.2f;
                PointerObject.transform.forward = -transform.forward;
            }
        }
	}
}
