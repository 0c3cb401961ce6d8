using UnityEngine;
using System.Collections;

public class AutoDestroy : MonoBehaviour {

    public float TimeToDestroy = 2f;
    // Use this for initialization
    void Start () {
    
    }

    void OnEnable()
    {
        // Destroys itself TimeToDestroy scaled seconds after each enable. Disabling it restarts
        // the wait.
        StartCoroutine(DestroyAfter(TimeToDestroy));
    }

	// Update is called once per frame
	void Update () {
	
	}

    IEnumerator DestroyAfter(float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(this.gameObject);
    }
}
