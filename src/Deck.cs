/*
 * Holds a fixed set of three character slot GameObjects, each starting null.
 */
using UnityEngine;
using UnityEngine.UI;

public class Deck
{
    public GameObject[] DeckChara;

    public Deck()
    {
        DeckChara = new GameObject[3];
        DeckChara[0] = null;
        DeckChara[1] = null;
        DeckChara[2] = null;
    }
}
