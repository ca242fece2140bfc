using UnityEngine;

/// <summary>
/// This class holds no state and its methods do nothing.
/// </summary>
public class CharaAction : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void SetCharaParam()
    {

    }
}
