/*
 * Creates one StringPerform instance under this object in Awake and plays the serialized message
 * objects as a wave effect each time ShowMessage is called.
 */
using System.Collections.Generic;

using UnityEngine;

public class ShowRankUpMessage : MonoBehaviour
{
    [SerializeField]
    private GameObject stringPerformPrefab;
    [SerializeField]
    private List<GameObject> messageObject;
    private GameObject stringPerformObject;
    private StringPerform stringPerform;

    private void Awake()
    {
        // Passing false to SetParent keeps the prefab's local position, rotation and scale
        // relative to this transform.
        this.stringPerformObject = Instantiate(this.stringPerformPrefab);
        this.stringPerformObject.transform.SetParent(this.transform, false);
        this.stringPerform = this.stringPerformObject.GetComponent<StringPerform>();
    }

    public void ShowMessage()
    {
        this.stringPerform.SetStringPerform(this.messageObject, StringPerform.eStringPerformType.Wave);
    }
}
