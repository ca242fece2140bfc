using UnityEngine;


/// <summary>
/// Implement this interface in a class to use it as PrefabPool in PhotonNetwork.PrefabPool.
/// </summary>
/// <remarks>
/// Custom pooling has to instantiate and destroy GameObjects on it's own. 
/// It has to return an inactive GameObject if PUN requests one to Instantiate().
/// 
/// The task is to deliver a prefab-clone and to make sure it's inactive. 
/// </remarks>
public interface IPunPrefabPool
{
	/// <summary>
	/// Called to get an instance of a prefab. 
	/// Must return valid, inactive GameObject with all components in place.
	/// </summary>
	/// <param name="prefabId">The id of this prefab.</param>
	/// <param name="position">The position PUN intends to use (which you can ignore if you want).</param>
	/// <param name="rotation">The rotation PUN intends to use (which you can ignore if you want).</param>
	/// <returns>An inactive instance of the prefab.</returns>
	GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

	/// <summary>Called to destroy (!) the GameObject.</summary>
	/// <param name="gameObject">GameObject to be destroyed.</param>
	void Destroy(GameObject gameObject);
}
