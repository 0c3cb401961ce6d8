/*
 * Keeps inactive copies of one prefab in a FIFO queue. Init must run first because it creates the
 * queue and fills it with Size copies.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Reusable object pool
/// </summary>

[Serializable]
public class APool
{
	public GameObject Prefab;
	public int Size;

	private Queue<GameObject> poolData;

	public IEnumerator Init()
	{
		poolData = new Queue<GameObject>();

		for (int i = 0; i < Size; i++)
			SpawnOne();

		yield break;
	}

	public GameObject Get()
	{
		// An empty pool returns null instead of growing; callers call SpawnOne, then Get again.
		if (poolData.Count == 0)
			return null;

		GameObject result = poolData.Dequeue();

		result.SetActive(true);

		return result;
	}

	public void Return(GameObject obj)
	{
		obj.SetActive(false);
		obj.transform.SetParent(null);

		poolData.Enqueue(obj);
	}

	public void SpawnOne()
	{
		GameObject obj = GameObject.Instantiate(Prefab);
		obj.SetActive(false);

		poolData.Enqueue(obj);
	}
}
