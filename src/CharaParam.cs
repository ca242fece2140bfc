/*
 * Builds a fixed row of four character panels under this object and fills them for one page of the
 * user's character list. CharaParamInit must run first, because it creates the panels and the
 * arrays that UpdateChara indexes. Each call to UpdateChara clears every column, fills only as
 * many as that page holds, then shows or hides each panel to match.
 */
using UnityEngine; 
using Beltelio; 
using Utage;
using AdvDefine;

public class CharaParam : MonoBehaviour
{
	public bool[] columnIsActive;
	private int listColumn;
    private GameObject[] charaBase;
    private ListCharaBase[] listCharaBase;
    private int limitColumn;
	private int checkActiveColumn;

    // Update is called once per frame
    void Update ()
    {
        
    }

    public void CharaParamInit(IconFlashControl flashCtrl)
	{
        Debug.Log("CharaParam::CharaParamInit()");
        // The column count is fixed at four, and the page and entry maths in UpdateChara
        // multiplies by the same four.
        limitColumn = 4;
        checkActiveColumn = limitColumn;

        charaBase = new GameObject[limitColumn];
        listCharaBase = new ListCharaBase[limitColumn];
        columnIsActive = new bool[limitColumn];

        for (int i = 0; i < limitColumn; i++)
        {
            charaBase[i] = ResourceManager.Instance.GetPrefab("SamplePanels/Main/Party/Window/CharaBase",
                this.transform.position, Quaternion.identity);
            charaBase[i].transform.SetParent(this.transform, false);
            columnIsActive[i] = false;
            listCharaBase[i] = charaBase[i].GetComponent<ListCharaBase>();
            listCharaBase[i].CharaBaseInit(flashCtrl);
        }
    }

    public void UpdateChara(int count, int allCount, eBaseType baseType)
    {
        Debug.Log("CharaParam::UpdateChara() baseType:" + baseType);
        CharaListData charaListData = SingletonMonoBehaviour<DataContainer>.Instance.charaListData;
        // Number of empty slots in the last row. Example: 10 characters over allCount 3 rows gives
        // 3*4-10 = 2.
        this.listColumn = allCount * 4 - charaListData.userCharacters.Length;
        for (int i = 0; i < limitColumn; i++)
        {
            columnIsActive[i] = false;
        }

        int charaNum = limitColumn;
        // Only the last row is shortened. With the example above, row index 2 fills columns 0 and
        // 1 with list entries 8 and 9.
        if (allCount - count == 1)
        {
            charaNum -= listColumn;
        }

        for (int i = 0; i < charaNum; i++)
        {
            int charaListNum = count * limitColumn + i;
            listCharaBase[i].SetCharaBaseParam(baseType, charaListNum);
            columnIsActive[i] = true;
        }

        for (int i = 0; i < checkActiveColumn; i++)
        {
            charaBase[i].SetActive(columnIsActive[i]);
        }
    }
}
