/*
 * Clears TrackerAvailable while a collider tagged ExcludeTracker overlaps this trigger and sets it
 * again when that collider leaves.
 */
using UnityEngine;

[System.Serializable]
public class trackerController : MonoBehaviour
{
	public bool TrackerAvailable = true;

	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("ExcludeTracker"))
		{
			TrackerAvailable = false;
		}
	}

	public virtual void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("ExcludeTracker"))
		{
			TrackerAvailable = true;
		}
	}

	public virtual void Main()
	{
	}
}
