using UnityEngine;

public class AS_RagdollReplace : MonoBehaviour
{
    public GameObject LootAtObject;
    // Start is called before the first frame update
    void Start()
    {
        // With nothing assigned in the Inspector, the root of this hierarchy is used.
        if(LootAtObject == null)
        {
            LootAtObject = transform.root.gameObject;
        }
    }
    
}
