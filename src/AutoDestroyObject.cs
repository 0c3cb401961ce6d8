/*
 * Destroys the assigned TargetObject, not its own object, TimeToDestroy seconds after each enable.
 */
using UnityEngine;
using System.Collections;

public class AutoDestroyObject : MonoBehaviour {

    public GameObject TargetObject;
    public float TimeToDestroy = 2f;
    // Use this for initialization
    void Start () {
    
    }

    void OnEnable()
    {
        StartCoroutine(DestroyAfter(TimeToDestroy));
    }

	// Update is called once per frame
	void Update () {
	
	}

    IEnumerator DestroyAfter(float time)
    {
        yield return new WaitForSeconds(time);
        // A target that was never set or is already destroyed is skipped.
        if (TargetObject != null) {
            Destroy(TargetObject);
        }
    }
}
