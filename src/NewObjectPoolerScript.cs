using System.Collections.Generic;
using UnityEngine;

public class NewObjectPoolerScript
{
    private GameObject pooledObject;
    private int pooledAmount;
    private bool willGrow;
    private List<GameObject> pooledObjects = new List<GameObject>();

    // willGrow: the pool passes pooledAmount when every copy is in use; createNow: the copies are made at once.
    public NewObjectPoolerScript(GameObject pooledObject, int pooledAmount, bool willGrow, bool createNow)
    {
        this.pooledObject = pooledObject;
        this.pooledAmount = pooledAmount;
        this.willGrow = willGrow;
        for (int i = 0; createNow && i < pooledAmount; i++)
        {
            pooledObjects.Add(Object.Instantiate(pooledObject));
        }
    }

    // Hands out an inactive copy, or null when none is free and the pool may not grow.
    public GameObject GetPooledObject()
    {
        foreach (GameObject pooled in pooledObjects)
        {
            if (!pooled.activeInHierarchy)
            {
                return pooled;
            }
        }
        if (!willGrow && pooledObjects.Count >= pooledAmount)
        {
            return null;
        }
        GameObject created = Object.Instantiate(pooledObject);
        pooledObjects.Add(created);
        return created;
    }
}
