/*
 * A MonoBehaviour whose Start and Update hooks are both empty.
 */
using UnityEngine;
using ValnoNor.Data;

public class DanceMatBeamAnim : MonoBehaviour {

	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
	

}
