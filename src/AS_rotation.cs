using UnityEngine;

public class AS_rotation : MonoBehaviour
{
    public Vector3 Speed;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Speed is in degrees per frame, so the spin rate changes with frame rate.
        transform.Rotate(Speed);
    }
}
