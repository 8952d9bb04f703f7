/*
 * Raises OnChanged with OPEN each time the object is enabled. On a mouse up it hides itself first
 * and then raises CLOSED.
 */
using UnityEngine;

public class PhotoHolder : MonoBehaviour
{
	public delegate void ChangeDelegate(PhotoHolder obj, string eventType);
	
	public const string OPEN = "Open";
	public const string CLOSED = "Closed";
	
	public event ChangeDelegate OnChanged;
	
	private void OnEnable ()
	{
		if(OnChanged != null)
			OnChanged(this, OPEN);
	}
	
	private void OnMouseUp ()
	{
		gameObject.SetActive(false);
		if(OnChanged != null)
			OnChanged(this, CLOSED);
	}
	
	private void OnDestroy()
	{
		OnChanged = null;
	}
}
