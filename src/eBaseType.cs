/*
 * Screen modes deciding how character tiles display and react to touches.
 */
using UnityEngine;

public enum eBaseType
{
    list,
    Strengthening,
    Sell,
    SingleDeckCharaSelect,
    MultipleDeckCharaSelect,
    UseFriendCharaSelect,
    ItemUseCharaSelect
}
