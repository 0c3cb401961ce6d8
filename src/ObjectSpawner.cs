/*
 * Instantiates prefabs loaded from Resources and hands out pooled trunks, branches, flowers,
 * leaves and lotuses from the APool fields of a PoolConfigDef. Constructing a spawner sets the
 * static Instance, and Init must be iterated before any Get or Return call because it builds each
 * pool in turn. Get methods grow an empty pool by one, reset the transform and reparent; each
 * matching Return deactivates and requeues.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton object that spawns and despawns objects using object pools
/// </summary>
public class ObjectSpawner
{
	// singleton
	static public ObjectSpawner Instance = null;
	/// <summary>
	/// Every construction overwrites Instance, so the latest spawner wins.
	/// </summary>
	public ObjectSpawner()
	{
		Instance = this;
		// cache resource
		prefabCache = new Dictionary<string, GameObject>();
	}
	public PoolConfigDef PoolConfig;
	private Dictionary<string, GameObject> prefabCache;
	public IEnumerator Init(PoolConfigDef poolConfig)
	{
		// cache settings and init prefab pools
		this.PoolConfig = poolConfig;

		yield return PoolConfig.MeshTrunks.Init();
		yield return PoolConfig.ProceBranches.Init();
		yield return PoolConfig.PrespawnBranches.Init();
		yield return PoolConfig.Flowers.Init();
		yield return PoolConfig.Lotuses.Init();

		for (int i = 0; i < PoolConfig.Leaves.Count; i++)
		{
			yield return PoolConfig.Leaves[i].Init();
		}

	}

	private GameObject GetResourcePrefab(string name)
	{
		GameObject prefab;

		// Prefabs are looked up under Resources/Prefabs by name; a failed load caches null too, so
		// it is not retried.
		if(prefabCache.TryGetValue(name, out prefab) == false)
		{
			prefab = Resources.Load<GameObject>("Prefabs/" + name);
			prefabCache.Add(name, prefab);
		}

		return prefab;
	}

	public GameObject SpawnObject(string name, Transform parent, Vector2 position, float rotation, Vector2 scale)
	{
		GameObject prefab = GetResourcePrefab(name);
		// Vector2 position and scale widen to Vector3 with z = 0, so scale z becomes 0; rotation
		// turns only about Z, in degrees.
		GameObject instance = GameObject.Instantiate(prefab, parent);
		instance.name = name;

		instance.transform.localPosition = position;
		instance.transform.localRotation = Quaternion.Euler(0, 0, rotation);
		instance.transform.localScale = scale;

		return instance;
	}

	public Firefly GetAFireFly(Transform parent)
	{
		return null;
	}

	public void ReturnAFireFly(Firefly fly)
	{
	}

	public Trunk GetATrunk(Transform parent = null)
	{
		GameObject obj = PoolConfig.MeshTrunks.Get();
		if(obj == null)
		{
			PoolConfig.MeshTrunks.SpawnOne();
			obj = PoolConfig.MeshTrunks.Get();
		}

		//set up object before return
		Trunk trunk = obj.GetComponent<Trunk>();

		// worldPositionStays false keeps the local transform values instead of preserving world
		// placement.
		trunk.transform.SetParent(parent, false);

		return trunk;
	}
	public void ReturnTrunk(Trunk trunk)
	{
		PoolConfig.MeshTrunks.Return(trunk.gameObject);
	}

	public PrespawnBranch GetAPrespawnBranch(Transform parent)
	{
		GameObject obj = PoolConfig.PrespawnBranches.Get();

		if (obj == null)
		{
			// A freshly spawned branch keeps the prefab's own transform, so the reset below
			// applies only to reused ones.
			PoolConfig.PrespawnBranches.SpawnOne();

			PrespawnBranch branch = PoolConfig.PrespawnBranches.Get().GetComponent<PrespawnBranch>();
			branch.transform.SetParent(parent, false);
			return branch;

		}

		//set up object before return
		PrespawnBranch preBranch = obj.GetComponent<PrespawnBranch>();

		// A reused branch may carry changes from its last use; Return left it unparented, so world
		// zero here becomes local zero after SetParent.
		preBranch.transform.position = new Vector3(0,0,0);
		preBranch.transform.localScale = new Vector3(1,1,1);
		preBranch.transform.localRotation = Quaternion.identity;

		preBranch.transform.SetParent(parent, false);

		return preBranch;
	}
	public void ReturnPrespawnBranch(PrespawnBranch hnd)
	{
		PoolConfig.PrespawnBranches.Return(hnd.gameObject);
	}

	public ProceduralBranch GetAProceBranch(Transform parent)
	{
		GameObject obj = PoolConfig.ProceBranches.Get();

		if (obj == null)
		{
			PoolConfig.ProceBranches.SpawnOne();

			ProceduralBranch branch = PoolConfig.ProceBranches.Get().GetComponent<ProceduralBranch>();
			branch.transform.SetParent(parent, false);
			return branch;
	 
		}

		//set up object before return
		ProceduralBranch proBranch = obj.GetComponent<ProceduralBranch>();

		proBranch.transform.position = new Vector3(0, 0, 0);
		proBranch.transform.localScale = new Vector3(1, 1, 1);
		proBranch.transform.localRotation = Quaternion.identity;

		proBranch.transform.SetParent(parent, false);

		return proBranch;
	}
	public void ReturnProceBranch(ProceduralBranch hnd)
	{
		PoolConfig.ProceBranches.Return(hnd.gameObject);
	}

	public GameObject GetARandomFlower(Transform parent)
	{
		GameObject obj = PoolConfig.Flowers.Get();

		while (obj == null)
		{
			PoolConfig.Flowers.SpawnOne();
			obj = PoolConfig.Flowers.Get();
		}

		obj.transform.position = new Vector3(0,0,0);
		obj.transform.localScale = new Vector3(1, 1, 1);
		obj.transform.localRotation = Quaternion.Euler(0,0,0);

		obj.transform.SetParent(parent, false);

		return obj;
	}
	public void ReturnAFlower(GameObject obj)
	{
		PoolConfig.Flowers.Return(obj);
	}

	public GameObject GetARandomLeaf(Transform parent)
	{
		// Random.Range with ints excludes the maximum: with 4 leaf pools, index is 0 to 3.
		int index = Random.Range(0, PoolConfig.Leaves.Count);
		GameObject obj = PoolConfig.Leaves[index].Get();

		if (obj == null)
		{
			PoolConfig.Leaves[index].SpawnOne();
			obj = PoolConfig.Leaves[index].Get();
		}

		obj.transform.position = new Vector3(0, 0, 0);
		// Leaves come out at zero scale, so they are invisible until scaled up.
		obj.transform.localScale = new Vector3(0f, 0f, 0f);
		obj.transform.localRotation = Quaternion.identity;

		obj.transform.SetParent(parent, false);
		// The pool index is stored in the name so ReturnALeaf can find the owning pool; a leaf
		// from pool 2 is named "2".
		obj.name = index.ToString();

		return obj;
	}
	public void ReturnALeaf(GameObject obj)
	{
		// int.Parse throws on any name other than the index GetARandomLeaf wrote.
		PoolConfig.Leaves[int.Parse(obj.name)].Return(obj);
	}

	// flowers
	public GameObject GetALotus()
	{
		// Unlike the other Get methods, lotuses keep their current scale and parent; only position
		// and rotation are reset.
		GameObject obj = PoolConfig.Lotuses.Get();

		while (obj == null)
		{
			PoolConfig.Lotuses.SpawnOne();
			obj = PoolConfig.Lotuses.Get();
		}

		obj.transform.position = new Vector3(0,0,0);
		obj.transform.localRotation = Quaternion.identity;

		return obj;
	}
	public void ReturnALotus(GameObject obj)
	{
		PoolConfig.Lotuses.Return(obj);
	}
}
