/*
 * Holds a public radius field; its Start does nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class MovingCircle : MonoBehaviour 
{
    public float cricleRadius;

    void Start () 
    {
    }	
}
