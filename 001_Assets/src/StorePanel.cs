/*
 * Keeps a grid parent object, readable through GridParent, and a tween controller object; Awake
 * logs an error when the grid parent is unassigned.
 */
using UnityEngine;

public class StorePanel : MonoBehaviour 
{
    public GameObject gridParent;

    public GameObject GridParent
    {
        get { return gridParent; }
    }

    public GameObject tweenController;
    
    void Awake()
    {
        if( gridParent == null )
        {
            Debug.LogError( "CollectablePanel's gridParent was null." );
            return;
        }
    }

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	void Start() 
    {
	
	}
	
	void Update() 
    {
	
	}    
}
