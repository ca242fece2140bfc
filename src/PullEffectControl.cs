/*
 * Moves the serialized target Transform to a given world position on request.
 */
using UnityEngine;

public class PullEffectControl : MonoBehaviour {
    
    //フォロー対象の位置
    [SerializeField]
    private Transform target;

    void Start () {
		
	}

    public void UpdateFulcrumPos(Vector3 pos)
    {
        this.target.position = pos;
    }
}
