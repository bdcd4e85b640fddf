/*
 * On enable, creates one object picked at random with odds in proportion to its weight, then
 * returns this object to the pool after one second.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeightedInstantiator : MonoBehaviour {
	[System.Serializable]
	public class WeightedObject {
		public float Weight;
		public GameObject ObjectToInstantiate;
	}
	
	[SerializeField] private List<WeightedObject> _WeightedObjects = new List<WeightedObject>();

	
	float GetTotalObjectsWeight() {
		float totalWeight = 0;
		for (int i = 0, iMax = _WeightedObjects.Count; i < iMax; i++) {
			totalWeight += _WeightedObjects[i].Weight;
		}
		
		return totalWeight;
	}
	
	GameObject GetAppropriateObject() {
		float totalWeight = GetTotalObjectsWeight();
		float value = Random.Range(0, totalWeight);
		float atWeight = 0f;
		foreach (var weightedObject in _WeightedObjects) {
			float newAtWeight = atWeight + weightedObject.Weight;
			// Walks cumulative weight bands. With weights 1 and 3 the total is 4, and a roll of
			// 2.5 skips the band 0..1 and lands in 1..4, picking the second entry. Zero-weight
			// entries are never picked.
			if (newAtWeight > value) {
				return weightedObject.ObjectToInstantiate;
			}
			atWeight = newAtWeight;
		}
		
		return null;
	}
	
	void OnEnable () {
		GameObject go = GetAppropriateObject();
		
		Object.Instantiate(go);
		
		PoolingManager.Instance.ReturnObjectToPool(this.gameObject, 1f);
	}
}
