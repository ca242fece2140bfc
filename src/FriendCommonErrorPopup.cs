/*
 * On start, copies the friend search error text from the FriendSearch object's ShowFriendSearch
 * component into the label, unless that object is absent.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendCommonErrorPopup : MonoBehaviour
{
    [SerializeField]
    private Text ErrorMessage;

    void Start()    
    {        
        GameObject searchParam = GameObject.Find("FriendSearch");        
        if (null != searchParam)        
        {            
            ErrorMessage.text = searchParam.GetComponent<ShowFriendSearch>().friendErrorMessage;        
        }    
    }
}
