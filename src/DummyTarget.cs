/*
 * A training dummy that shows its DamageManager's hp in a UI text every frame, can pick a random
 * maximum hp, and reports its death to the scene's TrainingDummySpawner.
 */
using UnityEngine;
using UnityEngine.UI;

public class DummyTarget : MonoBehaviour
{
    public Text HPDisplay;
    [HideInInspector]
    public GameObject SpawnPoint;

    private DamageManager damageManager;

    public int minHP = 100;

    public int maxHP = 1000;

    private void Awake()
    {
        damageManager = GetComponent<DamageManager>();
    }

    private void Update()
    {
        HPDisplay.text = "HP: " + damageManager.hp;
    }

    public void RandomizeHP()
    {
        // Integer Random.Range excludes the upper bound, so the +1 makes the range inclusive: with
        // the defaults the result is 100 to 1000.
        int newHp = Random.Range(minHP, maxHP + 1);
        GetComponent<DamageManager>().SetMaximumHp(newHp);
    }

    public void OnDeath()
    {
        FindObjectOfType<TrainingDummySpawner>().OnTargetDestroyed(gameObject);
    }
}
